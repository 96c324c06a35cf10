using System;
using System.Collections;
using TabTale;

namespace ZenmeNia
{
    /// <summary>
    /// The game's ads over the ad services.
    /// </summary>
    public class TallenorAdsControl
    {
        private readonly IRewardedVideoService m_RewardedVideoService;
        private readonly InterstitialService m_InterstitialService = new InterstitialService();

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

        /// <summary>
        /// Shows an interstitial at the location; yielded, it waits until the ad has closed.
        /// </summary>
        public IEnumerator showInterstitial(ApplicationLocation location, Action onDone)
        {
            var closed = false;
            m_InterstitialService.Show(location.Name, () => closed = true);
            while (!closed)
            {
                yield return null;
            }
            onDone?.Invoke();
        }
    }
}
