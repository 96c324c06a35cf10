using System;
using TabTale;

namespace ZenmeNia
{
    /// <summary>
    /// The game's ads over the ad services.
    /// </summary>
    public class TallenorAdsControl
    {
        private readonly IRewardedVideoService m_RewardedVideoService;

        public TallenorAdsControl(IRewardedVideoService rewardedVideoService)
        {
            m_RewardedVideoService = rewardedVideoService;
        }

        /// <summary>
        /// Plays a rewarded video; the callback learns whether it was watched to the end.
        /// </summary>
        public void ShowRewardedVideo(string placement, Action<bool> onDone)
        {
            TallenorFlurry.LogEvent("RV_Requested", "Placement", placement);
            m_RewardedVideoService.Show(placement, onDone);
        }
    }
}
