using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A popup opened through the popup manager. On Start it initializes, then scales its panel in
    /// and calls OnShowFinished. Clicks on its own buttons, also those a scene handled first, come
    /// to OnUIButtonClick, then by name (the key "btnClose" closes it). CloseBtnClick scales the
    /// panel out, then ClosePopup removes the popup and dispatches TallenorPopupClosedSignal with
    /// its key.
    /// </summary>
    public class TallenorGenericPopupBase : GameView
    {
        public const string CloseButtonKey = "btnClose";

        [SerializeField]
        protected string m_PopupKey;

        [SerializeField]
        protected GameObject m_ScaleParent;

        [SerializeField]
        protected float mNormalAniTime = 0.3f;

        [Inject]
        public TallenorMainController m_MainController { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        [Inject]
        public TallenorPopupClosedSignal popupClosedSignal { get; set; }

        private bool m_Closed;

        protected override void Start()
        {
            base.Start();
            Init();
            ShowPopup();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            uiButtonClickSignal.AddListener(OnButtonClick);
        }

        protected override void RemoveListeners()
        {
            uiButtonClickSignal.RemoveListener(OnButtonClick);
            base.RemoveListeners();
        }

        protected virtual void Init()
        {
            if (m_ScaleParent == null)
            {
                m_ScaleParent = gameObject;
            }
        }

        protected virtual void ShowPopup()
        {
            m_ScaleParent.transform.localScale = Vector3.zero;
            LeanTween.scale(m_ScaleParent, Vector3.one, mNormalAniTime).setEase(LeanTweenType.easeOutBack).setIgnoreTimeScale(true).setOnComplete(OnShowFinished);
        }

        protected virtual void OnShowFinished()
        {
        }

        private void OnButtonClick(TallenorUINormalButton button)
        {
            if (!m_Closed && button.transform.IsChildOf(transform))
            {
                OnUIButtonClick(button);
            }
        }

        protected virtual void OnUIButtonClick(TallenorUINormalButton button)
        {
            OnButtonClickWithButtonName(button.ButtonKey);
        }

        protected virtual void OnButtonClickWithButtonName(string buttonName)
        {
            if (buttonName == CloseButtonKey)
            {
                CloseBtnClick();
            }
        }

        protected virtual void CloseBtnClick()
        {
            LeanTween.scale(m_ScaleParent, Vector3.zero, mNormalAniTime).setEase(LeanTweenType.easeInBack).setIgnoreTimeScale(true).setOnComplete(ClosePopup);
        }

        /// <summary>
        /// The device's back key: closes the popup; a popup that must stay returns true without
        /// closing.
        /// </summary>
        protected virtual bool OnBackButtonPress()
        {
            CloseBtnClick();
            return true;
        }

        public bool PressBackButton()
        {
            return OnBackButtonPress();
        }

        /// <summary>
        /// Removes the popup (once) and tells the scene its key.
        /// </summary>
        public void ClosePopup()
        {
            if (m_Closed)
            {
                return;
            }
            m_Closed = true;
            var view = GetComponentInParent<AppModalView>();
            if (view != null)
            {
                view.Close();
            }
            else
            {
                Destroy(gameObject);
            }
            popupClosedSignal.Dispatch(m_PopupKey);
        }
    }
}
