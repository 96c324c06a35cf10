/*
 * A single persistent service that runs an age gate before a social service is used, and forwards
 * leaderboard and achievement calls to that service. ShowAgeGatePopup authenticates at once when
 * an age is already stored; otherwise it opens the age-gate popup once and authenticates when the
 * popup closes. The age is kept in the record model under one key, and authentication runs only
 * when that age is over 12. Leaderboard and achievement names are turned into ids through the
 * config models before being passed on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using Game;

public class TallenorGcGpgsService : GameView
{
    #region Fields

    const string ageGatePopupPath = "GameAgeGatePopup";
    const string ageGateAgeKey = "GameAgeGateAgeKey";

    /// <summary>
    /// Static so every caller shares one object; OnDestroy clears it so the next Instance access
    /// builds a fresh one.
    /// </summary>
    static TallenorGcGpgsService instance = null;

    /// <summary>
    /// True while the age-gate popup is open, so repeated ShowAgeGatePopup calls don't stack
    /// popups.
    /// </summary>
    bool processingAgeGate = false;

    IModalHandle ageGateModalHandle = null;

    #endregion Fields

    #region Inject

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public ISocialService socialService { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public LeaderboardConfigModel leaderboardConfigModel { get; set; }

    [Inject]
    public RequestShowLeaderboardSignal showLeaderboardSignal { get; set; }

    [Inject]
    public AchievementsConfigModel achieveConfigModel { get; set; }

    [Inject]
    public RequestShowAchievementsSignal showAchievementsSignal { get; set; }
    #endregion

    #region Public methods

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static TallenorGcGpgsService Instance
    {
        get
        {
            // The first access creates a new GameObject with this component and keeps it across
            // scene loads.
            if (instance == null)
            {
                GameObject go = new GameObject("TallenorGcGpgsService");
                instance = go.AddComponent<TallenorGcGpgsService>() ;
                GameObject.DontDestroyOnLoad(go);
            }

            return instance;
        }
    }

    /// <summary>
    /// Registers the view with the context.
    /// </summary>
    override protected void OnRegister()
    {
        base.OnRegister();
    }

    /// <summary>
    /// Un registers the view with the context.
    /// </summary>
    override protected void OnUnRegister()
    {
        base.OnUnRegister();
    }

    /// <summary>
    /// 销毁.
    /// Called when [destroy].
    /// </summary>
    override protected void OnDestroy()
    {
        base.OnDestroy();
        // Removes the handler that AuthenticateGcGpgs adds, so the social service no longer calls
        // back into a destroyed object.
        socialService.onAuthenticateEvent -= onAuthenticateEvent;
        instance = null;
    }

    #endregion

    #region Age Gate    

    public void ShowAgeGatePopup()
    {
        // A stored age skips the popup entirely; when the popup is already open, the call does
        // nothing.
        if (AgeGateAgeSelected)
        {
            AuthenticateGcGpgs();
        }
        else if (!processingAgeGate)
        {
            TallenorFlurry.LogEvent("Age_Gate_Impression");

            if (TallenorRoot.GetInstance<TallenorGlobalRecordModel>().FirstTimeFlowOver == false)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_1_Age_Gate_Impression");
            }

            processingAgeGate = true;

            // The popup opens as a non-masked modal, and the handle is kept so its close event can
            // be unsubscribed later.
            ageGateModalHandle = modalityManager.Add(new AppModalHandle(ageGatePopupPath, IModalMaskType.NonMasked), true, false);
            ageGateModalHandle.CloseCompleteEvent += OnAgeGatePopupClose;
        }
    }

    private void OnAgeGatePopupClose(IModalHandle pHandle)
    {
        // Authentication is attempted whatever the popup did; AuthenticateGcGpgs checks the stored
        // age itself. The busy flag is then cleared, so a later call can reopen the popup if no
        // age was stored.
        AuthenticateGcGpgs();

        processingAgeGate = false;

        ageGateModalHandle.CloseCompleteEvent -= OnAgeGatePopupClose;
    }


    /// <summary>
    /// With skip, the analytics event records "skip", but pAge is still stored below. Once saved,
    /// AgeGateAgeSelected becomes true and the popup is not shown again.
    /// </summary>
    public void SetAgeGateAge(int pAge, bool skip = false)
    {


        Dictionary<string, object> param = new Dictionary<string, object>();
        if (skip)

        {

            param.Add("Age", "skip");

        }
        else

        {
            param.Add("Age", pAge);
        }
        TallenorFlurry.LogEvent("Age", param);
        // The analytics split is at 13 while IsGcGpgsAllowed tests age > 12. For example, pAge 13
        // logs the "less than or equal" event and is still allowed.
        if (pAge > 13)
        {
            TallenorFlurry.LogEvent("Age_more_than_13");
        }
        else
        {
            TallenorFlurry.LogEvent("Age_less_than_or_equal_13");
        }

        if (TallenorRoot.GetInstance<TallenorGlobalRecordModel>().FirstTimeFlowOver == false)
        {
            TallenorFlurry.LogEvent("FirstTimeFlow_2_Age_Selected");
        }

        recordStateModel.SetData(ageGateAgeKey, pAge);
    }

    public bool AgeGateAgeSelected
    {
        get
        {
            return recordStateModel.HasKey(ageGateAgeKey);
        }
    }


    public bool IsGcGpgsAllowed
    {
        get
        {
            // A missing key becomes -1, so authentication is blocked until an age is stored. For
            // example, 12 gives false and 13 gives true.
            int age = recordStateModel.HasKey(ageGateAgeKey) ? recordStateModel.GetInt(ageGateAgeKey) : -1;
            return age > 12;
        }
    }

    #endregion

    #region SocialService

    /// <summary>
    /// Authenticate () そうimportant! 
    /// </summary>
    public void AuthenticateGcGpgs()
    {
        //если возраст больше 12
        if (IsGcGpgsAllowed)
        {
            // Below the age threshold nothing is called on the social service.
            Debug.LogError("Initialize social service");
            // Each allowed call re-runs Init; the handler is taken off first so it stays
            // subscribed once.
            socialService.onAuthenticateEvent -= onAuthenticateEvent;
            socialService.onAuthenticateEvent += onAuthenticateEvent;

            Debug.LogError("SocialService.Init");
            // The result arrives through onAuthenticateEvent, which only logs it.
            socialService.Init();
        }
        else
        {           
            return;
        }
    }

    void onAuthenticateEvent(bool success)
    {
        Debug.LogError("onAuthenticateEvent " + success);
    }

    /// <summary>
    /// GCが準備出来たかをbool値で返してくれます.
    /// 
    /// </summary>
    /// <value><c>true</c> if this instance is gc gpgs ready; otherwise, <c>false</c>.</value>
    public bool IsGcGpgsReady
    {
        get
        {
            // Reports the social service's own authentication state; a blocked age or a failed
            // login both read as false.
            return socialService.IsAuthenticated;
        }
    }
           


    /// <summary>
    /// Leaderboards the UI.
    /// </summary>
    public void ShowLeaderboard()
    {
        Debug.LogError("LeaderBoardButton.IsAuthenticated");
        TallenorFlurry.LogEvent("Game_Center");

        // Forwards directly, without checking age or authentication here; callers that need that
        // check can read IsGcGpgsReady.
        socialService.ShowLeaderboard();
    }

    public void ShowAchievements()
    {
        Debug.LogError("AchievementButton.IsAuthenticated");

        TallenorFlurry.LogEvent("Game_Center");

        socialService.ShowAchievements();
    }


    #endregion SocialService

    #region Leaderboards & Achievements

    /// <summary>
    /// Sets the leaderboard score by name.
    /// </summary>
    /// <param name="pLeaderboardName">Name of CcConst.Leaderboards.</param>
    /// <param name="pScore">Score.</param>
    public void SetLeaderboardScoreByName(string pLeaderboardName, int pScore)
    {
        // The name is resolved to an id through the leaderboard config, and the id path does the
        // actual report.
        string leaderboardId = leaderboardConfigModel.GetLeaderboardId(pLeaderboardName);
        SetLeaderboardScoreById(leaderboardId, pScore);
    }

    /// <summary>
    /// Sets the leaderboard score by id.
    /// </summary>
    /// <param name="pLeaderboardId">Leaderboard identifier.</param>
    /// <param name="pScore">Score.</param>
    public void SetLeaderboardScoreById(string pLeaderboardId, int pScore)
    {
        socialService.SetPlayerScore(pLeaderboardId, pScore);
    }

    /// <summary>
    /// Sets the achievement progress by name.
    /// </summary>
    /// <param name="pAchievemenName">Name of CcConst.Achievemen.</param>
    /// <param name="pProgress">Progress.</param>
    public void SetAchievementProgressByName(string pAchievemenName, int pProgress = 100)
    {
        // The name is resolved through the achievement config; with no progress given, 100 is
        // reported.
        string achievemenId = achieveConfigModel.GetAchievementId(pAchievemenName);
        SetAchievementProgressById(achievemenId, pProgress);
    }

    /// <summary>
    /// Sets the achievement progress by id.
    /// </summary>
    /// <param name="pAchievemenId">Achievemen identifier.</param>
    /// <param name="pProgress">Progress.</param>
    public void SetAchievementProgressById(string pAchievemenId, int pProgress)
    {
        socialService.ReportProgress(pAchievemenId, pProgress);
    }


    #endregion Leaderboards & Achievements
}
