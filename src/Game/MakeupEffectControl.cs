/*
 * At Start, gathers the child effect items into one table per camera distance, each keyed by
 * category. SetCameraState records the state it is given, and Play starts the serialized particle
 * system whatever category is passed.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using ZenmeNia;

namespace Game
{
public enum MakeupEffectState
{
    Far,
    Near,
}

public class MakeupEffectControl : MonoBehaviour
{
    MakeupEffectState m_CameraState;
    Dictionary<TallenorMakeupCategory, MakeupEffectItem> m_EffectDict_Near;
    Dictionary<TallenorMakeupCategory, MakeupEffectItem> m_EffectDict_Far;

    [SerializeField]
    ParticleSystem m_Particle;
	// Use this for initialization
	void Start () 
    {
        m_EffectDict_Near = new Dictionary<TallenorMakeupCategory, MakeupEffectItem>();
        m_EffectDict_Far = new Dictionary<TallenorMakeupCategory, MakeupEffectItem>();

        // Dictionary.Add throws if two children share both category and state, so each such
        // pairing must be unique among the children found.
        var effectItems = GetComponentsInChildren<MakeupEffectItem>();
        foreach (var item in effectItems)
        {
            if (item.state == MakeupEffectState.Far)
            {
                m_EffectDict_Far.Add(item.category, item);
            }
            else if (item.state == MakeupEffectState.Near)
            {
                m_EffectDict_Near.Add(item.category, item);
            }
        }
	}

    public void SetCameraState(MakeupEffectState state)
    {
        m_CameraState = state;
    }

    public void Play(TallenorMakeupCategory category)
    {
        m_Particle.Play();
    }
}
}
