using Game;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// Dispatched by a button when it is clicked; a listener that has handled the click may set
    /// handleClick to false so that the listeners after it leave it alone (a popup still hears its
    /// own buttons).
    /// </summary>
    public class TallenorUIButtonClickSignal : Signal<TallenorUINormalButton>
    {
    }

    /// <summary>
    /// A UI button of the game: the event system's click plays the click sound and dispatches
    /// TallenorUIButtonClickSignal, while touch is enabled.
    /// </summary>
    public class TallenorUINormalButton : TabTale.GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private string m_ButtonKey;

        [SerializeField]
        private TallenorUIButtonID m_ButtonID;

        [SerializeField]
        private Image m_MainImage;

        [SerializeField]
        private TallenorAudioID m_ClickAudio = TallenorAudioID.Button_Click_01;

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        [Inject]
        public TallenorUIButtonTriggerClickSignal uiButtonTriggerClickSignal { get; set; }

        /// <summary>
        /// The key the button is known by; the GameObject's name when none is set.
        /// </summary>
        public string ButtonKey
        {
            get { return string.IsNullOrEmpty(m_ButtonKey) ? gameObject.name : m_ButtonKey; }
        }

        public TallenorUIButtonID ButtonID
        {
            get { return m_ButtonID; }
        }

        /// <summary>
        /// Whether the button is known by its id rather than by its key.
        /// </summary>
        public bool UseButtonID
        {
            get { return m_ButtonID != TallenorUIButtonID.None; }
        }

        public Image MainImage
        {
            get { return m_MainImage != null ? m_MainImage : GetComponent<Image>(); }
        }

        public bool handleClick { get; set; }

        protected virtual bool IsTouchEnabled
        {
            get { return enabled && TallenorMainController.Instance.TouchEnable; }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            uiButtonTriggerClickSignal.AddListener(OnTriggerClick);
        }

        protected override void RemoveListeners()
        {
            uiButtonTriggerClickSignal.RemoveListener(OnTriggerClick);
            base.RemoveListeners();
        }

        /// <summary>
        /// A click from code reaches an enabled button whatever the touch state.
        /// </summary>
        private void OnTriggerClick(TallenorUIButtonIDProperty property)
        {
            if (isActiveAndEnabled && property.Matches(this))
            {
                OnClick();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsTouchEnabled)
            {
                OnClick();
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (IsTouchEnabled)
            {
                OnButtonPress(true);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnButtonPress(false);
        }

        protected virtual void OnButtonPress(bool press)
        {
        }

        protected virtual void OnClick()
        {
            TallenorAudio.PlaySound(m_ClickAudio);
            handleClick = true;
            uiButtonClickSignal.Dispatch(this);
        }
    }
}
