using TabTale;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The gold counter of a scene. It shows the main role's gold and refreshes on GoldUpdateSignal;
    /// when a button buys an item with gold, the gold is spent and coins fly from the counter to the
    /// button, then GoldReleaseLockSignal lets the button play its release.
    /// </summary>
    public class GameGoldPlayControl : GameView
    {
        [SerializeField]
        private Text m_GoldText;

        [SerializeField]
        private Transform m_GoldIcon;

        [SerializeField]
        private int m_FlyCoinCount = 3;

        [SerializeField]
        private float m_FlyTime = 0.5f;

        [Inject]
        public GameGLDControl gldControl { get; set; }

        [Inject]
        public GoldUpdateSignal goldUpdateSignal { get; set; }

        [Inject]
        public GoldBuyItemSignal goldBuyItemSignal { get; set; }

        [Inject]
        public GoldReleaseLockSignal goldReleaseLockSignal { get; set; }

        protected override void Start()
        {
            base.Start();
            ShowGold();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            goldUpdateSignal.AddListener(OnGoldUpdate);
            goldBuyItemSignal.AddListener(OnBuyItem);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            goldUpdateSignal.RemoveListener(OnGoldUpdate);
            goldBuyItemSignal.RemoveListener(OnBuyItem);
        }

        private void ShowGold()
        {
            m_GoldText.text = string.Format("{0:N0}", gldControl.RoleProfileUnit.MainRoleCurrencyAmount);
        }

        /// <summary>
        /// The counter always shows the stored gold; the flag asks for the arrival pulse.
        /// </summary>
        private void OnGoldUpdate(int amount, bool playArrive)
        {
            ShowGold();
            if (playArrive)
            {
                PlayGoldArrive();
            }
        }

        /// <summary>
        /// Pulses the gold icon as coins arrive.
        /// </summary>
        public void PlayGoldArrive()
        {
            LeanTween.cancel(m_GoldIcon.gameObject);
            m_GoldIcon.localScale = Vector3.one;
            LeanTween.scale(m_GoldIcon.gameObject, Vector3.one * 1.2f, 0.1f).setOnComplete(() =>
            {
                LeanTween.scale(m_GoldIcon.gameObject, Vector3.one, 0.1f);
            });
        }

        private void OnBuyItem(GameButtonStateControl button)
        {
            gldControl.RoleProfileUnit.IncreaseMainRoleCurrency(-button.GetPrice(), true, "Buy_Item");
            ShowGold();
            var target = button.GetGoldTrans() != null ? button.GetGoldTrans() : button.transform;
            for (int i = 0; i < m_FlyCoinCount; i++)
            {
                var isLast = i == m_FlyCoinCount - 1;
                var coin = TallenorLoad.InstantiateOrCreate("Gold_Prefab", transform);
                coin.transform.position = m_GoldIcon.position;
                LeanTween.move(coin, target.position, m_FlyTime).setDelay(0.1f * i).setEase(LeanTweenType.easeInQuad).setOnComplete(() =>
                {
                    Destroy(coin);
                    if (isLast)
                    {
                        button.PlayGoldRelease();
                        goldReleaseLockSignal.Dispatch();
                    }
                });
            }
        }
    }
}
