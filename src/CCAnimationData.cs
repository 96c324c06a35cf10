using Game;
using UnityEngine;

/// <summary>
/// One animation a role plays: the clip or state name and the sound that goes with it.
/// </summary>
public class CCAnimationData
{
    public string AnimName;
    public string Audio;
    public WrapMode mWrapMode = WrapMode.Default;

    public CCAnimationData(string anim)
    {
        AnimName = anim;
    }

    public CCAnimationData(string anim, string audio)
    {
        AnimName = anim;
        Audio = audio;
    }

    public CCAnimationData(string anim, string audio, WrapMode wrapMode)
    {
        AnimName = anim;
        Audio = audio;
        mWrapMode = wrapMode;
    }

    public CCAnimationData(string anim, TallenorAudioID audio)
    {
        AnimName = anim;
        Audio = audio == TallenorAudioID.None ? null : audio.ToString();
    }
}

/// <summary>
/// The animations of a role in a scene, handed out one after another.
/// </summary>
public interface ISceneAnimationData
{
    CCAnimationData GetNextAnimData();
}
