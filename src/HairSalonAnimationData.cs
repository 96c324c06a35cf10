/*
 * Chooses the next idle animation for the salon scene, mixing the single standby clip with three
 * pose clips that each carry paired audio.
 */
using UnityEngine;
using System.Collections.Generic;
using strange.extensions.injector.api;
using Game;
using ZenmeNia;

public class HairSalonAnimationData : ISceneAnimationData
{
    private List<CCAnimationData> m_basicData;

    private List<CCAnimationData> m_PoseData;

    /// <summary>
    /// Counts the basic clips still owed before the next pose; starting at 0 makes the first call
    /// return a pose.
    /// </summary>
    private int random_count = 0;

    private int oldIndex = -1;

    private bool m_PoseEnable = true;

    public HairSalonAnimationData()
    {
        m_basicData = new List<CCAnimationData> {
			new CCAnimationData("salon_standby", string.Empty, WrapMode.Once)
		};
        m_PoseData = new List<CCAnimationData> {
			new CCAnimationData("salon_look",Game.GameAudioData.player_salon_zhangwang, WrapMode.Once),
			new CCAnimationData("salon_smile",GameAudioData.player_salon_smile, WrapMode.Once),
			new CCAnimationData("salon_mirror",GameAudioData.player_salon_zhaojingzi, WrapMode.Once)
		};
    }

    public CCAnimationData GetNextAnimData()
    {
        int index;
        if (!m_PoseEnable)
        {
            // m_basicData holds one entry, so this index is always 0.
            index = Random.Range(0, m_basicData.Count);
            return m_basicData[index];
        }
        else
        {
            // With poses enabled the sequence repeats pose, basic, basic: a pose sets the counter
            // to 2 and each basic call lowers it by one. Disabling poses leaves the counter where
            // it was.
            if (random_count <= 0)
            {
                random_count = 2;
                index = getRandomIndex();
                return m_PoseData[index];
            }
            else
            {
                random_count--;
                index = Random.Range(0, m_basicData.Count);
                return m_basicData[index];
            }
        }
        
    }

    private int getRandomIndex()
    {
        // Retries until the index differs from the previous pose. With three poses each retry
        // succeeds two times in three, and because oldIndex starts at -1 the first pick is always
        // accepted.
        int _index = Random.Range(0, m_PoseData.Count);
        if (_index != oldIndex)
        {
            oldIndex = _index;
            return _index;
        }
        else
        {
            return getRandomIndex();
        }
    }

    public void SetPoseEnable(bool enable)
    {
        m_PoseEnable = enable;
    }
}
