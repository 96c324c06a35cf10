/*
 * Scene module that binds the salon's next-step and complete-effect signals when signals are set
 * up and unbinds them on cleanup; data setup only defers to the base.
 */
using ZenmeNia;
using Game;
using UnityEngine;

public class HairsalonSceneModule : TallenorSceneModuleBase
{

	protected override void InitSignals()
	{
		base.InitSignals();
		
		this.Bind<HairSalonToNextStepSignal>();
		this.Bind<HairSalonPlayCompletePSSignal>();
	}
	
	protected override void CleanSignals()
	{
		base.CleanSignals();
		
		this.Unbind<HairSalonToNextStepSignal>();
		this.Unbind<HairSalonPlayCompletePSSignal>();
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
