/*
 * Shows one sticker in a scrollable picker. SetData assigns the index, which loads the sprite from
 * the Stickers resources into both the button image and its drag copy, and sets up the lock
 * control. A tap adds the sticker at Vector3.zero through signalAddSticker; a drag shows the copy
 * and, on release, adds the sticker at the copy's position. A tap on a locked sticker runs its
 * lock action instead. The first sticker also loops a hand hint until it is tapped.
 */
using System.Collections;
using ZenmeNia;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
	public class ContestStickerItemView : TallenorScrollDragButton
	{
		#region Inject
		[Inject]
		public ContestData contestData { get; set; }
		#endregion

		#region SerializeField
		[SerializeField]
		private Image m_ContentImage;

		[SerializeField]
		private Image m_DragImage;
		#endregion

		/// <summary>
		/// Stays -1 until SetData is called; UpdateImage does nothing until a real index arrives.
		/// </summary>
		private int m_Index = -1;

		/// <summary>
		/// Makes the sprite and store setup run once, whether Start or SetData sees the index
		/// first.
		/// </summary>
		private bool isLoad = false;
		/// <summary>
		/// Set by any drag move and cleared on press, so the click that ends a drag is ignored.
		/// </summary>
		private bool isMoved = false;
		private Coroutine guideCoroutine;
		private CCGuideManager guideManager;
		/// <summary>
		/// Once set, the hand hint never shows again for this item.
		/// </summary>
		private bool isHideGuide;
		protected GameButtonStateControl m_StateControl;


		protected override void Start ()
		{
			base.Start ();
			m_DragTrans.gameObject.SetActive (false);
			UpdateImage();
		}

		public void SetData(int index){
			m_Index = index;
			UpdateImage();
			// Only the first sticker gets the hand hint.
			if (m_Index == 0) {
				guideCoroutine = StartCoroutine (ShowHandGuide ());
			}
		}

		private void UpdateImage() {
			if (m_Index != -1 && !isLoad) {
				isLoad = true;
				InitStore ();
				string path = "Stickers/" + contestData.stickerFileNames[m_Index];
				m_ContentImage.sprite = Resources.Load<Sprite>(path);
				m_DragImage.sprite = m_ContentImage.sprite;
			}
		}

		protected override void OnClick ()
		{
			// The guide is hidden on any tap of the first sticker, even a tap that is then ignored
			// because it followed a drag.
			if (m_Index == 0) {
				HideHandGuide ();
			}
			if (isMoved) {
				return;
			}

			// While the sticker is locked, the tap goes to the lock control instead of adding the
			// sticker.
			if(m_StateControl!=null && !m_StateControl.IsPurchased){
				m_StateControl.Work();
				return;
			}

			base.OnClick ();
			contestData.signalAddSticker.Dispatch (m_Index, Vector3.zero);
		}

		protected override void OnButtonPress (bool press)
		{
			base.OnButtonPress (press);
			if (press) {
				isMoved = false;
			}
		}

		protected override void OnCCDragStart(PointerEventData eventData){
			base.OnCCDragStart (eventData);
			m_DragTrans.gameObject.SetActive (true);
		}

		protected override void OnCCDragMove(PointerEventData eventData) {
			base.OnCCDragMove (eventData);
			isMoved = true;
		}

		protected override void OnCCDragEnd(PointerEventData eventData) {
			m_DragTrans.gameObject.SetActive (false);
			// On release, the sticker is added at the drag copy's world position.
			contestData.signalAddSticker.Dispatch (m_Index, m_DragTrans.position);
			base.OnCCDragEnd (eventData);
		}

		private IEnumerator ShowHandGuide() {
			// Outside the first guide, the hint waits 3 s before it first appears.
			if (!contestData.InFirstGuide) {
				yield return new WaitForSeconds (3F);
			}
			if (isHideGuide) {
				yield break;
			}
			guideManager = CCGuideManager.Create (this.transform);
			// The hint shows for 2.5 s and hides for 5 s, repeating until HideHandGuide sets the
			// flag; the flag is checked only before each show.
			while (true) {
				if (!isHideGuide) {
					guideManager.ShowHandClick (this.transform.position);
				} else {
					yield break;
				}
				yield return new WaitForSeconds (2.5F);
				guideManager.HideHandClick ();
				yield return new WaitForSeconds (5F);
			}
		}

		public void HideHandGuide () {
			isHideGuide = true;
			if (guideCoroutine != null) {
				StopCoroutine (guideCoroutine);
			}
			if (guideManager != null) {
				guideManager.HideHandClick ();
			}
		}

		[Inject]
		public TallenorGlobalRecordModel globalRecordModel { get; set; }

		private void InitStore () {
			TallenorLockableItemData itemData = new TallenorLockableItemData ();
			// Even indexes are free (Non) and odd ones need a rewarded unlock (RV), except under
			// Test_B, where every sticker is free; index 3 gives mod 1, so it is RV.
			int mod = m_Index % 2;

			GamePersonalStylistUIDressLever.LeverStateModel m_Control = new GamePersonalStylistUIDressLever.LeverStateModel ();
			m_Control.ClearTempUnlockFlags ();
			switch (globalRecordModel.CurGPType) {
			case GPType.Test_A:
				itemData.itemId = string.Format("Contest_Stickers_{0}", m_Index.ToString());
				itemData.storeProductId = TallenorStoreID.AllItems_A;
				itemData.price = 0;
				if (mod == 0) {
					itemData.lockType = TallenorLockType.Non;
				} else if (mod == 1) {
					itemData.lockType = TallenorLockType.RV;
				}
				m_StateControl = GetComponentInChildren<GameButtonStateControl>();
				m_StateControl.InitState (itemData, m_Control);
				// A completed unlock runs OnClick again through this callback.
				m_StateControl.OnReleased = this.OnClick;
				break;
			case GPType.Test_B:
				itemData.itemId = string.Format("Contest_Stickers_{0}", m_Index.ToString());
				itemData.storeProductId = TallenorStoreID.FullVersion_B;
				itemData.price = 0;
				itemData.lockType = TallenorLockType.Non;
				m_StateControl = GetComponentInChildren<GameButtonStateControl>();
				m_StateControl.InitState (itemData, m_Control);
				m_StateControl.OnReleased = this.OnClick;
				break;
			default:
				itemData.itemId = string.Format("Contest_Stickers_{0}", m_Index.ToString());
				itemData.storeProductId = TallenorStoreID.AllItems;
				itemData.price = 0;
				if (mod == 0) {
					itemData.lockType = TallenorLockType.Non;
				} else if (mod == 1) {
					itemData.lockType = TallenorLockType.RV;
				}
				m_StateControl = GetComponentInChildren<GameButtonStateControl>();
				m_StateControl.InitState (itemData, m_Control);
				m_StateControl.OnReleased = this.OnClick;
				break;
			}
		}
	}
}
