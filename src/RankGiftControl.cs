using System.Collections;
using Game;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

/// <summary>
/// The daily gift of the ranking popup: its day markers (RankDayItem children) show the days
/// opened, today and the days to come; when today's gift is ready it opens and pays the day's
/// coins.
/// </summary>
public class RankGiftControl : GameView
{
    private static readonly int[] s_DayCoins = { 20, 30, 40, 50, 60, 80, 100 };

    [SerializeField]
    GameObject m_GiftGo;
    [SerializeField]
    Text m_CoinText;

    [Inject]
    public GameGLDControl gldControl { get; set; }
    [Inject]
    public GoldUpdateSignal goldUpdateSignal { get; set; }

    /// <summary>
    /// Set while the first-play guide still has to show the gift opening.
    /// </summary>
    public bool m_InGuide;

    public RankGiftData GiftData { get; private set; }

    private int DayCoins
    {
        get { return s_DayCoins[(GiftData.DayIndex - 1) % s_DayCoins.Length]; }
    }

    public void Init()
    {
        GiftData = RankGiftData.Instance;
        m_InGuide = GuideData.GetGuideEnable(GuideKey.Rank_Gift_Open);
        m_CoinText.text = DayCoins.ToString();
        UpdateDays();
    }

    private void UpdateDays()
    {
        foreach (var day in GetComponentsInChildren<RankDayItem>(true))
        {
            if (day.index < GiftData.DayIndex)
            {
                day.SetStateFinished();
            }
            else if (day.index == GiftData.DayIndex)
            {
                day.SetStateToday();
            }
            else
            {
                day.SetStateDisable();
            }
        }
    }

    /// <summary>
    /// Opens today's gift if it is ready: the box pops, the day's coins are paid and the chain
    /// moves on.
    /// </summary>
    public IEnumerator PlayOpenGift()
    {
        if (!GiftData.IsTodayReady)
        {
            yield break;
        }
        TallenorAudio.PlaySound(TallenorAudioID.Open_Coins);
        LeanTween.scale(m_GiftGo, Vector3.one * 1.2f, 0.3f).setLoopPingPong(1);
        yield return new WaitForSeconds(0.6f);
        gldControl.RoleProfileUnit.IncreaseMainRoleCurrency(DayCoins, true, "Rank_Gift");
        goldUpdateSignal.Dispatch(DayCoins, true);
        GiftData.OpenToday();
        if (m_InGuide)
        {
            GuideData.SetGuideFinished(GuideKey.Rank_Gift_Open);
            m_InGuide = false;
        }
        m_CoinText.text = DayCoins.ToString();
        UpdateDays();
    }
}
