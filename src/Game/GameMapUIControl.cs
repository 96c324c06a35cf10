/*
 * Runs the map HUD: it staggers the styling panels in or out, turns styling, popup and HUD clicks
 * into scene changes, popups or role-move signals, and slides the HUD edges off or on screen.
 * GameMapSceneManager hides it when the story guide runs and shows it when the story ends. Hide
 * and Show shift by the same offsets in opposite directions, so Show lands items back in place
 * only after Hide.
 */
using ZenmeNia;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;

namespace Game
{
    public class GameMapUIControl : GameView
    {
        [SerializeField]
        private TallenorTweenShowOrHide m_StylingCloseButtonShowOrHide;
        [SerializeField]
        private GameMapSceneManager m_SceneManager;

        [SerializeField]
        private Transform[] m_TopTrans;
        [SerializeField]
        private Transform[] m_BottomTrans;
        [SerializeField]
        private Transform[] m_RightTrans;
        [SerializeField]
        private Transform[] m_ScaleTrans;

        /// <summary>
        /// Starts as an empty delegate so Show can call it without a null check; the scene manager
        /// replaces it with PlayGuide.
        /// </summary>
        public Action OnShowFinished = () =>
        {
        };

        protected override void AddListeners()
        {
            base.AddListeners();
            this.uiStylingSceneButtonClickSignal.AddListener(OnStylingSceneButtonClick);
            this.uiStylingMultiSceneButtonClickSignal.AddListener(OnStylingMultiSceneButtonClick);
            this.uiButtonClickSignal.AddListener(OnButtonClick);
        }

        protected override void RemoveListeners()
        {
            this.uiStylingSceneButtonClickSignal.RemoveListener(OnStylingSceneButtonClick);
            this.uiStylingMultiSceneButtonClickSignal.RemoveListener(OnStylingMultiSceneButtonClick);
            this.uiButtonClickSignal.RemoveListener(OnButtonClick);

            base.RemoveListeners();
        }

        [Inject]
        public GameMapConfigData configData { get; set; }
        [Inject]
        public GameMapUIStylingScenePanelShowOrHideSignal uiStylingScenePanelShowOrHideSignal { get; set; }
        [Inject]
        public GameMapUIStylingSceneButtonClickSignal uiStylingSceneButtonClickSignal { get; set; }
        [Inject]
        public GameMapUIStylingSceneStateBonusShowSignal uiStylingSceneStateBonusShowSignal { get; set; }
        [Inject]
        public IModalityManager modalityManager { get; set; }
        [Inject]
        public GameMapRoleMoveToFrontOrBackSignal roleMoveToFrontOrBackSignal { get; set; }
        [Inject]
        public GameMapRoleMoveReverseSignal roleMoveReverseSignal { get; set; }
        [Inject]
        public GameGLDControl gldControl { get; set; }

        /// <summary>
        /// endAction runs after the whole stagger; the scene manager uses it to clear its
        /// role-moving flag.
        /// </summary>
        public void ShowOrHideStylingScene(bool show, Action endAction = null)
        {
            StartCoroutine(TallenorWait.WaitForYield(this.ShowOrHideStylingScenePanels(show), endAction));
        }

        /// <summary>
        /// Dispatches one signal per StylingSceneDic key, 0.15 s apart, so four keys take about 0.6
        /// s. The close button hides before the panels leave and shows only after they have all
        /// arrived, and the state-bonus signal fires at the end either way.
        /// </summary>
        IEnumerator ShowOrHideStylingScenePanels(bool show)
        {
            if (!show)
            {
                this.m_StylingCloseButtonShowOrHide.Hide();
            }

            foreach (GameGLDStylingSceneType sceneType in configData.StylingSceneDic.Keys)
            {
                this.uiStylingScenePanelShowOrHideSignal.Dispatch(sceneType, show);

                yield return new WaitForSeconds(0.15f);
            }

            if (show)
            {
                this.m_StylingCloseButtonShowOrHide.Show();
            }

            this.uiStylingSceneStateBonusShowSignal.Dispatch();
        }

