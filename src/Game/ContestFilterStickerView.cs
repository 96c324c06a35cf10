/*
 * Drives the filter and sticker steps of editing a contest photo. The view starts parked off
 * screen. Start pre-builds one filter item per FilterDataDic entry under a temporary parent.
 * StartStep then slides the view in, shows photo 0 and, once the right menu has tweened in, moves
 * those items into the filter grid. Signals from contestData switch to the sticker step, apply or
 * clear a filter material, or place a sticker on the photo, and the download button captures the
 * framed area to a PNG. StartStep relies on Start having run first, because it reads filterList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class ContestFilterStickerView : TabTale.GameView
    {
        [SerializeField]
        TallenorUITweenScaleButton m_btnFilterNext;
        [SerializeField]
        TallenorUITweenScaleButton m_btnStickerNext;

        [Inject]
        public ContestData contestData { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        [SerializeField]
        Image m_ContentImage;
        [SerializeField]
        Transform m_GridFilter;
        [SerializeField]
        Transform m_GridSticker;
        [SerializeField]
        Transform m_Content;
        [SerializeField]
        Transform m_ScorllFilter;
        [SerializeField]
        Transform m_ScorllSticker;
        [SerializeField]
        Transform m_RightMenu;
        [SerializeField]
        Transform m_tempParent;

        [SerializeField]
        GameObject m_TitleSticker;
        [SerializeField]
        GameObject m_TitleFilter;
        [SerializeField]
        GameObject m_btnDownload;
        [SerializeField]
        TallenorScrollControl m_StickerScroll;
        [SerializeField]
        Transform m_StartPos;
        [SerializeField]
        Transform m_EndPos;
        List<GameObject> filterList;
        Material m_FilterMaterial;

        protected override void Awake()
        {
            base.Awake();
            // Parks the view 2000 units right in local x so it stays out of sight until StartStep
            // sets it back to 0.
            this.transform.SetLocal_X(2000);
        }

        protected override void Start()
        {
            base.Start();

            m_ScorllSticker.gameObject.SetActive(false);
            m_ScorllFilter.gameObject.SetActive(true);

            m_btnStickerNext.gameObject.SetActive(false);
            m_btnFilterNext.gameObject.SetActive(false);
            m_btnDownload.SetActive(false);
            m_TitleFilter.SetActive(true);
            m_TitleSticker.SetActive(false);

            // The right menu starts at local x 100, and OnStartStep tweens it to -100.
            m_RightMenu.transform.SetLocal_X(100);

            // One item per filter key, indexed from 0 to count-1.
            int maxItemCount = contestData.FilterDataDic.Keys.Count;

            filterList = new List<GameObject>();
            // Photo key 1 serves as a placeholder thumbnail; playerPhotoDict must already hold key
            // 1 here. OnStartStep later swaps in the sprite of photo 0.
            Sprite s = CCTool.TextureToSprite(contestData.playerPhotoDict[1]);
            for (int i = 0; i < maxItemCount; i++)
            {
                // Items wait under m_tempParent until OnStartStep moves them into m_GridFilter.
                ContestFilterItemView item = TallenorLoad.Instantiate<ContestFilterItemView>("UIPrefabs/ContestFilterItem", m_tempParent.transform);
                item.SetData(i, s);

                filterList.Add(item.gameObject);
            }
        }

        public void StartStep()
        {
            // Photo key 0 is the image being edited; filters and stickers act on m_ContentImage,
            // which shows it.
            Sprite s = CCTool.TextureToSprite(contestData.playerPhotoDict[0]);
            m_ContentImage.sprite = s;

            transform.SetLocal_X(0);

            // Runs as a coroutine so the menu slide can play before the grid is filled.
            StartCoroutine(OnStartStep());
        }

        IEnumerator OnStartStep()
        {
            LeanTween.moveLocalX(m_RightMenu.gameObject, -100, 0.5f);

            // Waits 0.7 s, which is longer than the 0.5 s menu tween, so the menu is in place
            // before the items appear.
            yield return new WaitForSeconds(0.7f);

            Sprite s = m_ContentImage.sprite;
            var len = filterList.Count;
            for (int i = 0; i < len; i++)
            {
                filterList[i].transform.SetParent(m_GridFilter);
                // Replaces the placeholder sprite from Start with the content photo, so each
                // filter item previews that photo.
                filterList[i].GetComponent<ContestFilterItemView>().SetSprite(s);
            }

            m_GridFilter.transform.SetLocal_Y(-1000);

            // The filter Next button is shown only after the grid has been filled.
            m_btnFilterNext.gameObject.SetActive(true);
        }


        protected override void AddListeners()
        {
            base.AddListeners();
            // Every listener added here is removed in RemoveListeners; keep the two lists paired
            // so no handler stays subscribed after the view is gone.
            contestData.signalChangeStep.AddListener(ChangeStepHandler);
            contestData.signalAddSticker.AddListener(AddStickerHandler);
            contestData.signalChangeFilter.AddListener(OnChangeFilterHandler);

            uiButtonClickSignal.AddListener(OnUIButtonClick);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            contestData.signalChangeStep.RemoveListener(ChangeStepHandler);
            contestData.signalAddSticker.RemoveListener(AddStickerHandler);
            contestData.signalChangeFilter.RemoveListener(OnChangeFilterHandler);

            uiButtonClickSignal.RemoveListener(OnUIButtonClick);
        }

        /// <summary>
        /// Blocks a second save while one is running. It is cleared at the end of OnSavePhoto in
        /// the editor, or in the save callback on a device.
        /// </summary>
        bool isSaving = false;
        protected void OnUIButtonClick(TallenorUINormalButton button)
        {
            // Buttons are matched by their string key; any other key is ignored here.
            if (button.ButtonKey == "btnDownload")
            {
                if (!isSaving)
                {
                    isSaving = true;
                    StartCoroutine(OnSavePhoto());
                }
            }
            else if (button.ButtonKey == "btnStickerNext")
            {
                // Acts only during the sticker step, hiding the hand guide on every sticker item
                // in the grid.
                if (contestData.currentStep == ContestStep.Sticker)
                {
                    ContestStickerItemView[] arr = m_GridSticker.GetComponentsInChildren<ContestStickerItemView>();
                    foreach (ContestStickerItemView view in arr)
                    {
                        view.HideHandGuide();
                    }
                }
            }
        }

        [Inject]
        public SaveImageSignal saveImageSignal { get; set; }

        /// <summary>
        /// Captures the area between the two marker transforms as a texture, saves it as a PNG and
        /// hands the path to saveImageSignal.
        /// </summary>
        IEnumerator OnSavePhoto()
        {
            // Deselects every placed sticker whose gameObject is not null, so selection state is
            // not drawn into the capture.
            contestData.Stickers.ForEach(item =>
            {
                if (item.gameObject != null)
                    item.isSelected = false;
            });
            // Waiting for the end of the frame lets the deselected stickers render before the
            // screen is read.
            yield return new WaitForEndOfFrame();

            // The content is moved to local y 0 only for the capture and set back to -45 right
            // after, so the shot lines up with the markers.
            m_Content.SetLocal_Y(0);

            // The markers become screen pixels through the UI camera. The rect starts at
            // m_StartPos, and its size is end minus start: start (100, 200) and end (500, 700)
            // give a 400 by 500 rect at (100, 200).
            Vector3 startPos = TallenorMainController.UICamera.WorldToScreenPoint(m_StartPos.position);
            Vector3 endPos = TallenorMainController.UICamera.WorldToScreenPoint(m_EndPos.position);

            float rectW = endPos.x - startPos.x;
            float rectH = endPos.y - startPos.y;

            Texture2D texture = CCShot.CaptureCameras(new Rect(startPos.x, startPos.y, rectW, rectH), new Camera[] { TallenorMainController.UICamera });
            m_Content.SetLocal_Y(-45);

            var path = CCShot.SaveTexture("contest_preview.png", texture);
            Debug.LogError(path + "  rect:" + startPos.x + "  " + startPos.y + "  " + rectW + "  " + rectH);
            // The texture is destroyed once written, because only the file path is passed on.
            Destroy(texture);

            // In the editor the flag clears at once. Elsewhere it clears in the save callback,
            // whatever the result.
            if (Application.isEditor)
            {
                this.isSaving = false;
            }
            else
            {
                this.saveImageSignal.Dispatch(path, (isSuc) =>
                {
                    this.isSaving = false;
                });
            }
        }

        /// <summary>
        /// Index -1 means no filter; any other value is cast to GameInstaFilterType and must be a
        /// key in FilterDataDic.
        /// </summary>
        private void OnChangeFilterHandler(int index)
        {
            // The material of the filter picked before goes.
            Destroy(m_FilterMaterial);
            if (index != -1)
            {
                GameInstaFilterType filterType = (GameInstaFilterType)index;

                GameInstaFilterData filterdata = contestData.FilterDataDic[filterType];

                // The new material is kept in m_FilterMaterial so the next call can destroy it.
                // SetMaterialDirty makes the Image redraw with it.
                m_FilterMaterial = filterdata.GenerateFilterMaterial();
                m_ContentImage.material = m_FilterMaterial;
                m_ContentImage.SetMaterialDirty();
            }
            else
            {
                m_ContentImage.material = null;
            }

            // The stored choice, including -1, is read by ContestPreviewPanel to rebuild the same
            // filter.
            contestData.playerFilterType = index;

            // Pulses the Next button only when no pulse is already running.
            if (!m_btnFilterNext.isTweenScaleing)
                m_btnFilterNext.PlayTweenScale();
        }

        /// <summary>
        /// Only the Sticker step is handled; any other step leaves the view unchanged.
        /// </summary>
        void ChangeStepHandler(ContestStep step)
        {

            if (step == ContestStep.Sticker)
            {
                m_ScorllFilter.gameObject.SetActive(false);
                m_ScorllSticker.gameObject.SetActive(true);

                m_btnStickerNext.gameObject.SetActive(true);
                m_btnFilterNext.gameObject.SetActive(false);

                m_TitleFilter.SetActive(false);
                m_TitleSticker.SetActive(true);

                // Creates one sticker item per file name, indexed from 0. The scroll is resized
                // afterwards so it covers the new items.
                for (int i = 0; i < contestData.stickerFileNames.Count; i++)
                {
                    GameObject go = TallenorLoad.Instantiate("UIPrefabs/ContestStickerItem", m_GridSticker.transform);

                    ContestStickerItemView view = go.GetComponent<ContestStickerItemView>();
                    view.SetData(i);
                }

                m_StickerScroll.InitSize();
                m_StickerScroll.SetGridEnable(true);

                m_GridSticker.transform.SetLocal_Y(-10000);
                m_btnDownload.SetActive(true);
                // The download button pops in from zero scale after a 0.5 s delay, with an
                // overshooting ease.
                m_btnDownload.transform.localScale = Vector3.zero;
                LeanTween.scale(m_btnDownload, Vector3.one, 0.7f).setEase(LeanTweenType.easeOutBack).setDelay(0.5f);
            }
        }

        /// <summary>
        /// A worldPos of exactly Vector3.zero means no drop point, so contestData supplies a random
        /// position. Any other value is a drop, converted into the local space of the photo's
        /// parent.
        /// </summary>
        void AddStickerHandler(int index, Vector3 worldPos)
        {
            Vector3 pos = contestData.getRandomStickerPostion();
            bool isDropped = !worldPos.Equals(Vector3.zero);
            if (isDropped)
            {
                pos = m_ContentImage.transform.parent.InverseTransformPoint(worldPos);

                // The rect spans x -146 to 146 and y -158 to 158. A drop at local (200, 0) falls
                // outside, so it is discarded and no sticker is made.
                Rect bounds = new Rect(-146, -158, 292, 316);
                if (!bounds.Contains(pos))
                {
                    return;
                }
            }

            // The sticker is created beside the content image, so it moves with the photo. It is
            // registered in contestData.Stickers, which OnSavePhoto deselects, and starts
            // selected.
            GameObject go = TallenorLoad.Instantiate("UIPrefabs/ContestStickerOperateItem", m_ContentImage.transform.parent);
            ContestStickerOperateItemView view = go.GetComponent<ContestStickerOperateItemView>();
            contestData.Stickers.Add(view);
            view.SetData(index);
            view.isSelected = true;
            go.transform.localPosition = pos;

            // 把sticker 里面的 hand 引导关闭
            ContestStickerItemView[] arr = m_GridSticker.GetComponentsInChildren<ContestStickerItemView>();
            foreach (ContestStickerItemView stickitem in arr)
            {
                stickitem.HideHandGuide();
            }

            // Pulses the sticker Next button unless a pulse is already running.
            if (!m_btnStickerNext.isTweenScaleing)
                m_btnStickerNext.PlayTweenScale();
        }
    }
}
