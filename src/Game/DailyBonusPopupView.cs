using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The daily bonus popup. While the DailyGift timer is reached the gift is shown; opening it
    /// draws a reward (gold or a dress item not owned yet), grants it, raises the progress level and
    /// restarts the timer. It closes under the key the map waits for.
    /// </summary>
    public class DailyBonusPopupView : TallenorGenericPopupBase
    {
        public const string GiftButtonKey = "btnDailyGift";

        [SerializeField]
        private GameObject m_RewardItem;

        [SerializeField]
        private Image m_RewardIcon;

        [SerializeField]
        private Text m_RewardText;

        [SerializeField]
        private Image m_ProgressBar;

        [SerializeField]
        private Text m_ProgressText;

        /// <summary>
        /// The progress bar fills over this many days, then starts again.
        /// </summary>
        [SerializeField]
        private int m_ProgressSectionCount = 7;

        [Inject]
        public DailyProgressSignal progressSignal { get; set; }

        [Inject]
        public DailyProgressStateUpdateSignal progressStateUpdateSignal { get; set; }

        [Inject]
        public ControlRewardItem controlRewardItemSignal { get; set; }

        [Inject]
        public GenerCoinGroundSignal generCoinGroundSignal { get; set; }

        [Inject]
        public GameGLDControl gldControl { get; set; }

        [Inject]
        public TallenorDressStateModel dressStateModel { get; set; }

        [Inject]
        public GoldUpdateSignal goldUpdateSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            progressSignal.AddListener(OnProgress);
            progressStateUpdateSignal.AddListener(OnProgressStateUpdate);
            controlRewardItemSignal.AddListener(OnControlRewardItem);
            generCoinGroundSignal.AddListener(OnGenerCoinGround);
        }

        protected override void RemoveListeners()
        {
            progressSignal.RemoveListener(OnProgress);
            progressStateUpdateSignal.RemoveListener(OnProgressStateUpdate);
            controlRewardItemSignal.RemoveListener(OnControlRewardItem);
            generCoinGroundSignal.RemoveListener(OnGenerCoinGround);
            base.RemoveListeners();
        }

        /// <summary>
        /// Fills the draw pools: two chances of gold for one of a dress, the coins from the coin pool.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            m_PopupKey = GameMapConfigData.PopupKey_DailyBonus;
            var data = DailyBonusData.Instance;
            data.dailyRewardRate = new List<DailyRewardType> { DailyRewardType.Gold, DailyRewardType.Gold, DailyRewardType.Dress };
            data.CoinDatasTemp = new List<DailyRewardItemData>(data.AllRewardItemDatas_Coin);
            controlRewardItemSignal.Dispatch(data.DailyGiftAvailable);
            progressSignal.Dispatch(data.CurDailyProgress, false);
        }

        protected override void OnButtonClickWithButtonName(string buttonName)
        {
            if (buttonName == GiftButtonKey)
            {
                OpenGift();
                return;
            }
            base.OnButtonClickWithButtonName(buttonName);
        }

        private void OpenGift()
        {
            var data = DailyBonusData.Instance;
            if (!data.DailyGiftAvailable)
            {
                return;
            }
            controlRewardItemSignal.Dispatch(false);
            var reward = data.GetRandomReward();
            if (reward.type == DailyRewardType.Gold)
            {
                gldControl.RoleProfileUnit.IncreaseMainRoleCurrency(reward.CoinNum, true, "DailyBonus");
                goldUpdateSignal.Dispatch(reward.CoinNum, true);
                generCoinGroundSignal.Dispatch(m_RewardItem.transform, reward.CoinNum);
                m_RewardText.text = "+" + reward.CoinNum;
            }
            else
            {
                dressStateModel.PurchaseItem(reward.itemData.id);
                data.RemoveDressRewardItem(reward);
                reward.itemData.LoadIconImage(m_RewardIcon, true);
                gldControl.StateUnit.AddNewRewardDressItem(reward.itemData.id, data.roleControl.CurRole.Dress.DressHolder.GetSceneHoldersContainItem(reward.itemData.ParentHolder.id, reward.itemData.id)[0].id);
            }
            TallenorFlurry.LogEvent("DailyBonus_Reward", "Reward", reward.type == DailyRewardType.Gold ? reward.CoinNum.ToString() : reward.itemData.id);
            // A streak broken for two days starts its finish count again.
            if (data.LevelGameOverTwoDays)
            {
                data.ResetTime();
            }
            data.RecordTime();
            progressSignal.Dispatch(data.CurDailyProgress, true);
        }

        private void OnControlRewardItem(bool show)
        {
            m_RewardItem.SetActive(show);
        }

        /// <summary>
        /// Fills the bar to the level's place in its section; the level's number follows when the
        /// fill is done.
        /// </summary>
        private void OnProgress(int level, bool animate)
        {
            var fill = (float)((level - 1) % m_ProgressSectionCount) / m_ProgressSectionCount;
            if (!animate)
            {
                m_ProgressBar.fillAmount = fill;
                progressStateUpdateSignal.Dispatch(level);
                return;
            }
            LeanTween.value(m_ProgressBar.gameObject, value => m_ProgressBar.fillAmount = value, m_ProgressBar.fillAmount, fill, 0.5f)
                .setOnComplete(() => progressStateUpdateSignal.Dispatch(level));
        }

        private void OnProgressStateUpdate(int level)
        {
            m_ProgressText.text = level.ToString();
        }

        /// <summary>
        /// Drops a coin for each 10 gold, at most 10, from the place given; they fall and go.
        /// </summary>
        private void OnGenerCoinGround(Transform from, int coins)
        {
            for (int i = 0; i < Mathf.Clamp(coins / 10, 1, 10); i++)
            {
                var coin = TallenorLoad.InstantiateOrCreate("Gold_Prefab", from.parent);
                coin.transform.localPosition = from.localPosition + new Vector3(Random.Range(-60f, 60f), 0f, 0f);
                LeanTween.moveLocalY(coin, from.localPosition.y - 150f, 0.6f).setEase(LeanTweenType.easeInQuad).setOnComplete(() => Destroy(coin));
            }
        }
    }
}
