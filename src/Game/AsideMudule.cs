/*
 * Registers the aside signals. Dispatching AsideShowSignal runs AsideShowCommand, while
 * AsideHideSignal has no command and reaches AsideControl through its listener. CleanSignals
 * unbinds both after the base cleanup.
 */
using strange.extensions.context.api;
using strange.extensions.context.impl;
using ZenmeNia;
using TabTale;
using UnityEngine;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;
using strange.extensions.injector.api;

namespace Game
{
    public class AsideMudule : TallenorModuleBase
    {
        protected override void InitSignals() {
            base.InitSignals();
            this.Bind<AsideShowSignal>();
            this.BindCommand<AsideShowSignal, AsideShowCommand>();
            this.Bind<AsideHideSignal>();
        }
        protected override void CleanSignals()
        {
            base.CleanSignals();
            this.Unbind<AsideShowSignal>();
            this.Unbind<AsideHideSignal>();
        }
    }
}
