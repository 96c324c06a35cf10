/*
 * Registers the makeup scene's three signals on top of the base module's bindings. It also binds
 * ITallenorMakeupData to GameMakeupFaceData across contexts, and removes all of these before the
 * base cleanup.
 */
using UnityEngine;
using ZenmeNia;

namespace Game
{
    public class GameMakeupSceneModule : TallenorMakeupSceneModule
    {

        protected override void InitSignals()
        {
            base.InitSignals();
            this.Bind<MakeupCategoryClickSignal>();
            this.Bind<MakeupItemDragStartSignal>();
            // The face data is bound across contexts so views such as GameMakeupUIControl can have
            // ITallenorMakeupData injected.
            this.BindType<ITallenorMakeupData, GameMakeupFaceData>().CrossContext();
            this.Bind<MakeupItemClickSignal>();
        }

        protected override void CleanSignals()
        {
            // Cleanup runs the reverse way to InitSignals: this module's bindings are removed
            // first and the base cleanup runs last.
            this.Unbind<MakeupCategoryClickSignal>();
            this.Unbind<MakeupItemDragStartSignal>();
            this.Unbind<ITallenorMakeupData>();
            this.Unbind<MakeupItemClickSignal>();

            base.CleanSignals();
        }

        protected override void InitDatas()
        {
            base.InitDatas();
        }

        protected override void CleanDatas()
        {
            base.CleanDatas();
        }


    }
}
