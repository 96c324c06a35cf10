/*
 * Registers the dressup scene's three signals and its TallenorDressupData binding through the base
 * module's Bind hooks, and removes them in the matching Clean hooks. Signals are unbound before
 * base.CleanSignals; the data is unbound after base.CleanDatas.
 */
using UnityEngine;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using ZenmeNia;
using Game;

/// <summary>
/// 试衣场景信号绑定与取消
/// </summary>
public class GameDressUpSceneModule : TallenorSceneModuleBase
{
    protected override void InitSignals()
    {
        base.InitSignals();
        Bind<TallenorDressupCategoryBtnClickSignal>();
        Bind<TallenorDressupItemBtnClickSignal>();
        Bind<GameDressupCategoryBtnLoadFinishSignal>();
    }

    protected override void CleanSignals()
    {
        Unbind<TallenorDressupCategoryBtnClickSignal>();
        Unbind<TallenorDressupItemBtnClickSignal>();
        Unbind<GameDressupCategoryBtnLoadFinishSignal>();
        base.CleanSignals();
    }

    protected override void InitDatas()
    {
        base.InitDatas();
        // TallenorDressupData is bound here, so its categories are available by injection while the
        // scene lives.
        Bind<TallenorDressupData>();
    }

    protected override void CleanDatas()
    {
        base.CleanDatas();
        Unbind<TallenorDressupData>();
    }
}
