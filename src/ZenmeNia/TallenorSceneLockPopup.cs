using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// The lock popup of a scene the player has not bought: it counts down to the time a timed scene
    /// frees up, then closes, and its buy button asks the store for the scene's product. Closing it
    /// tells the scene, which unlocks if it is free now or else goes back.
    /// </summary>
    public class TallenorSceneLockPopup : GameView
    {
        public const string BuyButtonKey = "btnBuy";

        [SerializeField]
        private Text m_TimeText;

        [Inject]
        public TallenorMainController mainController { get; set; }

        [Inject]
        public TallenorStoreControl storeControl { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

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

        private void Update()
        {
            var unlockTime = mainController.SceneUnlockTime;
            var left = unlockTime - DateTime.Now;
            m_TimeText.gameObject.SetActive(unlockTime != DateTime.MinValue);
            if (unlockTime == DateTime.MinValue)
            {
                return;
            }
            if (left <= TimeSpan.Zero)
            {
                Close();
                return;
            }
            m_TimeText.text = string.Format("{0}h {1:D2}min", (int)left.TotalHours, left.Minutes);
        }

        private void OnButtonClick(TallenorUINormalButton button)
        {
            if (!button.transform.IsChildOf(transform))
            {
                return;
            }
            if (button.ButtonKey == BuyButtonKey)
            {
                storeControl.Purchase(mainController.SceneLockStoreID, success =>
                {
                    if (success)
                    {
                        Close();
                    }
                });
            }
            else if (button.ButtonKey == TallenorGenericPopupBase.CloseButtonKey)
            {
                Close();
            }
        }

        private void Close()
        {
            var view = GetComponentInParent<AppModalView>();
            if (view != null)
            {
                view.Close();
            }
        }
    }
}
