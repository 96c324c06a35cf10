/*
 * Runs the contest scene as a sequence of steps: SelectScene, Catwalk, ApplyFilter, Sticker, Vote
 * and Result. Each step change loads a UI prefab through ChangeStepPrefab. Button clicks and
 * popup-closed signals move the flow forward, and the Next buttons wait for an interstitial ad
 * before switching. All state is shared through the injected ContestData: the current step, the
 * selected stage, photos, stickers and save data. A VIP contest the player hasn't bought marks its
 * result as pending. On a later entry, regenerated factory photos lead to OnChangeToVipResult.
 * ContestSceneModule binds that data and one signal for the scene.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game;
using ZenmeNia;
using TabTale;
using strange.extensions.signal.impl;

namespace Game
{
	public class ContestSceneManager : GameGenericSceneBase 
	{
		#region variables
		/// <summary>
		/// Parent of the instantiated stage model; it is emptied before each new model is loaded,
		/// so it holds one stage at a time.
		/// </summary>
		[SerializeField]
		GameObject SceneParent;
		/// <summary>
		/// Holder for the current step's UI prefab; Awake empties it and ChangeStepPrefab fills it.
		/// </summary>
		[SerializeField]
		GameObject m_SceneUIPreant;
		[SerializeField]
		GameObject m_ImageShield;
		/// <summary>
		/// Destroyed on entering the Vote step, but only once at least 10 vote textures exist.
		/// </summary>
		[SerializeField]
		private GameObject m_FactoryPhoto;
		/// <summary>
		/// Indexed by ContestAnimationData.GetPhoneIndex; an index of -1 means the pose has no
		/// phone animation, and the array is not touched.
		/// </summary>
		[SerializeField]
		private Animation[] m_PhoneAnimations;
		
		/// <summary>
		/// UI instance of the current step; ChangeStepPrefab destroys it before loading the next
		/// one, and PlayEnd destroys the last one.
		/// </summary>
		GameObject curStepPrefab = null;
		/// <summary>
		/// Prop attached to the role in initCharacter; it may be hidden there, is shown again in
		/// OnRoleAnimation and is removed from the role in PlayEnd.
		/// </summary>
		TallenorRoleEntity m_PropItem = null;
		/// <summary>
		/// Replaced whenever the role's animation set changes (ReadyUI in initCharacter, Game in
		/// OnRoleAnimation); OnPlayLoser and both animation callbacks read whichever instance is
		/// current.
		/// </summary>
		ContestAnimationData contestAnimData;
		
		#endregion
		
		#region tools
		[Inject]
		public ContestData contestData {get; set;}
		[Inject]
		public TallenorSceneInitFinishSignal m_SceneInitFinishSignal {set;get;}
		[Inject]
		public TallenorPopupClosedSignal popupClosedSignal {get; set;}
		[Inject]
		public AsideShowSignal asideShowSignal {get; set;}
		[Inject]
		public AsideHideSignal asideHideSignal {get; set;}	
		[Inject]
		public TallenorStoreControl StoreControl{set;get;}
		[Inject]
		public IRateUsService rateUsService { get; set; }
		#endregion
		
		#region system
		/// <summary>
		/// Leftover children are removed here, so the first ChangeStepPrefab starts with an empty
		/// UI holder.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
			m_SceneUIPreant.transform.RemoveAllChildren();
		}
		
		protected override void Start ()
		{
			base.Start ();
			
			// A VIP result is still pending from an earlier run. The scene reports init as not
			// finished and regenerates 2 random factory photos. OnCreatePhotoHandler dispatches
			// the finished signal once progress reaches 1.
			if(contestData.contestSaveData.isNeedResult)
			{
				m_SceneInitFinishSignal.Dispatch(false);
				contestData.signalPhotoFactoryCreatePhoto.Dispatch(2,ContestPhotoFactoryType.Random,string.Empty);
			}
			
			// Reread from the guide flag on every start and cleared in PlayEnd; it gates the
			// first-time analytics and replaces the how-to-play popup with a direct dispatch.
			contestData.InFirstGuide = GuideData.GetGuideEnable(GuideKey.Map_Contest);
			if(contestData.InFirstGuide)
			{
				TallenorFlurry.LogEvent("FirstTimeFlow_9_Enter_Contest");
				TallenorFlurry.LogEvent("FirstTimeFlow_10_EventSelection_Open");
			}
			
			// On a direct-result entry no step prefab is loaded here; OnCreatePhotoHandler moves
			// to the VIP result once the photos are ready.
			if(!ContestData.InDirectResult)
			{
				contestData.currentStep = ContestStep.SelectScene;
				ChangeStepPrefab();
				// The flag is cleared before use, so only this one return reopens the previously
				// selected stage; the impression events are logged only on an ordinary entry.
				if(ContestData.InReady){
					ContestData.InReady = false;
					OnSelectStage(contestData.currentSelectStageInfo);
					TallenorFlurry.LogEvent("Contest_GetReady_Return");
				}
				else{
					AddFlurryImpression(ContestStageType.Normal);
					AddFlurryImpression(ContestStageType.VIP);
					AddFlurryImpression(ContestStageType.Free);
				}
			}
		}
		
		protected override void PlayStart()
		{
			base.PlayStart();
			GlobalData.BackToSceneID = TallenorSceneID.None;
		}
		
		protected override void AddListeners ()
		{
			base.AddListeners ();
			// Each listener added here is removed in RemoveListeners; the two lists must match, or
			// a handler keeps firing after the scene is gone.
			contestData.signalSelectStage.AddListener(OnSelectStage);
			popupClosedSignal.AddListener(OnPopupCloseHandler);
			contestData.signalCreateFactoryPhotoProgress.AddListener(OnCreatePhotoHandler);
			contestData.signalRolePlayLoser.AddListener(OnPlayLoser);
		}
		
		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();
			contestData.signalSelectStage.RemoveListener(OnSelectStage);
			popupClosedSignal.RemoveListener(OnPopupCloseHandler);
			contestData.signalCreateFactoryPhotoProgress.RemoveListener(OnCreatePhotoHandler);
			contestData.signalRolePlayLoser.RemoveListener(OnPlayLoser);
		}
		
		protected override void initCharacter ()
		{
			base.initCharacter ();
			// The role keeps the ReadyUI animation set until the how-to-play popup closes and
			// OnRoleAnimation swaps in the Game set.
			m_CurRole.gameObject.SetActive(true);
			m_CurRole.Animation.SetAnimatorController("ContestAnimator");
			contestAnimData = new ContestAnimationData(ContestAnimationData.AnimationType.ReadyUI);
			m_CurRole.Animation.SetAnimationData(contestAnimData);
			m_CurRole.Animation.SetAutoSwithEnable(true);
			
			GamePersonalStylistPropData propData = null;
			// The prop's data comes back through the out parameter; when it is null, the prop
			// stays visible.
			m_PropItem = gldControl.RoleProfileUnit.AddPropItemToRole(m_CurRole,out propData);
			if(propData != null && propData.HideInContest)
			{
				m_PropItem.gameObject.SetActive(false);
			}
		}
		
		protected override void OnButtonClickWithButtonName( TallenorUINormalButton button, string pButtonName )
		{
			switch(pButtonName)
			{
			case "btnBounsReady":
				button.handleClick = false;

				if(contestData.InFirstGuide)
				{
					TallenorFlurry.LogEvent("FirstTimeFlow_11_Event_Selected");
				}
				TallenorFlurry.LogEvent("Contest_GetReady_Ready_Clicked");

				ChangeToCatWalk();
				break;
			case "btnSelectPhotoNext":
				button.handleClick = false;
				StartCoroutine(ChangeNext(pButtonName));
				break;

			case "btnFilterNext":
				button.handleClick = false;
				((TallenorUITweenScaleButton)button).StopTweenScale();
				StartCoroutine(ChangeNext(pButtonName));
				break;
				
			case "btnStickerNext":
				button.handleClick = false;
				((TallenorUITweenScaleButton)button).StopTweenScale();
				StartCoroutine(ChangeNext(pButtonName));
				break;
			case "btnVoteNext":
				button.handleClick = false;
				StartCoroutine(ChangeNext(pButtonName));
				break;
			default:
				base.OnButtonClickWithButtonName(button,pButtonName);
				break;
			}
		}
		
		/// <summary>
		/// Only Common_Back is handled; any other id is ignored and is not passed to the base
		/// class.
		/// </summary>
		protected override void OnButtonClickWithButtonId( TallenorUINormalButton button, TallenorUIButtonID buttonID )
		{
			switch(buttonID)
			{
			case TallenorUIButtonID.Common_Back:
				OnBackButtonClick();
				break;
			default:
				break;
			}
		}
		
		/// <summary>
		/// Popup close keys drive the flow. Uploading opens Preview, and Preview moves to Vote.
		/// HowToPlay starts the role animation, and Rank leads to rate-us or the store. Closing the
		/// store or rate-us leaves the scene.
		/// </summary>
		protected void OnPopupCloseHandler(string key)
		{
			if(key == "RankPopup")
			{
				ShowRateUsOrSpecailStore();
			}
			else if(key == "ContestUploading")
			{
				m_MainController.popManager.CloseAllModals();
				TallenorMainController.ShowPopup("UIPrefabs/Panel_Preview", IModalMaskType.Masked);
			}
			else if(key == "ContestHowToPlay")
			{
				OnRoleAnimation();
			}
			else if(key == "PanelPreview")
			{
				OnChangeToVote();
			}
			else if(key == "SpecialStore" || key == "RateUSPanel")
			{
				EnterNextScene();
			}
		}
		
		/// <summary>
		/// Rate-us is offered at most once per ContestData, because the flag is set before
		/// NeverShow is checked; when it isn't shown, the store choice below runs instead.
		/// </summary>
		private void ShowRateUsOrSpecailStore()
		{
			m_MainController.popManager.CloseAllModals();
			if(!contestData.isShowedRateUS)
			{
				contestData.isShowedRateUS = true;
				RateUsService rateUsService = (RateUsService)this.rateUsService;
				if(!rateUsService.NeverShow)
				{
					TallenorMainController.ShowPopup("Panel_RateUSPop", IModalMaskType.NonMasked);
					return;
				}
			}
			
			// Test_B always leaves directly; the other groups show their special store popup
			// unless the matching full-version item is owned.
			switch(globalRecordModel.CurGPType)
			{
			case GPType.Test_A:
				if(!StoreControl.IsPurchased(TallenorStoreID.FullVersion_A))
					TallenorMainController.ShowPopup ("Store_Special_A", IModalMaskType.NonMasked);
				else
					EnterNextScene();
				break;
			case GPType.Test_B:
				EnterNextScene();
				break;
			default:
				if(!StoreControl.IsPurchased(TallenorStoreID.FullVersion))
					TallenorMainController.ShowPopup ("Store_Special", IModalMaskType.NonMasked);
				else
					EnterNextScene();
				break;
			}
		}
		
		/// <summary>
		/// The interstitial call is yielded first, so the step changes only after it finishes; an
		/// unknown button name changes only the music.
		/// </summary>
		IEnumerator ChangeNext(string btnName)
		{
			ApplicationLocation location =  ApplicationLocation.NameToEvent("inScene");
			yield return TallenorMainController.AdsControl.showInterstitial(location,null);
			
			TallenorAudio.PlayBgMusic(TallenorAudioID.outfit_of_the_day_activites_music);
			switch(btnName)
			{
			case "btnSelectPhotoNext":
				OnChangeToFilter();
				break;
			case "btnFilterNext":
				OnChangeToSticker();
				break;
			case "btnStickerNext":
				OnUploading();
				break;
			case "btnVoteNext":
				OnChangeToResult();
				break;
			}
		}
		
		/// <summary>
		/// A VIP stage with a pending result skips the bonus popup and jumps to the stored result;
		/// every other choice opens Panel_Bonus.
		/// </summary>
		private void OnSelectStage(ContestStageInfo info)
		{
			contestData.currentSelectStageInfo = info;
			if(contestData.currentSelectStageInfo.type == ContestStageType.VIP && contestData.contestSaveData.isNeedResult)
			{
				OnChangeToVipResult();
			}
			else
			{
				TallenorMainController.ShowPopup("UIPrefabs/Panel_Bonus", IModalMaskType.Masked);
			}
		}
		
		/// <summary>
		/// Progress below 1 is ignored. At 1 with a pending result, the init-finished signal
		/// releases the scene. A direct-result entry also loads the VIP stage saved in
		/// contestSaveData, and clearing InDirectResult stops later progress signals from repeating
		/// the jump.
		/// </summary>
		private void OnCreatePhotoHandler(float val)
		{
			if(val >= 1f && contestData.contestSaveData.isNeedResult)
			{	
				m_SceneInitFinishSignal.Dispatch(true);
				if(ContestData.InDirectResult)
				{
					ContestData.InDirectResult = false;
					var stageInfo = contestData.getStageInfoByID(contestData.contestSaveData.vipStageID);
					contestData.currentSelectStageInfo = stageInfo;
					OnChangeToVipResult();
				}
			}
		}
		#endregion
		
		#region ContestSceneManager
		
		/// <summary>
		/// Timers start and the contest begins before the step becomes Catwalk. The stage model is
		/// then rebuilt, and it must contain a child named SceneLightCameraName or the lookup
		/// fails.
		/// </summary>
		private void ChangeToCatWalk()
		{
			TallenorAudio.PlayBgMusic(TallenorAudioID.outfit_of_the_day_photo_music);

			if(contestData.currentSelectStageInfo.type == ContestStageType.Normal)
			{
				OnStartTimer(GameGLDTimerID.ContestStageNormal);
			}
			else if(contestData.currentSelectStageInfo.type == ContestStageType.VIP)
			{
				OnStartTimer(GameGLDTimerID.ContestStageVIP);
			}

			gldControl.ContestUnit.ContestStart(contestData.currentSelectStageInfo.gldType);
			contestData.currentStep = ContestStep.Catwalk;
			ChangeStepPrefab();
			
			SceneParent.transform.RemoveAllChildren();
			
			if(contestData.InFirstGuide)
			{
				TallenorFlurry.LogEvent("FirstTimeFlow_12_Minigame_Started");
			}
			GameObject scenePrefab = TallenorLoad.InstantiateOrCreate(contestData.currentSelectStageInfo.sceneModelPath, SceneParent.transform, TallenorLoad.TransStayOption.Non);
			contestData.SceneLightCamera = scenePrefab.transform.FindChild(contestData.SceneLightCameraName).gameObject;
			// In the first guide the popup is skipped, but dispatching its close key still reaches
			// OnRoleAnimation through OnPopupCloseHandler.
			if(!contestData.InFirstGuide)
			{
				TallenorMainController.ShowPopup("UIPrefabs/Panel_HowtoPlay", IModalMaskType.NonMasked);
			}
			else
			{
				popupClosedSignal.Dispatch("ContestHowToPlay");
			}
		}
		
		/// <summary>
		/// Hooks the start and finish callbacks on the role's animation; cross-fade stays off until
		/// a loser animation turns it on.
		/// </summary>
		private void OnRoleAnimation()
		{
			m_CurRole.gameObject.SetActive(true);
			m_CurRole.Animation.SetCrossEnable(false);
			m_CurRole.Animation.SetAnimatorController("ContestAnimator");
			contestAnimData = new ContestAnimationData(ContestAnimationData.AnimationType.Game);
			m_CurRole.Animation.SetAnimationData(contestAnimData);
			m_CurRole.Animation.SetAutoSwithEnable(true);
			m_CurRole.Animation.SwitchAnimation();
			m_CurRole.Animation.m_OnPlayAnimation = OnRolePlayStartAnimation;
			m_CurRole.Animation.m_OnFinishAnimation = OnRolePlayFinishAnimation;
			
			if(m_PropItem != null)
			{
				m_PropItem.gameObject.SetActive(true);
				m_PropItem.Animation.SetAutoSwithEnable(true);
				m_PropItem.Animation.SwitchAnimation();
			}
		}

		/// <summary>
		/// The loser animation plays only while the game phase is Normal, only if an animation is
		/// already playing, and never over itself; the current pose's phone animation is stopped
		/// and hidden first.
		/// </summary>
		private void OnPlayLoser()
		{
			if(m_CurRole.Animation.CurrAnimData != null &&
			   m_CurRole.Animation.CurrAnimData.AnimName != contestAnimData.loser.AnimName && 
			   contestAnimData.gamePhase == ContestAnimationData.GameAnimationPhase.Normal)
			{
				int phoneIndex = contestAnimData.GetPhoneIndex(m_CurRole.Animation.CurrAnimData);
				if(phoneIndex != -1)
				{
					Animation phoneAnimation = m_PhoneAnimations[phoneIndex];
					if(phoneAnimation.isPlaying)
					{
						phoneAnimation.Stop();
					}
					phoneAnimation.gameObject.SetActive(false);
				}
				m_CurRole.Animation.SetCrossEnable(true);
				m_CurRole.Animation.Play(contestAnimData.loser);
			}
		}
		
		/// <summary>
		/// Each pose start shows and restarts its phone animation. A photo pose during Catwalk
		/// records the pose name and schedules a photo request partway through the clip.
		/// </summary>
		private void OnRolePlayStartAnimation(CCAnimationData data)
		{
			int phoneIndex = contestAnimData.GetPhoneIndex(data);
			if(phoneIndex != -1)
			{
				Animation phoneAnimation = m_PhoneAnimations[phoneIndex];
				if(phoneAnimation.isPlaying)
				{
					phoneAnimation.Stop();
				}
				phoneAnimation.gameObject.SetActive(true);
				phoneAnimation.Play();
			}

			if(contestAnimData.isPicPose(data))
			{
				if(contestData.currentStep == ContestStep.Catwalk)
				{
					float fLen = m_CurRole.Animation.GetAnimatinClipLength(data);
					contestData.roleUsedPoseName = data.AnimName;
					// Requests the photo one second before the middle of the clip: a 3 s clip
					// gives 3 × 0.5 − 1 = 0.5 s; a 1 s clip gives −0.5, which the clamp raises to
					// 0, so the request is sent at once.
					float fTime = fLen * 0.5f - 1.0f;
					fTime = Mathf.Clamp(fTime,0.0f,fTime);
					this.StartCoroutine(CreatePhotoCatwalkItem(fTime));
				}
			}
		}
		
		private IEnumerator CreatePhotoCatwalkItem(float time)
		{
			yield return new WaitForSeconds(time);
			contestData.signalCreatePhotoCatwalkItem.Dispatch();
		}
		
		private void OnRolePlayFinishAnimation(CCAnimationData data)
		{
			// Cross-fade is turned off again once the loser clip ends, so the next pose switches
			// without blending.
			if(contestAnimData.loser.AnimName == data.AnimName)
			{
				m_CurRole.Animation.SetCrossEnable(false);
			}
		}

		/// <summary>
		/// Photo 0 must exist in the dictionary. Every other player photo texture is destroyed, and
		/// for VIP stages photo 0 is saved so a deferred result can show it.
		/// </summary>
		private void OnChangeToFilter()
		{
			if(contestData.InFirstGuide)
			{
				TallenorFlurry.LogEvent("FirstTimeFlow_14_Photo_Postprocessing");
			}

			foreach(var iter in contestData.playerPhotoDict.Values)
			{
				if(iter != contestData.playerPhotoDict[0])
				{
					Destroy(iter);
				}
			}

			if(contestData.currentSelectStageInfo.type == ContestStageType.VIP)
			{
				contestData.SaveVIPPhoto(contestData.playerPhotoDict[0]);
			}

			contestAnimData.isFinish = true;
			contestData.currentStep = ContestStep.ApplyFilter;
			ChangeStepPrefab();
		}
		
		/// <summary>
		/// The sticker step has no prefab of its own, so ChangeStepPrefab isn't called and the
		/// change is only broadcast; repeated calls do nothing.
		/// </summary>
		private void OnChangeToSticker()
		{
			if(contestData.currentStep != ContestStep.Sticker)
			{
				contestData.currentStep = ContestStep.Sticker;
				contestData.signalChangeStep.Dispatch(contestData.currentStep);
				if(contestData.InFirstGuide)
				{
					TallenorFlurry.LogEvent("FirstTimeFlow_15_Photo_Stickers");
				}
			}
		}
		
		/// <summary>
		/// Stickers whose transform is gone are skipped when building save infos. Ten random
		/// factory photos are requested for voting. A 128x128 copy of photo 0 goes to the rank gift
		/// data, in the VIP slot for VIP stages.
		/// </summary>
		private void OnUploading()
		{
			TallenorMainController.ShowPopup("UIPrefabs/Panel_Uploading", IModalMaskType.Masked);
			
			for(int i = 0; i < contestData.Stickers.Count; ++i)
			{
				var sticker = contestData.Stickers[i];
				if(sticker.transform != null)
				{
					contestData.playerStickerSaveInfos.Add(sticker.CreateStickerSaveInfo());
				}
			}
			
			Resources.UnloadUnusedAssets();
			
			// A VIP contest's save data keeps a copy of the stickers and the filter for its result.
			if(contestData.currentSelectStageInfo.type == ContestStageType.VIP)
			{
				contestData.contestSaveData.VIPStickerInfos = contestData.playerStickerSaveInfos;
				contestData.contestSaveData.VIPFilterType = contestData.playerFilterType;
			}

			if(contestData.Stickers.Count > 0)
			{
				gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.UsingSticker,true);
			}

			contestData.signalPhotoFactoryCreatePhoto.Dispatch(10,ContestPhotoFactoryType.Random,string.Empty);
			
			Texture2D tempTexture = CCShot.ScaleTexture(contestData.playerPhotoDict[0],128,128);
			
			if(contestData.currentSelectStageInfo.type == ContestStageType.VIP)
			{
				RankGiftData.Instance.SaveVipTexture(tempTexture);
			}
			else
			{
				RankGiftData.Instance.SaveTexture(tempTexture);
			}
		}
		
		/// <summary>
		/// Guarded so that a second Preview close does not reload the Vote prefab.
		/// </summary>
		private void OnChangeToVote()
		{
			if(contestData.currentStep == ContestStep.Vote)
			{
				return;
			}
			contestData.currentStep = ContestStep.Vote;
			ChangeStepPrefab();
			if(contestData.InFirstGuide)
			{
				TallenorFlurry.LogEvent("FirstTimeFlow_16_Voting_Start");
			}
			
			if(m_FactoryPhoto != null && contestData.votePhotoTextureList.Count >= 10)
			{
				Destroy(m_FactoryPhoto);
			}
		}
		
		/// <summary>
		/// Records the finished contest and picks the next stage. An unbought VIP contest caches
		/// its state and prop and marks the result pending, and a bought one rolls a new VIP stage.
		/// A normal contest rolls a new normal stage. Save data is written before the timers
		/// restart.
		/// </summary>
		private void OnFinishGame()
		{
			gldControl.ContestUnit.ContestFinish();
			gldControl.RoleProfileUnit.CurrPropData = null;
			gldControl.MiniGameUnit.IncreaseSceneFinishCount(GameGLDSceneType.Contest);
			
			if(contestData.currentSelectStageInfo.type == ContestStageType.VIP)
			{
				gldControl.ContestUnit.CacheCurrContestState();
				gldControl.RoleProfileUnit.CacheCurrPropData();

				bool isPurchased;
				switch(globalRecordModel.CurGPType)
				{
				case GPType.Test_A:
					isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest_A);
					break;
				case GPType.Test_B:
					isPurchased = true;
					break;
				default:
					isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest);
					break;
				}
				if(!isPurchased)
				{
					contestData.contestSaveData.isNeedResult = true;
				}
				else
				{
					contestData.contestSaveData.isNeedResult = false;
					ChangeVIPStage();
				}
			}
			else if(contestData.currentSelectStageInfo.type == ContestStageType.Normal)
			{
				// Draws again until the id differs from the saved one, so the same normal stage
				// doesn't appear twice in a row.
				var oldID = contestData.contestSaveData.normalStageID;
				var newID = contestData.getRandomStageInfo(ContestStageType.Normal).stageID;//Make sure the two random ID will be different
				while(oldID == newID)
				{
					newID = contestData.getRandomStageInfo(ContestStageType.Normal).stageID;
				}
				contestData.contestSaveData.normalStageID = newID;
			}
			contestData.contestSaveData.OnSave();
			
			if(contestData.InFirstGuide)
			{
				GuideData.SetGuideFinished(GuideKey.Map_Contest);
			}
			SetTimeOnComplete();
		}
		
		/// <summary>
		/// The VIP stage played gives way to another once its result is shown.
		/// </summary>
		private void ChangeVIPStage()
		{
			var oldID = contestData.contestSaveData.vipStageID;
			var newID = contestData.getRandomStageInfo(ContestStageType.VIP).stageID;//Make sure the two random ID will be different
			while(oldID == newID)
			{
				newID = contestData.getRandomStageInfo(ContestStageType.VIP).stageID;
			}
			contestData.contestSaveData.vipStageID = newID;
		}
		
		/// <summary>
		/// For VIP, the play timer is finished and the result timer started. For normal, the stage
		/// timer starts again. OnStartTimer starts a timer only when the contest item isn't bought.
		/// </summary>
		private void SetTimeOnComplete()
		{
			if(contestData.currentSelectStageInfo.type == ContestStageType.VIP)
			{
				gldControl.TimerUnit.FinishTimer(GameGLDTimerID.ContestStageVIP, true);
				OnStartTimer(GameGLDTimerID.ContestStageVIPResult);
			}
			else if(contestData.currentSelectStageInfo.type == ContestStageType.Normal)
			{
				OnStartTimer(GameGLDTimerID.ContestStageNormal);
			}
		}
		
		/// <summary>
		/// OnFinishGame runs first, so isNeedResult and the timers are already set when an unbought
		/// VIP contest sends the player back.
		/// </summary>
		private void OnChangeToResult()
		{
			OnFinishGame();
			if(contestData.InFirstGuide)
			{
				TallenorFlurry.LogEvent("FirstTimeFlow_17_Voting_Completed");
			}
			
			if(contestData.currentSelectStageInfo.type == ContestStageType.VIP)
			{
				bool isPurchased;
				switch(globalRecordModel.CurGPType)
				{
				case GPType.Test_A:
					isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest_A);
					break;
				case GPType.Test_B:
					isPurchased = true;
					break;
				default:
					isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest);
					break;
				}
				if(!isPurchased)
				{
					OnBackButtonClick();
					return;
				}				
				gldControl.TimerUnit.FinishTimer(GameGLDTimerID.ContestStageVIPResult, true);
			}
			
			if(contestData.currentStep != ContestStep.Result)
			{
				// Keeps only the last two vote textures for the result screen and destroys the
				// older ones; with 10 textures, the original indexes 8 and 9 remain.
				while(contestData.votePhotoTextureList.Count > 2)
				{
					Texture2D tex = contestData.votePhotoTextureList[0];
					contestData.votePhotoTextureList.RemoveAt(0);
					Destroy(tex);
				}
				
				contestData.currentStep = ContestStep.Result;
				ChangeStepPrefab();
				if(contestData.InFirstGuide)
				{
					TallenorFlurry.LogEvent("FirstTimeFlow_18_Contest_Results");
				}
			}
		}
		
		/// <summary>
		/// Rebuilds a deferred VIP result. The saved VIP photo goes into slot 0, the cached contest
		/// state, prop and stage model are restored, and the pending flag is cleared. The next VIP
		/// stage is rolled and saved before stickers and filter are restored.
		/// </summary>
		private void OnChangeToVipResult()
		{
			GlobalData.isShowedMapVIPAside = false;
			contestData.playerPhotoDict[0] = contestData.vipPhotoTexture2D;
			
			gldControl.ContestUnit.LoadCachedContestState();
			gldControl.RoleProfileUnit.LoadCachedPropData();
			
			SceneParent.transform.RemoveAllChildren();
			GameObject scenePrefab = TallenorLoad.InstantiateOrCreate(contestData.currentSelectStageInfo.sceneModelPath, SceneParent.transform, TallenorLoad.TransStayOption.Non);
			contestData.SceneLightCamera = scenePrefab.transform.FindChild(contestData.SceneLightCameraName).gameObject;
			
			gldControl.TimerUnit.FinishTimer(GameGLDTimerID.ContestStageVIPResult, true);
			OnRoleAnimation();
			contestData.contestSaveData.isNeedResult = false;
			ChangeVIPStage();
			contestData.contestSaveData.OnSave();
			
			contestData.playerStickerSaveInfos = contestData.contestSaveData.VIPStickerInfos;
			contestData.playerFilterType = contestData.contestSaveData.VIPFilterType;
			
			contestData.currentStep = ContestStep.Result;
			ChangeStepPrefab();
			OnStartTimer(GameGLDTimerID.ContestStageVIP);
		}
		
		/// <summary>
		/// Maps the current step to a prefab under UIPrefabs/; a step with no path, such as None,
		/// leaves the holder empty after the old prefab is destroyed.
		/// </summary>
		private void ChangeStepPrefab()
		{
			if(curStepPrefab != null)
			{
				Destroy(curStepPrefab);
				curStepPrefab = null;
			}
			
			string path = string.Empty;
			if(contestData.currentStep == ContestStep.SelectScene)
			{
				path = "Prefab_SelectTheme";
			}
			else if(contestData.currentStep == ContestStep.Catwalk)
			{
				path = "Prefab_Contest";
			}
			else if(contestData.currentStep == ContestStep.ApplyFilter)
			{
				path = "Prefab_FilterSticker";
			}
			else if(contestData.currentStep == ContestStep.Vote)
			{
				path = "Prefab_Vote";
			}
			else if(contestData.currentStep == ContestStep.Result)
			{
				path = "Prefab_Result";
			}
			
			// A filter-sticker view already prepared in ContestData is adopted instead of a new
			// load; clearing the ContestData reference leaves curStepPrefab as its only owner.
			if(contestData.currentStep == ContestStep.ApplyFilter && contestData.StepFilterSticker != null)
			{
				curStepPrefab = contestData.StepFilterSticker;
				contestData.StepFilterSticker = null;
				curStepPrefab.GetComponent<ContestFilterStickerView>().StartStep();
			}
			else if(path != string.Empty)
			{
				path = "UIPrefabs/" + path;
				
				curStepPrefab = TallenorLoad.InstantiateOrCreate(path, m_SceneUIPreant.transform, TallenorLoad.TransStayOption.Local);
				curStepPrefab.SetActive(true);
			}
			
			// Unused assets are unloaded two seconds later, after the destroyed prefab has
			// actually been released.
			LeanTween.delayedCall(2f,()=>{
				Resources.UnloadUnusedAssets();
			});
		}

		/// <summary>
		/// Timers run only when the contest item isn't bought, and Test_B counts as bought, so no
		/// timer starts there. Normal and VIP timers log a lock event. An extra available event is
		/// logged when the timer has reached its target and is still timing.
		/// </summary>
		private void OnStartTimer(GameGLDTimerID pTimerID)
		{
			bool isPurchased;
			switch(globalRecordModel.CurGPType)
			{
			case GPType.Test_A:
				isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest_A);
				break;
			case GPType.Test_B:
				isPurchased = true;
				break;
			default:
				isPurchased = StoreControl.IsPurchased(TallenorStoreID.Contest);
				break;
			}
			
			if(!isPurchased)
			{
				if(pTimerID == GameGLDTimerID.ContestStageNormal)
				{
					ITallenorTimerData data = gldControl.TimerUnit.GetTimerData(pTimerID);
					if(data.IsTargetReached && data.IsTiming)
					{
						TallenorFlurry.LogEvent("Contest_Event_B_Available", "Unlock_method", "time_passed");
					}
					TallenorFlurry.LogEvent("Contest_Event_B_Lock");
				}
				else if(pTimerID == GameGLDTimerID.ContestStageVIP || pTimerID == GameGLDTimerID.ContestStageVIPResult)
				{
					if(pTimerID == GameGLDTimerID.ContestStageVIP)
					{
						ITallenorTimerData data = gldControl.TimerUnit.GetTimerData(pTimerID);
						if(data.IsTargetReached && data.IsTiming)
						{
						TallenorFlurry.LogEvent("Contest_Event_A_Available", "Unlock_method", "time_passed");
						}
						TallenorFlurry.LogEvent("Contest_Event_A_Lock");
					}
				}
				gldControl.TimerUnit.StartTimer(pTimerID,true);
			}
		}
		
		/// <summary>
		/// During the first guide the scene always returns to Map with the done-click entry flag,
		/// bypassing the base class's choice of scene.
		/// </summary>
		protected override void EnterNextScene ()
		{
			if(contestData.InFirstGuide)
			{
				GameGlobalData.m_SpecialSceneEntryFrom = SceneEntryFrom.From_Done_Click;
				TallenorMainController.EnterScene(TallenorSceneID.Map);
			}
			else
			{
				base.EnterNextScene ();
			}
		}
		
		/// <summary>
		/// Destroys the vote and player textures, the step prefab and the prop. Resets the
		/// ContestData fields to their defaults so the next entry starts from an empty state.
		/// </summary>
		protected override void PlayEnd ()
		{
			base.PlayEnd ();
			
			TallenorMainController.Instance.ResumeGame();
			for(int i = contestData.votePhotoTextureList.Count - 1;i >= 0;--i)
			{
				Texture2D tex = contestData.votePhotoTextureList[i];
				Destroy(tex);
			}

			foreach(var iter in contestData.playerPhotoDict.Values)
			{
				Destroy(iter);
			}

			if(curStepPrefab != null)
			{
				Destroy(curStepPrefab);
				curStepPrefab = null;
			}
			
			contestData.InFirstGuide = false;
			contestData.playerPhotoDict.Clear();
			contestData.Stickers.Clear();
			contestData.votePhotoTextureList.Clear();
			contestData.playerStickerSaveInfos.Clear();
			contestData.roleUsedPoseName = string.Empty;
			contestData.SceneLightCamera = null;
			contestData.MiniGameMissCount = 0;
			contestData.playerFilterType = -1;
			contestData.currentStep = ContestStep.None;
			contestData.StepFilterSticker = null;
			
			if(m_PropItem != null)
			{
				m_PropItem.Animation.Stop();
				gldControl.RoleProfileUnit.CleanPropItemFromRole(m_CurRole,m_PropItem);
				m_PropItem = null;
			}
		}
		
		protected override void cleanCharacter ()
		{
			m_CurRole.Animation.Stop();
			// No-op delegates replace the callbacks, so animation events after cleanup no longer
			// reach this manager.
			m_CurRole.Animation.m_OnPlayAnimation = delegate(CCAnimationData data){ return;};
			m_CurRole.Animation.m_OnFinishAnimation = delegate(CCAnimationData data){return;};
			base.cleanCharacter ();
		}
		
		/// <summary>
		/// Key A saves a 100x100 UI-camera screenshot through CCShot. Key B writes a 200x200
		/// capture as a PNG under the temporary cache path. Both log the resulting path at error
		/// level.
		/// </summary>
		void Update()
		{
			if(Input.GetKeyDown(KeyCode.A))
			{
				Texture2D tex = CCShot.GetScreenShotWithRect( new Rect( 0, 0, 100, 100 ), TallenorMainController.UICamera, TextureFormat.RGB24 );
				String fileName = string.Format("file_{0}.png",Time.time);
				string path = CCShot.SaveTexture(fileName,tex);
				Debug.LogError(path);
			}
			else if(Input.GetKeyDown(KeyCode.B))
			{
				var t2d = CCShot.CaptureCameras(new Rect(0,0,200,200),new Camera[]{TallenorMainController.UICamera});
				var fullPath = Application.temporaryCachePath + "/"+ Time.time + ".png";
				System.IO.File.WriteAllBytes(fullPath, t2d.EncodeToPNG());
				Debug.LogError(fullPath);
			}
		}
		
		/// <summary>
		/// Logs one impression per stage with a lock status. Free is always available and Normal
		/// follows its timer. VIP is time_locked, disabled while its result timer hasn't reached
		/// its target, or otherwise available. A null stage info logs nothing.
		/// </summary>
		private void AddFlurryImpression(ContestStageType type)
		{
			ContestStageInfo info = null;
			string lock_status = string.Empty;
			ITallenorTimerData data = null;
			if(type == ContestStageType.Free)
			{
				info = contestData.getStageInfoByID(ContestStageID.OOTD);
				lock_status = "available";
			}
			else if(type == ContestStageType.Normal)
			{
				info = contestData.getStageInfoByID(contestData.contestSaveData.normalStageID);
				data = gldControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageNormal);
				lock_status = data.IsTargetReached ? "available" : "time_locked";
			}
			else if(type == ContestStageType.VIP)
			{
				info = contestData.getStageInfoByID(contestData.contestSaveData.vipStageID);
				data = gldControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageVIP);
				if(!data.IsTargetReached)
				{
					lock_status = "time_locked";
				}
				else
				{
					data = gldControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageVIPResult);
					if(!data.IsTargetReached)
					{
						lock_status = "disabled";
					}
					else
					{
						lock_status = "available";
					}
				}
			}
			
			if(info != null)
			{
				TallenorFlurry.LogEvent("Contest_Event_Impression","Event",info.titleName + "_" + lock_status);
			}
		}

		#endregion
	}

	/// <summary>
	/// Binds the scene's signal and the ContestData singleton on init and unbinds both on cleanup,
	/// so the injected contestData above resolves to ContestData.Instance.
	/// </summary>
	public class ContestSceneModule : TallenorSceneModuleBase
	{
		protected override void InitSignals()
		{
			base.InitSignals();
			Bind<FansCreateAddStarSignal>();
		}
		
		protected override void CleanSignals()
		{
			base.CleanSignals();
			Unbind<FansCreateAddStarSignal>();
		}
		
		protected override void InitDatas()
		{
			base.InitDatas();
			BindValue<ContestData>(ContestData.Instance);
		}
		
		protected override void CleanDatas()
		{
			base.CleanDatas();
			Unbind<ContestData>();
		}
	}
}
