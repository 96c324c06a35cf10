/*
 * Binds the three traffic signals for injection when the module sets up its signals and unbinds
 * them on cleanup; its data hooks only call the base.
 */
using ZenmeNia;

namespace Game
{
	public class GameTrafficModule : TallenorModuleBase
	{
		protected override void InitSignals()
		{
			base.InitSignals();
			this.Bind<GameTrafficLightChangeSignal>();
			this.Bind<GameTrafficPassStateSendSignal>();
			this.Bind<GameTrafficRequestPassSignal>();
		}

		protected override void CleanSignals()
		{
			this.Unbind<GameTrafficLightChangeSignal>();
			this.Unbind<GameTrafficPassStateSendSignal>();
			this.Unbind<GameTrafficRequestPassSignal>();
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
