/*
 * Registers the map scene's signals and config data with the module base and adds the daily bonus
 * and traffic sub-modules, removing all of them on cleanup. Each Init method calls its base first,
 * and each Clean method calls its base last.
 */
using ZenmeNia;
using UnityEngine;

namespace Game
{
    public class GameMapSceneModule : TallenorSceneModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();

            // Every signal bound here needs a matching Unbind in CleanSignals; GameMapSceneManager
            // and GameMapUIControl inject several of these types.
            Bind<GameMapUIStylingScenePanelShowOrHideSignal>();
            Bind<GameMapUIStylingSceneButtonClickSignal>();
            Bind<GameMapUIStylingMultiSceneButtonClickSignal>();
            Bind<GameMapUIStylingSceneStateBonusShowSignal>();
            Bind<GameMapUIStylingSceneStateBonusFlySignal>();
            Bind<GameMapUIStylingSceneStateBonusFlyEndSignal>();
            Bind<GameMapRoleMoveToFrontOrBackSignal>();
            Bind<GameMapRoleMoveReverseSignal>();
            Bind<GameMapSceneIdleSignal>();
            Bind<GameMapSceneIdleSetPosDataSignal>();
        }

        protected override void CleanSignals()
        {
            Unbind<GameMapUIStylingScenePanelShowOrHideSignal>();
            Unbind<GameMapUIStylingSceneButtonClickSignal>();
            Unbind<GameMapUIStylingMultiSceneButtonClickSignal>();
            Unbind<GameMapUIStylingSceneStateBonusShowSignal>();
            Unbind<GameMapUIStylingSceneStateBonusFlySignal>();
            Unbind<GameMapUIStylingSceneStateBonusFlyEndSignal>();
            Unbind<GameMapRoleMoveToFrontOrBackSignal>();
            Unbind<GameMapRoleMoveReverseSignal>();
            Unbind<GameMapSceneIdleSignal>();
            Unbind<GameMapSceneIdleSetPosDataSignal>();

            base.CleanSignals();
        }

        protected override void InitDatas()
        {
            base.InitDatas();

            Bind<GameMapConfigData>();
        }

        protected override void CleanDatas()
        {
            Unbind<GameMapConfigData>();

            base.CleanDatas();
        }

        protected override void InitSubModules()
        {
            base.InitSubModules();

            // These are added on the main controller instance, not on this module, so
            // CleanSubModules must remove them explicitly.
            TallenorMainController.Instance.AddModule<DailyBonusModule>();
            TallenorMainController.Instance.AddModule<GameTrafficModule>();
        }

        protected override void CleanSubModules()
        {
            TallenorMainController.Instance.RemoveModule<DailyBonusModule>();
            TallenorMainController.Instance.RemoveModule<GameTrafficModule>();

            base.CleanSubModules();
        }
    }
}
