/*
 * Builds the map's styling-scene UI: a popup that creates one button per item config, the scene
 * buttons, their bonus badges and the animated scene panels. Each popup button loads its icon,
 * sets up a lockable state and a "new" flag, and on its first tap plays an effect, waits 0.6 s,
 * then dispatches its config through a signal. While the Map_Dressup guide is on, only the
 * DressupParty button gets a pointing hand; every other button is dimmed and disabled. Each panel
 * reacts only to show/hide signals for its own scene type. Its line, title, message and icon
 * animate in a fixed order, and the scene's availability state decides the dimming, lock and
 * highlight, optionally re-checked every frame while the panel is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using System;
using TabTale;

namespace Game
{
    public class GameMapUIStylingMultiSceneButton : TallenorUINormalButton
    {
        /// <summary>
        /// Set by InitByData, and read by every later step (state, flag, dispatch), so InitByData
        /// must run before the button is used.
        /// </summary>
        GameMapStylingMultiSceneItemConfigData m_ConfigData = null;
        /// <summary>
        /// Non-null once the delayed dispatch has started; OnClick uses it as the single-dispatch
        /// guard.
        /// </summary>
        Coroutine m_DispatchCoroutine;

        [Inject]
        public GameMapUIStylingMultiSceneButtonClickSignal uiStylingMultiSceneButtonClickSignal { get; set; }

        /// <summary>
        /// Optional in the prefab; InitButtonState searches the children when it is empty. If none
        /// is found, the button gets no lock state and no OnReleased path.
        /// </summary>
        [SerializeField]
        GameButtonStateControl m_StateControl = null;

        /// <summary>
        /// Exists only after AddGuideClick; DelayDispatch destroys it once the click has been
        /// dispatched.
        /// </summary>
        CCGuideManager m_Guide;

        [SerializeField]
        GameObject m_NewFlagGo=null;

        /// <summary>
        /// Order matters: position and sprite come first, then the state control and the "new"
        /// flag, both of which read m_ConfigData.
        /// </summary>
        public void InitByData(GameMapStylingMultiSceneItemConfigData configData)
        {
            m_ConfigData = configData;

            transform.localPosition = m_ConfigData.PositionInPopup;

            // Resources.Load returns null when no sprite is at this path, leaving the image
            // without a sprite.
            MainImage.sprite = Resources.Load<Sprite>(m_ConfigData.IconAssetPath);
            // Resizes the rect to the sprite's pixel size, so icons of different sizes keep their
            // art size instead of a shared prefab size.
            MainImage.SetNativeSize();
            InitButtonState();

            InitNewFlag();
        }

        protected override void OnClick()
        {
            // Once stored in m_DispatchCoroutine the coroutine is never cleared, so only the first tap
            // dispatches; later taps on this button do nothing.
            if (m_DispatchCoroutine == null)
            {
                m_DispatchCoroutine = StartCoroutine(DelayDispatch());
            }
        }

        /// <summary>
        /// The effect and sound start at once and the signal waits 0.6 s, so the effect is seen
        /// before listeners react to the chosen scene.
        /// </summary>
        IEnumerator DelayDispatch()
        {
            TallenorLoad.Instantiate("contest_entereffect", this.transform, TallenorLoad.TransStayOption.Non);
            TallenorAudio.PlaySound(TallenorAudioID.Open_Fans, false);
            yield return new WaitForSeconds(0.6f);
            uiStylingMultiSceneButtonClickSignal.Dispatch(m_ConfigData);
            // Clears the stored "new" mark as well as the badge, so InitNewFlag hides it the next
            // time the popup is built.
            CancelNewFlag();

            // Only the button that received AddGuideClick has a guide to remove here.
            if (m_Guide != null)
            {
                GameObject.Destroy(m_Guide.gameObject);
            }
        }

        [Inject]
        public GameGlobalData gameGlobalData { get; set; }

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        void InitButtonState()
        {
            if (m_StateControl == null)
            {
                m_StateControl = GetComponentInChildren<GameButtonStateControl>();
            }

            if (m_StateControl == null)
            {
                return;
            }

            TallenorLockableItemData playItemData = new TallenorLockableItemData();
            // The item id is built from the scene id, so each scene's button gets its own lock
            // key.
            playItemData.itemId = string.Format("map_button_{0}", m_ConfigData.SceneId);

            // In the Test_B branch every button is unlocked, whatever the config says. The price
            // is 0 in both branches.
            if (globalRecordModel.CurGPType == GPType.Test_B)
            {
                playItemData.storeProductId = TallenorStoreID.FullVersion_B;
                playItemData.price = 0;
                playItemData.lockType = TallenorLockType.Non;
            }
            else
            {
                playItemData.storeProductId = gameGlobalData.GetSceneStoreID(m_ConfigData.SceneId);
                playItemData.price = 0;
                // The store product id comes from the global data, but whether the button locks
                // behind coins depends only on the config's own StoreId not being None.
                playItemData.lockType = m_ConfigData.StoreId != TallenorStoreID.None ? TallenorLockType.Coins : TallenorLockType.Non;

            }
            m_StateControl.InitState(playItemData, null);
            // The state control's release calls OnClick only while this button is enabled, as a
            // tap does, so the same guide and single-dispatch rules apply to both input paths.
            m_StateControl.OnReleased = () => { if (enabled) OnClick(); };
        }

        /// <summary>
        /// Dims the image to half grey only when the state control is absent or unlocked. Disabling
        /// the component makes the OnReleased wrapper skip OnClick.
        /// </summary>
        public void SetGuideState()
        {
            if (m_StateControl == null || !m_StateControl.IsLocked)
            { 
                MainImage.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
            enabled = false;
        }

        public void AddGuideClick()
        { 
            // The guide is parented to this button and placed at its world position; it is kept so
            // DelayDispatch can destroy it.
            m_Guide = CCGuideManager.Create(transform);
            m_Guide.ShowHandClick(transform.position);
        }


        [Inject]
        public GameGLDControl gldControl { get; set; }

        void InitNewFlag()
        {
            // The flag is read from the shared state unit, so it also reflects CancelNewFlag calls
            // from earlier popups.
            bool isNew = gldControl.StateUnit.IsNewRewardDressScene(m_ConfigData.SceneId);
            m_NewFlagGo.SetActive(isNew);
        }

        void CancelNewFlag()
        {
            
            gldControl.StateUnit.RemoveNewRewardDressScene(m_ConfigData.SceneId);
            m_NewFlagGo.SetActive(false);
        }
    }

    public class GameMapUIStylingMultiScenePopup : TallenorGenericPopupBase
    {
        [SerializeField]
        Transform m_ButtonParent = null;

        /// <summary>
        /// A null config or an empty item list leaves the popup without buttons and without its
        /// popup key.
        /// </summary>
        public void InitByData(GameMapStylingMultiSceneConfigData configData)
        {
            if (configData == null)
            {
                return;
            }

            var items = configData.ItemConfigDatas;
            if (items == null || items.Length <= 0)
            {
                return;
            }

            m_PopupKey = GameMapConfigData.PopupKey_StylingMultiScene;

            if (m_ButtonParent == null)
            {
                // Without a serialized parent, buttons go under the scale parent, so they move
                // with the popup's scale animation.
                m_ButtonParent = m_ScaleParent.transform;
            }

            // Read once, so every button built in this pass uses the same guide setting.
            bool guideEnable = GuideData.GetGuideEnable(GuideKey.Map_Dressup);

            foreach (var item in items)
            {
                // One prefab instance per item, in array order; each button then places itself
                // from its own PositionInPopup.
                var button = TallenorLoad.Instantiate<GameMapUIStylingMultiSceneButton>(configData.ItemAssetPath, m_ButtonParent, TallenorLoad.TransStayOption.Non);
                button.InitByData(item);

                // If no item is DressupParty while the guide is on, every button is dimmed and
                // disabled and none gets a hand.
                if (guideEnable)
                {
                    if (item.SceneId == TallenorSceneID.DressupParty)
                    {
                        button.AddGuideClick();
                    }
                    else
                    {
                        button.SetGuideState();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Dispatches its scene type when tapped; the type is the serialized default until the owning
    /// panel's Init sets it.
    /// </summary>
    public class GameMapUIStylingSceneButton : TallenorUINormalButton
    {
        [Inject]
        public GameMapUIStylingSceneButtonClickSignal uiStylingSceneButtonClick { get; set; }

        [SerializeField, Header("Styling Scene")]
        GameGLDStylingSceneType m_SceneType = GameGLDStylingSceneType.Dressup;

        public void Init(GameGLDStylingSceneType sceneType)
        {
            m_SceneType = sceneType;
        }

        protected override void OnClick()
        {
            uiStylingSceneButtonClick.Dispatch(m_SceneType);
        }
    }

    /// <summary>
    /// Shows a scene state's bonus percent, and on the show signal fills the heart and can send the
    /// fly point's position for a flying effect.
    /// </summary>
    public class GameMapUIStylingSceneButtonStateBonus : GameView
    {
        [SerializeField]
        Image m_HeartImage = null;

        [SerializeField]
        Sprite m_HeartFullSprite = null;

        [SerializeField]
        Text m_StateText = null;

        [SerializeField]
        Transform m_FlyPoint = null;

        [SerializeField]
        GameGLDStylingStateType m_StateType = GameGLDStylingStateType.Dressup;

        [Inject]
        public GameMapUIStylingSceneStateBonusShowSignal uiStylingSceneStateBonusShowSignal { get; set; }

        [Inject]
        public GameMapUIStylingSceneStateBonusFlySignal uiStylingSceneStateBonusFlySignal { get; set; }

        [Inject]
        public GameGLDControl gldControl { get; set; }

        protected override void OnRegister()
        {
            base.OnRegister();

            InitStateBonus();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            uiStylingSceneStateBonusShowSignal.AddListener(OnStylingSceneStateBonusShow);
        }

        protected override void RemoveListeners()
        {
            uiStylingSceneStateBonusShowSignal.RemoveListener(OnStylingSceneStateBonusShow);

            base.RemoveListeners();
        }

        /// <summary>
        /// The ratio is shown as a rounded percent; for example 0.25 becomes "Bonus 25%".
        /// </summary>
        void InitStateBonus()
        {
            float ratio = gldControl.StateUnit.GetStylingStateBonusRatio(m_StateType);
            m_StateText.text = string.Format("Bonus {0:N0}%", ratio * 100);

            // The fly point stays hidden until the show signal finds that the state has changed.
            m_FlyPoint.gameObject.SetActive(false);
        }

        /// <summary>
        /// Works in two stages: a changed state fills the heart and reveals the fly point, and only
        /// a newly changed state also sends the fly signal.
        /// </summary>
        void OnStylingSceneStateBonusShow()
        {
            if (!gldControl.StateUnit.IsStylingStateChanged(m_StateType))
            {
                return;
            }

            m_HeartImage.sprite = m_HeartFullSprite;
            m_FlyPoint.gameObject.SetActive(true);

            if (!gldControl.StateUnit.IsStylingStateNewChanged(m_StateType))
            {
                return;
            }

            // The flag is cleared before dispatching, so later show signals fill the heart again
            // but send the fly signal only after the state unit marks a new change.
            gldControl.StateUnit.ClearStylingStateNewChangeFlag(m_StateType);

            uiStylingSceneStateBonusFlySignal.Dispatch(m_FlyPoint.position);
        }
    }

    public class GameMapUIStylingScenePanel : GameView
    {
        [Inject]
        public GameMapUIStylingScenePanelShowOrHideSignal uiStylingScenePanelShowOrHideSignal { get; set; }
        [SerializeField]
        GameObject m_LineGo = null;
        [SerializeField]
        GameObject m_IconGo = null;
        [SerializeField]
        GameObject m_TitleGo = null;
        [SerializeField]
        GameObject m_MessageGo = null;

        [SerializeField, Header("Styling Scene")]
        GameGLDStylingSceneType m_SceneType = GameGLDStylingSceneType.Dressup;

        /// <summary>
        /// Both OnRegister and Show call Init, so this flag keeps the setup and the reset scales
        /// from running twice.
        /// </summary>
        bool m_Inited = false;
        Image m_LineImage = null;
        [SerializeField]
        GameObject m_HighlightGo = null;
        [SerializeField]
        GameObject m_lockGo = null;
        /// <summary>
        /// Cached state, so UpdateState reapplies visuals only when the state unit reports a
        /// different value; Hide resets it to Unknown.
        /// </summary>
        GameGLDStylingSceneAvailableState m_AvailableState = GameGLDStylingSceneAvailableState.Unknown;
        /// <summary>
        /// Both settings come from this scene's entry in the map config during Init.
        /// </summary>
        bool m_UpdateStateContinuously = false;
        bool m_HideMessageWhenAvailable = false;
        /// <summary>
        /// Kept so Hide can stop the per-frame polling.
        /// </summary>
        Coroutine m_UpdateStateCoroutine = null;
        [Inject]
        public GameMapConfigData configData { get; set; }
        [Inject]
        public GameGLDControl gldControl { get; set; }
        CCGuideManager m_Guide;

        public GameGLDStylingSceneType SceneType
        {
            get { return m_SceneType; }
        }

        protected override void OnRegister()
        {
            base.OnRegister();

            Init();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            uiStylingScenePanelShowOrHideSignal.AddListener(OnStylingScenePanelShow);
        }

        protected override void RemoveListeners()
        {
            uiStylingScenePanelShowOrHideSignal.RemoveListener(OnStylingScenePanelShow);

            base.RemoveListeners();
        }

        void Init()
        {
            if (m_Inited)
            {
                return;
            }

            // Reads this scene type's entry from the map config to get its polling and
            // message-hiding settings.
            var data = configData.StylingSceneDic.GetValue(m_SceneType);
            m_UpdateStateContinuously = data.ShouldUpdateStateContinuously;
            m_HideMessageWhenAvailable = data.HideMessageWhenAvailable;

            m_LineImage = m_LineGo.GetComponent<Image>();
            // Puts every part in its collapsed starting pose (empty line, zero-scale icon, title
            // squeezed on x, message squeezed on y) so the Show tweens grow them.
            m_LineImage.fillAmount = 0;

            m_IconGo.transform.localScale = Vector3.zero;
            m_TitleGo.transform.localScale = new Vector3(0, 1, 1);
            m_MessageGo.transform.localScale = new Vector3(1, 0, 1);

            // Searches inactive children too, because the icon may still be inactive at this
            // point.
            var button = m_IconGo.GetComponentInChildren<GameMapUIStylingSceneButton>(true);
            button.Init(m_SceneType);

            ActiveChilds(false);

            m_Inited = true;
        }

        void OnStylingScenePanelShow(GameGLDStylingSceneType sceneType, bool show)
        {
            // Every panel receives each show/hide signal, and this check keeps only the one for
            // its own scene.
            if (sceneType != m_SceneType)
            {
                return;
            }

            if (show)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        /// <summary>
        /// Defaults to an empty action so Invoke runs even when nobody subscribes. It fires when
        /// the line tween ends, alongside the title and icon tweens.
        /// </summary>
        public System.Action onShow = () => { };
        /// <summary>
        /// Timeline: the line fills in 0.15 s. Then the title takes 0.1 s and the message another
        /// 0.1 s, in sequence, while the icon's 0.3 s ease-out-back runs in parallel. The title
        /// finishes at 0.25 s, the message at 0.35 s and the icon at 0.45 s.
        /// </summary>
        void Show()
        {
            Init();

            ActiveChilds(true);
            // The state is applied before anything grows, so grey tint and lock show during the
            // animation; highlight waits for the icon tween.
            InitAvailableState();

            TweenLine(0.8f, () =>
            {
                TweenTitle(1f, () =>
                {
                    TweenMessage(1f);
                });

                TweenIcon(1f, LeanTweenType.easeOutBack, () =>
                {
                    if (m_AvailableState == GameGLDStylingSceneAvailableState.Highlight)
                    {
                        SetHighlight(true);
                    }

                    if (m_UpdateStateContinuously)
                    {
                        m_UpdateStateCoroutine = StartCoroutine(UpdateStateLoop());
                    }
                });

                onShow.Invoke();
            });
        }

        /// <summary>
        /// The message and title collapse in sequence, while the line and icon collapse in
        /// parallel. Polling stops, the parts deactivate and the state resets to Unknown only after
        /// the icon's 0.3 s tween, so the next Show recomputes from scratch.
        /// </summary>
        void Hide()
        {
            TweenMessage(0f, () =>
            {
                TweenTitle(0f);
            });

            TweenLine(0f);

            TweenIcon(0f, LeanTweenType.easeInBack, () =>
            {
                if (m_UpdateStateCoroutine != null)
                {
                    StopCoroutine(m_UpdateStateCoroutine);
                    m_UpdateStateCoroutine = null;
                }
                SetHighlight(false);

                ActiveChilds(false);
                m_AvailableState = GameGLDStylingSceneAvailableState.Unknown;
            });

            // The guide is destroyed at once, without waiting for the tweens.
            if(m_Guide != null)
            {
                GameObject.Destroy(m_Guide.gameObject);
            }
        }

        void ActiveChilds(bool active)
        {
            m_LineGo.SetActive(active);
            m_IconGo.SetActive(active);
            m_TitleGo.SetActive(active);
            m_MessageGo.SetActive(active);

        }

        void TweenLine(float to, System.Action endAction = null)
        {
            // Each tween helper first cancels running tweens on its object, so a Hide started
            // during Show reverses from the current value instead of running against the earlier
            // tween.
            LeanTween.cancel(m_LineGo);

            // Starts from the current fill, so a partial fill such as 0.4 animates from 0.4 rather
            // than jumping.
            LeanTween.value(m_LineGo, val =>
            {
                m_LineImage.fillAmount = val;
            }, m_LineImage.fillAmount, to, 0.15f).onComplete = endAction;
        }

        void TweenIcon(float to, LeanTweenType easeType, System.Action endAction = null)
        {
            LeanTween.cancel(m_IconGo);

            LeanTween.scale(m_IconGo, Vector3.one * to, 0.3f).setEase(easeType).onComplete = endAction;
        }

        void TweenTitle(float to, System.Action endAction = null)
        {
            LeanTween.cancel(m_TitleGo);

            LeanTween.scaleX(m_TitleGo, to, 0.1f).onComplete = endAction;
        }

        void TweenMessage(float to, System.Action endAction = null)
        {
            LeanTween.cancel(m_MessageGo);

            LeanTween.scaleY(m_MessageGo, to, 0.1f).onComplete = endAction;
        }

        void InitAvailableState()
        {
            m_AvailableState = gldControl.StateUnit.GetStylingSceneAvailableState(m_SceneType);
            UpdateAvailableState();

            // Highlight is cleared here even for the Highlight state; Show turns it on after the
            // icon tween, and UpdateHighlightState turns it on during polling.
            SetHighlight(false);
        }

        /// <summary>
        /// Called every frame by UpdateStateLoop; the early return keeps an unchanged state from
        /// re-tinting the children.
        /// </summary>
        void UpdateState()
        {
            GameGLDStylingSceneAvailableState state = gldControl.StateUnit.GetStylingSceneAvailableState(m_SceneType);
            if (m_AvailableState == state)
            {
                return;
            }

            m_AvailableState = state;

            UpdateAvailableState();
            // This must follow UpdateAvailableState, because SetAvailable hides the highlight
            // object first.
            UpdateHighlightState();
        }

        void SetAvailable(bool available)
        {
            // Any availability change resets the highlight; the caller decides whether to turn it
            // back on.
            m_HighlightGo.SetActive(false);

            SetImageGoAvailable(m_IconGo, available);
            SetImageGoAvailable(m_TitleGo, available);
        }

        void SetLock(bool locked)
        {

            m_lockGo.SetActive(locked);
        }

        void SetImageGoAvailable(GameObject go, bool available)
        {
            // Only the first Image under the object, including inactive ones, is tinted: white
            // when available, half grey otherwise.
            var image = go.GetComponentInChildren<Image>(true);
            image.color = (available ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1));
        }

        void SetHighlight(bool highlight)
        {
            
            m_HighlightGo.SetActive(highlight);
        }

        void UpdateAvailableState()
        {
            // Available and Highlight look the same here; they differ only in the highlight
            // object, which other methods set.
            switch (m_AvailableState)
            {
                case GameGLDStylingSceneAvailableState.Available:
                case GameGLDStylingSceneAvailableState.Highlight:
                    SetAvailable(true);
                    SetLock(false);
                    // The message is toggled only when the config asks for it; otherwise it keeps
                    // the visibility ActiveChilds gave it.
                    if (m_HideMessageWhenAvailable)
                    {
                        m_MessageGo.SetActive(false);
                    }
                    break;
                case GameGLDStylingSceneAvailableState.Lock:
                    SetAvailable(false);
                    SetLock(true);
                    if (m_HideMessageWhenAvailable)
                    {
                        m_MessageGo.SetActive(true);
                    }
                    break;
                default:
                    SetAvailable(false);
                    SetLock(false);
                    if (m_HideMessageWhenAvailable)
                    {
                        m_MessageGo.SetActive(true);
                    }
                    break;
            }
        }

        void UpdateHighlightState()
        {
            SetHighlight(m_AvailableState == GameGLDStylingSceneAvailableState.Highlight);
        }

        /// <summary>
        /// Polls once per frame, after rendering, until Hide stops it through the stored handle.
        /// </summary>
        IEnumerator UpdateStateLoop()
        {
            while (true)
            {
                yield return new WaitForEndOfFrame();
                UpdateState();
            }
        }   



        //引导图片变暗
        public void SetGuideState()
        {
            // Images get a flat half grey, not a darker version of their own color. Text and
            // outline colors are halved from their current values, so white text becomes 0.5, and
            // a second call would make it 0.25.
            Image[] images = GetComponentsInChildren<Image>(true);
            foreach (var image in images)
            {
                image.color = new Color(0.5f, 0.5f, 0.5f, 1);
            }

            Text[] texts = GetComponentsInChildren<Text>(true);
            foreach (Text text in texts)
            {
                text.color = new Color(text.color.r * 0.5f, text.color.g * 0.5f, text.color.b * 0.5f, 1);
                var outline = text.GetComponent<Outline>();
                if (outline != null)
                {
                    Color effectColor = outline.effectColor;
                    outline.effectColor = new Color(effectColor.r * 0.5f, effectColor.g * 0.5f, effectColor.b * 0.5f, 1);
                }
            }
        }

        //添加引导的手指点击
        //动态的添加个引导的按钮
        public void AddGuideClick()
        {
            // Re-enables the first normal button under the panel, including inactive children, so
            // the guided panel stays tappable. The hand points at the icon, and the guide is kept
            // so Hide can destroy it.
            TallenorUINormalButton button = GetComponentInChildren<TallenorUINormalButton>(true);
            button.enabled = true;
            CCGuideManager guide = CCGuideManager.Create(transform);
            guide.ShowHandClick(m_IconGo.transform.position);
            m_Guide = guide;
        }
    }
}
