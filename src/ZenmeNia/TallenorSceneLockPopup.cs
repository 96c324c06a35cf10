using System;
using UnityEngine;
using UnityEngine.UI;

namespace ZenmeNia
{
    /// <summary>
    /// The lock popup of a scene the player has not bought: it counts down to the time a timed scene
    /// frees up, then closes, and its buy button asks the store for the scene's product. Closing it
    /// tells the scene, under SceneLockPopupKey, which unlocks if it is free now or else goes back.
    /// </summary>
    public class TallenorSceneLockPopup : TallenorGenericPopupBase
    {
        public const string BuyButtonKey = "btnBuy";

        [SerializeField]
        private Text m_TimeText;

        [Inject]
        public TallenorStoreControl storeControl { get; set; }

        protected override void Init()
        {
            base.Init();
            m_PopupKey = TallenorMainController.SceneLockPopupKey;
        }

        private void Update()
        {
            var unlockTime = m_MainController.SceneUnlockTime;
            var left = unlockTime - DateTime.Now;
            m_TimeText.gameObject.SetActive(unlockTime != DateTime.MinValue);
            if (unlockTime == DateTime.MinValue)
            {
                return;
            }
            if (left <= TimeSpan.Zero)
            {
                ClosePopup();
                return;
            }
            m_TimeText.text = string.Format("{0}h {1:D2}min", (int)left.TotalHours, left.Minutes);
        }

        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            if (buttonName == BuyButtonKey)
            {
                storeControl.Purchase(m_MainController.SceneLockStoreID, success =>
                {
                    if (success)
                    {
                        ClosePopup();
                    }
                });
                return;
            }
            base.OnButtonClickWithButtonName(buttonName);
        }
    }
}
