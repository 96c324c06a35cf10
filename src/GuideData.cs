using UnityEngine;

/// <summary>
/// The first-play guide's progress, kept in PlayerPrefs under the GuideKey keys: each step is on
/// until it is finished, and every step is off once the whole guide is over.
/// </summary>
public static class GuideData
{
    public static bool IsGuideOver
    {
        get { return PlayerPrefs.GetInt(GuideKey.Guide_Over, 0) == 1; }
    }

    public static void SetGuideOver()
    {
        PlayerPrefs.SetInt(GuideKey.Guide_Over, 1);
        PlayerPrefs.Save();
    }

    public static bool GetGuideEnable(string key)
    {
        return !IsGuideOver && PlayerPrefs.GetInt(key, 0) == 0;
    }

    public static void SetGuideFinished(string key)
    {
        PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.Save();
    }
}
