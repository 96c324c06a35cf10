// Stand-ins for the publisher's services (billing, ads, social sign-in, local notifications, network
// check, game-service configs). They are not rebuilt: the store answers unpaid and a rewarded video is
// never completed unless a test's own call (the Test* methods) says so; an interstitial shows nothing
// and completes at once; social sign-in never authenticates; notifications are kept in a list.
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
    public interface IBillingService
    {
        bool IsPurchased(string productId);
        void Purchase(string productId, Action<bool> onDone);
    }

    public class BillingService : IBillingService
    {
        private readonly HashSet<string> m_Purchased = new HashSet<string>();

        public bool IsPurchased(string productId) { return m_Purchased.Contains(productId); }

        // The store is not rebuilt: every purchase answers unpaid.
        public void Purchase(string productId, Action<bool> onDone)
        {
            Debug.Log("Billing: purchase of " + productId + " not paid");
            onDone?.Invoke(false);
        }

        // Stand-in only: a test's own call records a purchase.
        public void TestSetPurchased(string productId) { m_Purchased.Add(productId); }
    }

    public interface IRewardedVideoService
    {
        void Show(string placement, Action<bool> onDone);
    }

    public class RewardedVideoService : IRewardedVideoService
    {
        private Action<bool> m_Pending;

        public bool IsShowing { get { return m_Pending != null; } }

        // The video never completes by itself.
        public void Show(string placement, Action<bool> onDone)
        {
            Debug.Log("Rewarded video requested: " + placement);
            m_Pending = onDone;
        }

        // Stand-in only: a test's own call ends the video, watched or not.
        public void TestComplete(bool watched)
        {
            var pending = m_Pending;
            m_Pending = null;
            pending?.Invoke(watched);
        }
    }

    public class InterstitialService
    {
        // Nothing is shown; the ad completes at once.
        public void Show(string location, Action onDone)
        {
            Debug.Log("Interstitial: " + location);
            onDone?.Invoke();
        }
    }

    public interface ISocialService
    {
        event Action<bool> onAuthenticateEvent;
        bool IsAuthenticated { get; }
        void Init();
        void ShowLeaderboard();
        void ShowAchievements();
        void SetPlayerScore(string leaderboardId, int score);
        void ReportProgress(string achievementId, int progress);
    }

    public class SocialService : ISocialService
    {
        public event Action<bool> onAuthenticateEvent;
        public bool IsAuthenticated { get { return false; } }
        public int InitCount { get; private set; }
        public readonly Dictionary<string, int> Scores = new Dictionary<string, int>();
        public readonly Dictionary<string, int> Progress = new Dictionary<string, int>();

        // Sign-in is not rebuilt: it never authenticates.
        public void Init()
        {
            InitCount++;
            onAuthenticateEvent?.Invoke(false);
        }

        public void ShowLeaderboard() { Debug.Log("Social: leaderboard"); }
        public void ShowAchievements() { Debug.Log("Social: achievements"); }
        public void SetPlayerScore(string leaderboardId, int score) { Scores[leaderboardId] = score; }
        public void ReportProgress(string achievementId, int progress) { Progress[achievementId] = progress; }
    }

    // The game-service configs: each leaderboard and achievement is known here by its own name.
    public class LeaderboardConfigModel
    {
        public string GetLeaderboardId(string name) { return name; }
    }

    public class AchievementsConfigModel
    {
        public string GetAchievementId(string name) { return name; }
    }

    // The network check shows its popups through the modality manager.
    public class NetworkCheck
    {
        private readonly IModalityManager m_ModalityManager;

        public NetworkCheck(IModalityManager modalityManager) { m_ModalityManager = modalityManager; }

        public void ShowNoConnectionPopup() { m_ModalityManager.Add(new AppModalHandle("NoConnectionPopup", IModalMaskType.Masked)); }
        public void ShowNoSocialServicePopup() { m_ModalityManager.Add(new AppModalHandle("NoSocialServicePopup", IModalMaskType.Masked)); }
    }

    public class RequestShowLeaderboardSignal : Signal { }
    public class RequestShowAchievementsSignal : Signal { }

    public class LocalNotificationService
    {
        public class Notification
        {
            public DateTime FireTime;
            public string Message;
        }

        public readonly List<Notification> Scheduled = new List<Notification>();

        public void Schedule(DateTime fireTime, string message) { Scheduled.Add(new Notification { FireTime = fireTime, Message = message }); }
        public void CancelAll() { Scheduled.Clear(); }
    }
}
