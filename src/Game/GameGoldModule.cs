/*
 * Binds six signal types to the module when its signals are set up and unbinds the same six on
 * cleanup. The gold-related signals declared below are plain types with payloads: a button
 * control, an int with a bool, or two ints with an int callback.
 */
using System;

namespace Game
{

	public class GameGoldModule : ZenmeNia.TallenorModuleBase
	{

		public GameGoldModule()
		{
		}


		protected override void InitSignals()
		{
			// The base setup runs before these bindings.
			base.InitSignals();
			Bind<GoldBuyItemSignal>();
			Bind<GoldReleaseLockSignal>();
			Bind<GoldUpdateSignal>();
			Bind<GoldCreateAddStarSignal>();
			Bind<GameCollectStarSignal>();
			Bind<ProcessBarAddSignal>();
		}

		protected override void CleanSignals()
		{
			Unbind<GoldBuyItemSignal>();
			Unbind<GoldReleaseLockSignal>();
			Unbind<GoldUpdateSignal>();
			Unbind<GoldCreateAddStarSignal>();
			Unbind<GameCollectStarSignal>();
			Unbind<ProcessBarAddSignal>();
			// The base cleanup runs after the unbinds, so teardown mirrors setup in reverse.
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


	public class GoldBuyItemSignal : strange.extensions.signal.impl.Signal<GameButtonStateControl>
	{

	}


	public class GoldReleaseLockSignal : strange.extensions.signal.impl.Signal
	{

	}

	public class GoldUpdateSignal : strange.extensions.signal.impl.Signal<int, bool>
	{

	}

	public class GoldCreateAddStarSignal : strange.extensions.signal.impl.Signal<int, int, Action<int>>
	{

	}
}
