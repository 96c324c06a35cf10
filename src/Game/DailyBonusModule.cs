/*
 * Registers four daily bonus signals without commands, so they only carry events to their
 * listeners. InitSignals lets the base bind first, and CleanSignals unbinds these four before the
 * base cleanup, so teardown runs in the reverse order of setup.
 */
using TabTale;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using ZenmeNia;
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using strange.extensions.injector.api;

namespace Game
{
    public class DailyBonusModule:TallenorModuleBase
    {

        protected override void InitSignals()
        {
            base.InitSignals();
            this.Bind<DailyProgressSignal>();
            this.Bind<DailyProgressStateUpdateSignal>();
            this.Bind<ControlRewardItem>();
            this.Bind<GenerCoinGroundSignal>();
        }

        protected override void CleanSignals()
        {
            this.Unbind<DailyProgressSignal>();
            this.Unbind<DailyProgressStateUpdateSignal>();
            this.Unbind<ControlRewardItem>();
            this.Unbind<GenerCoinGroundSignal>();

            base.CleanSignals();
        }
    }
}
