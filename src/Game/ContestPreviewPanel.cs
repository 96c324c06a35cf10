/*
 * A popup that shows the player's finished contest photo: photo key 0 with its saved stickers
 * recreated, the saved filter applied again and the selected stage's title image. After the show
 * animation it counts a score up with hearts and a sound, then closes itself. A manual close is
 * accepted only after 2 s.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class ContestPreviewPanel : TallenorGenericPopupBase
    {
        [Inject]
        public ContestData contestData { get; set; }

        [Inject]
        public GameGLDControl gldControl { get; set; }
        [Inject]
        public AsideShowSignal asideShowSignal { get; set; }
        [Inject]
        public AsideHideSignal asideHideSignal { get; set; }

        [SerializeField]
        Text txtCount;

        [SerializeField]
        Image m_ContentImage;

        [SerializeField]
        Image m_TitleImage;

        bool isCanClose;

        [SerializeField]
        ParticleSystem m_PsHeart;
        protected override void Start()
        {
            base.Start();
            txtCount.text = "0";
            m_TitleImage.sprite = Resources.Load<Sprite>(contestData.currentSelectStageInfo.titleImgPath);
            m_TitleImage.SetNativeSize();
            m_ContentImage.sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[0]);
            contestData.CreateStickers(m_ContentImage.transform.parent, contestData.playerStickerSaveInfos);
            // -1 means no filter was chosen, so the image keeps its default material.
            int filterType = contestData.playerFilterType;
            if (filterType != -1)
            {
                GameInstaFilterData filterdata = contestData.FilterDataDic[(GameInstaFilterType)filterType];
                m_ContentImage.material = filterdata.GenerateFilterMaterial();
                m_ContentImage.SetMaterialDirty();
            }

            // The aside shown here is hidden again in CloseBtnClick.
            asideShowSignal.Dispatch(AsideType.Contest_VoteForOther);
        }

        protected override void OnShowFinished()
        {
            base.OnShowFinished();
            StartCoroutine(ShowCount());
        }

        IEnumerator ShowCount()
        {
            var total = 100f;
            // The tween lasts 100 times the random value, 10 to 25 s; 0.2 gives 20 s. It counts
            // from 0 to 100 with an easeOutExpo curve, after a 0.5 s delay.
            var targetVal = UnityEngine.Random.Range(0.1f, 0.25f);
            var time = total * targetVal;

            LeanTween.value(txtCount.gameObject, (val) =>
            {
                txtCount.text = Mathf.CeilToInt(val).ToString();
            }, 0, total, time).setEase(LeanTweenType.easeOutExpo).setDelay(0.5f);

            m_PsHeart.Play();
            TallenorAudio.PlayOnTarget(txtCount.gameObject, TallenorAudioID.Contest_Score_Raising, true);
            // A manual close is allowed after 2 s; 2.5 s later the panel stops the effects,
            // cancels the count tween and closes on its own.
            yield return new WaitForSeconds(2);
            isCanClose = true;
            yield return new WaitForSeconds(2.5f);
            m_PsHeart.Stop();
            LeanTween.cancel(txtCount.gameObject);
            CloseBtnClick();
        }

        public void OnBtnClose()
        {
            // Clicks before isCanClose is set are ignored.
            if (isCanClose)
                CloseBtnClick();
        }
        /// <summary>
        /// Every close path, manual or automatic, stops the score sound and hides the aside before
        /// the base close runs.
        /// </summary>
        protected override void CloseBtnClick()
        {
            TallenorAudio.StopOnTarget(txtCount.gameObject);
            asideHideSignal.Dispatch(false);
            base.CloseBtnClick();
        }

    }
}
