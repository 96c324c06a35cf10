/*
 * Popup shown while the contest photo is produced. It shows the first player photo with its saved
 * stickers and chosen filter, animates a dotted uploading label and a sliding image, and fills a
 * progress mask from the values sent on signalCreateFactoryPhotoProgress. A value of 1 or more
 * closes the popup 1.5 s later.
 */
using System.Collections;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
	public class ContestUploadingPanel : TallenorGenericPopupBase
	{
		#region Inject
		[Inject]
		public ContestData contestData { get; set; }
		#endregion

		#region SerializedField
		[SerializeField]
		private Image m_ContentImage;

		[SerializeField]
		private Image m_ProgressMask;

		[SerializeField]
		private Image m_ProImg1;

		[SerializeField]
		private Text txtLoading;

		#endregion

		private readonly int PRO_IMG_W = 600;
		private IEnumerator m_UpdateText;

		protected override void Start ()
		{
			base.Start ();
			m_ContentImage.sprite = CCTool.TextureToSprite (contestData.playerPhotoDict [0]);
			contestData.CreateStickers (m_ContentImage.transform.parent, contestData.playerStickerSaveInfos);
			int filterType = contestData.playerFilterType;
			// A value of -1 means no filter; any other value indexes FilterDataDic to build the
			// image material.
			if (filterType != -1) {
				GameInstaFilterData instaFilterData = contestData.FilterDataDic [(GameInstaFilterType)filterType];
				m_ContentImage.material = instaFilterData.GenerateFilterMaterial ();
				m_ContentImage.SetMaterialDirty ();
			}

			m_UpdateText = UpdateText ();
			StartCoroutine (m_UpdateText);

			m_ProgressMask.fillAmount = 0f;
			m_ProImg1.transform.SetLocal_X(-900f);
		}

		private IEnumerator UpdateText() {
			string txtVal = GameLocalization.Get ("txt_uploading");
			while (true) {
				txtLoading.text = txtVal + " .";
				yield return new WaitForSeconds (0.5F);
				txtLoading.text = txtVal + " ..";
				yield return new WaitForSeconds (0.5F);
				txtLoading.text = txtVal + " ...";
				yield return new WaitForSeconds (0.5F);
			}
		}

		private void updateProgress(float val) {
			// The fill only ever grows, so a lower tween value never moves it back.
			if (m_ProgressMask.fillAmount < val) {
				m_ProgressMask.fillAmount = val;
			}
		}

		private void Update() {
			// The sliding image moves 1 unit right per frame from its start at x -900, so its
			// speed depends on the frame rate.
			m_ProImg1.transform.AddLocal_X (1f);
		}

		#region 大赛图片生成回调处理
		protected override void AddListeners ()
		{
			base.AddListeners ();
			contestData.signalCreateFactoryPhotoProgress.AddListener (createPhotoHandler);
		}

		protected override void RemoveListeners ()
		{
			base.RemoveListeners ();	
			contestData.signalCreateFactoryPhotoProgress.RemoveListener (createPhotoHandler);
		}

		private void createPhotoHandler(float val) {
			// Each report cancels the running tween and eases from the current fill to the new
			// value over 1 s; reports of 0.4 then 0.7 tween the fill from 0.4 to 0.7.
			LeanTween.cancel (m_ProgressMask.gameObject);
			LeanTween.value (m_ProgressMask.gameObject, updateProgress, m_ProgressMask.fillAmount, val, 1f);
			if (val >= 1f) {
				LeanTween.delayedCall (1.5F, Finish);
			}
		}

		private void Finish(){
			// Stops the label loop and any remaining progress tween as the popup closes.
			StopCoroutine (m_UpdateText);
			ClosePopup ();
			LeanTween.cancel (m_ProgressMask.gameObject);
		}

		protected override bool OnBackButtonPress ()
		{
			return true;
		}
		#endregion
	}
}