        /// <summary>
        /// Single-scene entries open their scene directly, except while the contest guide is
        /// enabled; multi-scene entries open a non-masked popup filled from the config. An unknown
        /// scene type does nothing.
        /// </summary>
        private void OnStylingSceneButtonClick(GameGLDStylingSceneType sceneType)
        {
            Debug.LogError(sceneType);
            var sceneConfigData = configData.StylingSceneDic.GetValue(sceneType);
            if (sceneConfigData == null)
            {
                return;
            }

            if (sceneConfigData is GameMapStylingSingleSceneConfigData)
            {
                if (GuideData.GetGuideEnable(GuideKey.Map_Contest))
                {
                    return;
                }
                var value = (GameMapStylingSingleSceneConfigData)sceneConfigData;
                TallenorMainController.EnterScene(value.SceneId);
                // Entering the personal stylist scene marks the first-time flow only while the
                // scene manager's stylist guide is active.
                if (this.m_SceneManager.m_InStylistGuide && value.SceneId == TallenorSceneID.PersonalStylist)
                {
                    GamePersonalStylistConfigData.EnterFromFirstFlow = true;
                    TallenorFlurry.LogEvent("FirstTimeFlow_21_Enter_PersonalStylist");
                }
            }
            else if (sceneConfigData is GameMapStylingMultiSceneConfigData)
            {
                var value = (GameMapStylingMultiSceneConfigData)sceneConfigData;
                var handle = modalityManager.Add(new AppModalHandle(value.PopupAssetPath, IModalMaskType.NonMasked));
                var popup = handle.Parent.GetComponentInChildren<GameMapUIStylingMultiScenePopup>();
                popup.InitByData(value);
            }
        }

        [Inject]
        public GameMapUIStylingMultiSceneButtonClickSignal uiStylingMultiSceneButtonClickSignal { get; set; }
        [Inject]
        public TallenorRemovePopupSignal removePopupSignal { get; set; }

        /// <summary>
        /// Closes the multi-scene popup before entering the chosen item's scene.
        /// </summary>
        void OnStylingMultiSceneButtonClick(GameMapStylingMultiSceneItemConfigData itemConfigData)
        {
            removePopupSignal.Dispatch();
            TallenorMainController.EnterScene(itemConfigData.SceneId);
        }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }
        [Inject]
        public GameMapSceneIdleSignal sceneIdleSignal { get; set; }
        [Inject]
        public GameRecordStateModel recordStateModel { get; set; }
        /// <summary>
        /// The store, ranking and daily bonus buttons mark the scene not idle before opening; the
        /// styling close button asks for the role to go back, and the heart bar switches between
        /// front and back.
        /// </summary>
        private void OnButtonClick(TallenorUINormalButton button)
        {
            switch (button.ButtonID)
            {
                case TallenorUIButtonID.Map_Store:
                    this.sceneIdleSignal.Dispatch(false);
                    TallenorMainController.Instance.ShowMainStorePopup(button.transform.position);
                    break;

                case TallenorUIButtonID.Map_Ranking:
                    this.sceneIdleSignal.Dispatch(false);
                    var ctrl = RankPopupControl.Create();
                    ctrl.SetFromMapClick();
                    break;

                case TallenorUIButtonID.Map_DailyBonus:
                    this.sceneIdleSignal.Dispatch(false);
                    TallenorMainController.ShowPopup("DailyBonusPopup");
                    break;

                case TallenorUIButtonID.Map_StylingClose:
                    this.roleMoveToFrontOrBackSignal.Dispatch(false);
                    break;

                case TallenorUIButtonID.Map_HeartBar:
                    this.roleMoveReverseSignal.Dispatch();
                    break;
            }
        }

        /// <summary>
        /// Moves top items down 100, bottom items up 200 and right items left 200 over 0.5 s, and
        /// scales the rest to one. Touch stays off until a 2 s value tween from 1 to 1, used only
        /// as a timer, ends; then OnShowFinished runs before touch comes back on.
        /// </summary>
        public void Show()
        {
            TallenorMainController.Instance.TouchEnable = false;
            foreach (Transform trans in m_TopTrans)
            {
                // Each target is computed from the current position, so an item at y 300 ends at
                // 200.
                LeanTween.moveLocalY(trans.gameObject, trans.localPosition.y - 100f, 0.5f);
            }
            foreach (Transform trans in m_BottomTrans)
            {
                LeanTween.moveLocalY(trans.gameObject, trans.localPosition.y + 200f, 0.5f);
            }
            foreach (Transform trans in m_RightTrans)
            {
                LeanTween.moveLocalX(trans.gameObject, trans.localPosition.x - 200f, 0.5f);
            }
            foreach (Transform trans in m_ScaleTrans)
            {
                LeanTween.scale(trans.gameObject, Vector3.one, 0.5f);
            }

            LeanTween.value(gameObject, 1f, 1f, 2f).onComplete = ()
                =>
            {
                OnShowFinished();

                TallenorMainController.Instance.TouchEnable = true;
            };
        }

        /// <summary>
        /// Applies the opposite offsets at once, with no tween: top items up 100, bottom items down
        /// 200, right items right 200, and scaled items to zero.
        /// </summary>
        public void Hide()
        {
            foreach (Transform trans in m_TopTrans)
            {
                trans.AddLocal_Y(100);
            }
            foreach (Transform trans in m_BottomTrans)
            {
                trans.AddLocal_Y(-200);
            }
            foreach (Transform trans in m_RightTrans)
            {
                trans.AddLocal_X(200);
            }
            foreach (Transform trans in m_ScaleTrans)
            {
                trans.localScale = Vector3.zero;
            }
        }
    }
}
