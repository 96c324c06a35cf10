/*
 * Drives one contest-stage button for the OOTD, Normal or VIP stage. Start picks the stage info
 * for its type, loads the preview and title sprites and shows the basic coin reward. Update then
 * polls that stage's timers every frame to switch between the cooldown, vote and available states.
 * Purchase state comes from OnUpdateStoreHandler, which runs once in Start and again on every
 * store-update signal; once the stage is purchased, Update stops polling and the timers are forced
 * to finish. The first time a locked stage is shown, SetTimeVisible reveals the grey mask and
 * builds the store lock control. That control's release callback ends the timer after a short
 * delay and dispatches the stage selection.
 */
using System.Collections;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	public class ContestStageItemView : TallenorUINormalButton
	{
		[Inject]
		public ContestData contestData { get; set; }

		[Inject]
		public GameGLDControl GLDControl { get; set;}

		[Inject]
		public TallenorDressStateModel dressStateModel { get; set;}

		[Inject]
		public TallenorStoreUpdateStateSignal m_UpdateStoreStateSingal{get;set;}

		[Inject]
		public TallenorStoreControl StoreControl{ get; set;}

		//View的类型
		public ContestStageType type;

		//关联数据
		private ContestStageInfo info;

		//遮罩图片，可以是倒计时 也可以是其他显示信息
		[SerializeField]
		private GameObject imgGreyMask;

		[SerializeField]
		private GameObject m_Store;

		[SerializeField]
		private GameObject m_TimeUnitCD;

		[SerializeField]
		private GameObject m_TimeUnitResult;

		[SerializeField]
		private Image content;

		[SerializeField]
		private Image title;

		[SerializeField]
		private Text txtRewardGold;

		[SerializeField]
		private Text txtVote;

		[SerializeField]
		private Text txtResult;

		[SerializeField]
		private GameObject m_GuideMask;

		[SerializeField]
		private GameObject m_BgMask;

		/// <summary>
		/// Created only in Start, for the OOTD stage during the first guide, to show a tapping-hand
		/// hint at this button's position.
		/// </summary>
		private CCGuideManager guideManager;
		//对应的大赛类型
		public GameGLDContestType gldContestType;

		/// <summary>
		/// The lock control found among this button's children. InitStore builds it once, the first
		/// time the grey mask is shown, so it stays null for a stage that has never been locked; in
		/// that case OnClick does nothing for a stage that is not Available.
		/// </summary>
		protected GameButtonStateControl m_StateControl;
		//展示状态
		private ContestStageStatus m_Status = ContestStageStatus.None;
		/// <summary>
		/// Refreshed by OnUpdateStoreHandler; while it is true, Update returns at once and the
		/// timers no longer drive the display.
		/// </summary>
		private bool m_isPurchased = false;

		protected override void AddListeners ()
		{
			base.AddListeners ();
			// Listening for store updates lets a purchase made while this button is alive unlock
			// it at once; RemoveListeners drops the same handler.
			m_UpdateStoreStateSingal.AddListener (OnUpdateStoreHandler);
		}

		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();
			m_UpdateStoreStateSingal.RemoveListener (OnUpdateStoreHandler);
		}

		protected override void Start ()
		{
			base.Start ();
			// The purchase check runs before the status setup below, so m_isPurchased is already
			// known when deciding whether to start the pulsing scale.
			OnUpdateStoreHandler ();

			// During the first guide, the OOTD stage swaps the background mask for the guide mask
			// and creates a hand hint under the parent transform.
			if (type == ContestStageType.OOTD) {
				if (contestData.InFirstGuide) {
					m_GuideMask.SetActive (true);
					m_BgMask.SetActive (false);
					guideManager = CCGuideManager.Create (this.transform.parent);
					guideManager.ShowHandClick (this.transform.position);
				} else {
					m_GuideMask.SetActive (false);
					m_BgMask.SetActive (true);
				}
			} else if (type == ContestStageType.VIP) {
				// For VIP, a pending result shows the result text in place of the reward-gold
				// group.
				bool isResult = contestData.contestSaveData.isNeedResult;
				txtResult.gameObject.SetActive (isResult);
				txtRewardGold.transform.parent.gameObject.SetActive (!isResult);
			}

			// Every stage starts as Available with the mask hidden; for Normal and VIP, Update
			// corrects the status from the timers on the next frame unless the stage is purchased.
			m_Status = ContestStageStatus.Available;
			SetTimeVisible (false);

			if (m_isPurchased) {
				UpdateLoopPingpong (true);
			}

			// OOTD uses a fixed stage ID, while Normal and VIP read their IDs from the contest
			// save data; the sprite loads below need info to be set here.
			if (type == ContestStageType.OOTD) {
				info = contestData.getStageInfoByID (ContestStageID.OOTD);
			} else if(type == ContestStageType.Normal){
				info = contestData.getStageInfoByID (contestData.contestSaveData.normalStageID);
			} else if (type == ContestStageType.VIP) {
				info = contestData.getStageInfoByID (contestData.contestSaveData.vipStageID);
			}

			content.sprite = Resources.Load<Sprite> (info.previewImgPath);
			content.SetNativeSize ();

			title.sprite = Resources.Load<Sprite> (info.titleImgPath);
			title.SetNativeSize ();

			int rewardCoinCount = GLDControl.ContestUnit.GetContestBasicRewardCoinNum (gldContestType);
			// N0 adds group separators, so 12500 coins show as +12,500 under a culture that uses
			// commas.
			txtRewardGold.text = "+" + string.Format ("{0:N0}", rewardCoinCount);
		}

		[Inject]
		public TallenorGlobalRecordModel globalRecordModel { get; set; }

		private void OnUpdateStoreHandler(){
			// Test_A checks the Contest_A product, Test_B treats the stage as purchased, and any
			// other GP type checks the Contest product.
			switch (globalRecordModel.CurGPType) {
			case GPType.Test_A:
				m_isPurchased = StoreControl.IsPurchased (TallenorStoreID.Contest_A);
				break;
			case GPType.Test_B:
				m_isPurchased = true;
				break;
			default:
				m_isPurchased = StoreControl.IsPurchased (TallenorStoreID.Contest);
				break;
			}
			// When the stage is not purchased, nothing here is undone and the earlier mask and
			// status stay as they were.
			if (!m_isPurchased) {
				return;
			}
			SetTimeVisible (false);
			m_Status = ContestStageStatus.Available;
			//如果是Normal 设置Timer的Target为以前
			if(type == ContestStageType.Normal){
				// Marks the Normal stage's cooldown timer finished and logs an unlock-by-purchase
				// event.
				GLDControl.TimerUnit.FinishTimer (GameGLDTimerID.ContestStageNormal, true);
				TallenorFlurry.LogEvent ("Contest_Event_B_Available", "Unlock_method", "purchase_unlock");
			//如果是VIP 但是可以在打开之后 Result回调
			}else if (type == ContestStageType.VIP) {
				// VIP finishes its cooldown timer and brings its result timer to target, so either
				// phase becomes available. It starts the pulse and refreshes the result, reward
				// and vote texts itself, because Update skips those checks once the stage is
				// purchased.
				GLDControl.TimerUnit.FinishTimer(GameGLDTimerID.ContestStageVIP, true);
				GLDControl.TimerUnit.ReachTargetNow(GameGLDTimerID.ContestStageVIPResult, true);
				UpdateLoopPingpong(true);
				TallenorFlurry.LogEvent ("Contest_Event_A_Available", "Unlock_method", "purchase_unlock");

				bool isResult = contestData.contestSaveData.isNeedResult;
				txtResult.gameObject.SetActive (isResult);
				txtRewardGold.transform.parent.gameObject.SetActive (!isResult);
				txtVote.gameObject.SetActive (false);
			}
		}

		private void Update(){
			// OOTD has no branch below, so its status stays at the Available set in Start.
			if (m_isPurchased) {
				return;
			}
			// For Normal, the mask stays visible and the status stays CD until the
			// ContestStageNormal timer reaches its target.
			if (type == ContestStageType.Normal) {
				ITallenorTimerData timerData = GLDControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageNormal);
				SetTimeVisible(!timerData.IsTargetReached);
				if(!timerData.IsTargetReached){
					m_Status = ContestStageStatus.CD;
					return;
				}
				m_Status = ContestStageStatus.Available;
			}else if(type == ContestStageType.VIP){
				bool isShowIAP = false;
				bool isShowResult = false;
				bool isShowVote = false;
				// VIP has two phases chosen by isNeedResult. Before a result is needed, it counts
				// down ContestStageVIP (CD, then Available) and shows the reward group. Once a
				// result is needed, it counts down ContestStageVIPResult, showing Vote until the
				// target is reached and then Available with the result text.
				if(!contestData.contestSaveData.isNeedResult){
					ITallenorTimerData timerData = GLDControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageVIP);
					SetTimeVisible(!timerData.IsTargetReached);
					if(!timerData.IsTargetReached){
						m_Status = ContestStageStatus.CD;
					}else{
						m_Status = ContestStageStatus.Available;
					}
					isShowIAP = true;
				}else {
					ITallenorTimerData timerData = GLDControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageVIPResult);
					SetTimeVisible(!timerData.IsTargetReached);
					if(!timerData.IsTargetReached){
						m_Status = ContestStageStatus.Vote;
						isShowVote = true;
					}else{
						isShowResult = true;
						m_Status = ContestStageStatus.Available;
					}
				}
				// The pulse runs only while the stage is Available; UpdateLoopPingpong ignores
				// repeated calls with the same state.
				UpdateLoopPingpong (m_Status == ContestStageStatus.Available);
				// Each toggle is compared with activeSelf first, so objects change only when the
				// wanted state differs, not on every frame.
				if(txtRewardGold.transform.parent.gameObject.activeSelf != isShowIAP){
					txtRewardGold.transform.parent.gameObject.SetActive (isShowIAP);
				}

				if(txtResult.gameObject.activeSelf != isShowResult){
					txtResult.gameObject.SetActive (isShowResult);
				}

				if(txtVote.transform.parent.gameObject.activeSelf != isShowVote){
					txtVote.transform.parent.gameObject.SetActive(isShowVote);
				}
			}
		}

		private void SetTimeVisible(bool isShow){
			if (isShow) {
				// Each branch acts only when the mask's active state actually changes, so the
				// per-frame calls from Update do nothing after the first switch. If imgGreyMask is
				// not assigned, nothing is toggled at all.
				if (imgGreyMask && !imgGreyMask.activeSelf) {
					imgGreyMask.SetActive(isShow);
					if(m_Store != null){
						m_Store.SetActive(isShow);
						// Showing the store builds the lock control on first use; hiding the mask
						// later does not tear it down.
						InitStore();
					}
					if(m_TimeUnitCD != null){
						m_TimeUnitCD.SetActive(isShow);
					}
					if (m_TimeUnitResult != null) {
						m_TimeUnitResult.SetActive(isShow);
					}
				}
			}else{
				if (imgGreyMask && imgGreyMask.activeSelf) {
					imgGreyMask.SetActive(isShow);
					if(m_Store != null){
						m_Store.SetActive(isShow);
					}
					if(m_TimeUnitCD != null){
						m_TimeUnitCD.SetActive(isShow);
					}
					if (m_TimeUnitResult != null) {
						m_TimeUnitResult.SetActive(isShow);
					}
                }
            }
        }
                
		/// <summary>
		/// Records whether the looping scale tween is running, so UpdateLoopPingpong starts or
		/// cancels it only on a change.
		/// </summary>
		private bool isScaling;

		private void UpdateLoopPingpong(bool isPlay) {
			// Only the VIP stage pulses, and never during the first guide.
			if (type != ContestStageType.VIP) {
				return;
			}
			if (contestData.InFirstGuide) {
				return;
			}
			if (isPlay) {
				if (!isScaling) {
					isScaling = true;
	                // The earlier tween is cancelled and the scale reset to 1 first, so the loop
	                // runs between 1 and 1.1, one second each way.
	                LeanTween.cancel(gameObject);
	                transform.localScale = Vector3.one;
	                LeanTween.scale(gameObject, Vector3.one * 1.1f, 1f).setLoopPingPong();
				}
            } else {
				if (isScaling) {
					isScaling = false;
	                LeanTween.cancel(gameObject);
	            }
			}
		}

		protected override void OnClick ()
		{
			// The selection is logged with its lock status before any action is taken.
			AddFlurrySelected (type);
			// An Available stage dispatches its info for selection. A locked Normal or VIP stage
			// runs the lock control's action if the control exists and is not purchased. OOTD does
			// nothing when it is not Available.
			if (m_Status == ContestStageStatus.Available) {
				contestData.signalSelectStage.Dispatch (info);
			} else if (type != ContestStageType.OOTD) {
				if(m_StateControl!=null && !m_StateControl.IsPurchased){
					m_StateControl.Work();
				}
			}
		}

		/// <summary>
		/// Assigned as the lock control's release callback in InitStore; the unlock itself runs on
		/// a coroutine.
		/// </summary>
		private void resultRVHandler(){
			StartCoroutine (OnResultRVHandler ());
		}

		private IEnumerator OnResultRVHandler(){
			yield return new WaitForSeconds (0.12F);
			if (type == ContestStageType.Normal) {
				ITallenorTimerData timeData = GLDControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageNormal);
				// The remaining time is logged before the timer is finished: 1 h 25 min left gives
				// "1h 25min", and 4 min 30 s gives "4m 30sec". TimeSpan.Hours leaves out whole
				// days.
				System.TimeSpan span = timeData.TargetTime - System.DateTime.Now;
				string remainTime;
				if (span.Hours > 0) {
					remainTime = string.Format ("{0}h {1}min", span.Hours, span.Minutes);
				} else {
					remainTime = string.Format ("{0}m {1}sec", span.Minutes, span.Seconds);
				}
				TallenorFlurry.LogEvent ("Contest_Event_B_Time_to_Open_Shortened", "time_left", remainTime);
				TallenorFlurry.LogEvent ("Contest_Event_B_Available", "Unlock_method", "rv");
				GLDControl.TimerUnit.FinishTimer(GameGLDTimerID.ContestStageNormal, true);
			} else if (type == ContestStageType.VIP) {
				// VIP brings the result timer to target when a result is pending, and otherwise
				// finishes the cooldown timer.
				if (contestData.contestSaveData.isNeedResult) {
					GLDControl.TimerUnit.ReachTargetNow(GameGLDTimerID.ContestStageVIPResult, true);
				} else {
					GLDControl.TimerUnit.FinishTimer (GameGLDTimerID.ContestStageVIP, true);
					TallenorFlurry.LogEvent ("Contest_Event_A_Available", "Unlock_method", "rv");
				}
			}
			// The selection is dispatched after the unlock, whatever the stage type.
			contestData.signalSelectStage.Dispatch (info);
		}

		private void InitStore () {
			// The control is built only once; later calls return at once.
			if (m_StateControl != null) {
				return;
			}

			TallenorLockableItemData itemData = new TallenorLockableItemData ();
			GamePersonalStylistUIDressLever.LeverStateModel m_Control = new GamePersonalStylistUIDressLever.LeverStateModel ();
			m_Control.ClearTempUnlockFlags ();
			// Every branch uses the item id Contest_Stage_<type> and a price of 0, and wires
			// OnReleased to resultRVHandler. Test_B always locks with RV; the other branches use
			// IAP for VIP while the VIP cooldown is still running, and RV otherwise.
			switch (globalRecordModel.CurGPType) {
			case GPType.Test_A:
				itemData.itemId = string.Format("Contest_Stage_{0}", type.ToString());
				itemData.storeProductId = TallenorStoreID.Contest_A;
				itemData.price = 0;
				if (type == ContestStageType.VIP && !GLDControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageVIP).IsTargetReached) {
					itemData.lockType = TallenorLockType.IAP;
				} else {
					itemData.lockType = TallenorLockType.RV;
				}
				// The control is looked up among this button's children, so the prefab has to
				// contain one before InitState is called.
				m_StateControl = GetComponentInChildren<GameButtonStateControl>();
				m_StateControl.InitState (itemData, m_Control);
				m_StateControl.OnReleased = resultRVHandler;
				break;
			case GPType.Test_B:
				itemData.itemId = string.Format("Contest_Stage_{0}", type.ToString());
				itemData.storeProductId = TallenorStoreID.FullVersion_B;
				itemData.price = 0;
				itemData.lockType = TallenorLockType.RV;
				m_StateControl = GetComponentInChildren<GameButtonStateControl>();
				m_StateControl.InitState (itemData, m_Control);
				m_StateControl.OnReleased = resultRVHandler;
				break;
			default:
				itemData.itemId = string.Format("Contest_Stage_{0}", type.ToString());
				itemData.storeProductId = TallenorStoreID.Contest;
				itemData.price = 0;
				if (type == ContestStageType.VIP && !GLDControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageVIP).IsTargetReached) {
					itemData.lockType = TallenorLockType.IAP;
				} else {
					itemData.lockType = TallenorLockType.RV;
				}
				m_StateControl = GetComponentInChildren<GameButtonStateControl>();
				m_StateControl.InitState (itemData, m_Control);
				m_StateControl.OnReleased = resultRVHandler;
				break;
			}
		}

		private void AddFlurrySelected(ContestStageType type){
			ContestStageInfo info = null;
			string lockStatus = string.Empty;
			ITallenorTimerData tallenorTimerData = null;
			// Lock status: OOTD is always "available"; Normal is "available" or "time_locked"
			// depending on its cooldown; VIP is "time_locked" during its cooldown, then "disabled"
			// until the result timer is reached, then "available".
			if (type == ContestStageType.OOTD) {
				info = contestData.getStageInfoByID (ContestStageID.OOTD);
				lockStatus = "available";
			} else if (type == ContestStageType.Normal) {
				info = contestData.getStageInfoByID (contestData.contestSaveData.normalStageID);
				tallenorTimerData = GLDControl.TimerUnit.GetTimerData (GameGLDTimerID.ContestStageNormal);
				lockStatus = (tallenorTimerData.IsTargetReached) ? "available" : "time_locked";

			} else if (type == ContestStageType.VIP) {
				info = contestData.getStageInfoByID (contestData.contestSaveData.vipStageID);
				tallenorTimerData = GLDControl.TimerUnit.GetTimerData (GameGLDTimerID.ContestStageVIP);
				if(!tallenorTimerData.IsTargetReached){
					lockStatus = "time_locked";
				}else{
					tallenorTimerData = GLDControl.TimerUnit.GetTimerData(GameGLDTimerID.ContestStageVIPResult);
					if(!tallenorTimerData.IsTargetReached){
						lockStatus = "disabled";
					}else{
						lockStatus = "available";
					}
				}
			}
			// The logged value joins the title name and the status with an underscore, so a title
			// Gala whose cooldown is running gives Gala_time_locked.
			if (info != null) {
				TallenorFlurry.LogEvent ("Contest_Event_Selected", "Event", info.titleName + "_" + lockStatus );
			}
		}
	}
}
