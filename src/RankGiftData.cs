using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The ranking's daily gift, kept in PlayerPrefs: a chain of DayCount days; a day's gift gets
/// ready once the player finishes a contest that day and is opened in the ranking popup, which
/// moves the chain to the next day. The contest's latest photos are kept beside it.
/// </summary>
public class RankGiftData
{
    public const int DayCount = 7;
    private const string DayKey = "rank_gift_day";
    private const string ReadyDateKey = "rank_gift_ready_date";
    private const string OpenDateKey = "rank_gift_open_date";

    private static RankGiftData s_Instance;

    public static RankGiftData Instance
    {
        get { return s_Instance ?? (s_Instance = new RankGiftData()); }
    }

    /// <summary>
    /// The day of the chain whose gift comes next, from 1.
    /// </summary>
    public int DayIndex
    {
        get { return PlayerPrefs.GetInt(DayKey, 1); }
    }

    public bool IsTodayReady
    {
        get { return PlayerPrefs.GetString(ReadyDateKey, string.Empty) == Today && PlayerPrefs.GetString(OpenDateKey, string.Empty) != Today; }
    }

    private static string Today
    {
        get { return DateTime.Now.ToString("yyyy-MM-dd"); }
    }

    public void SetTodayReady()
    {
        PlayerPrefs.SetString(ReadyDateKey, Today);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Marks today's gift opened and moves to the next day (after the last day, the first).
    /// </summary>
    public void OpenToday()
    {
        PlayerPrefs.SetString(OpenDateKey, Today);
        PlayerPrefs.SetInt(DayKey, DayIndex % DayCount + 1);
        PlayerPrefs.Save();
    }

    public void SaveTexture(Texture2D texture)
    {
        CCShot.SaveTexture("rank_gift_photo.png", texture);
    }

    public void SaveVipTexture(Texture2D texture)
    {
        CCShot.SaveTexture("rank_gift_vip_photo.png", texture);
    }
}
