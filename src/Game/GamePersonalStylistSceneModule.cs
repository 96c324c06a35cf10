/*
 * Registers the personal stylist scene's signals and its config data with the scene module, on top
 * of the base module's own bindings. Each Bind in InitSignals and InitDatas has a matching Unbind.
 * The base class is set up first and cleaned up last, so the scene's bindings sit inside the base
 * ones. The two map idle signals are bound here for the dress control.
 */
namespace Game
{
	using ZenmeNia;

	public class GamePersonalStylistSceneModule : TallenorSceneModuleBase
	{
		protected override void InitSignals()
		{
			base.InitSignals();

			Bind<GamePersonalStylistRequestAddDressSignal>();
			Bind<GamePersonalStylistUIShowDressPanelSignal>();
			Bind<GamePersonalStylistUISwitchPropPanelSignal>();
			Bind<GamePersonalStylistUIShowEvaluationSignal>();
			Bind<GamePersonalStylistUIEvaluationLikeSignal>();
			Bind<GamePersonalStylistUIShowDressLeverSignal>();

			Bind<GameMapSceneIdleSignal>();
			Bind<GameMapSceneIdleSetPosDataSignal>();
		}

		protected override void CleanSignals()
		{
			Unbind<GamePersonalStylistRequestAddDressSignal>();
			Unbind<GamePersonalStylistUIShowDressPanelSignal>();
			Unbind<GamePersonalStylistUISwitchPropPanelSignal>();
			Unbind<GamePersonalStylistUIShowEvaluationSignal>();
			Unbind<GamePersonalStylistUIEvaluationLikeSignal>();
			Unbind<GamePersonalStylistUIShowDressLeverSignal>();

			Unbind<GameMapSceneIdleSignal>();
			Unbind<GameMapSceneIdleSetPosDataSignal>();

			base.CleanSignals();
		}

		protected override void InitDatas()
		{
			base.InitDatas();

			// The config is bound here, so its constructor, and with it the TallenorRoot global
			// data lookup, runs under this scene module.
			Bind<GamePersonalStylistConfigData>();
		}

		protected override void CleanDatas()
		{
			// Removed before the base cleanup runs, mirroring the order in InitDatas.
			Unbind<GamePersonalStylistConfigData>();

			base.CleanDatas();
		}
	}
}
