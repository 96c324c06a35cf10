/*
 * Tags a particle effect with a category and camera state; Play does nothing when Awake found no
 * ParticleSystem on the same object.
 */
using UnityEngine;
using ZenmeNia;
using Game;

namespace Game
{
public class MakeupEffectItem : MonoBehaviour
{
    public TallenorMakeupCategory category;
    public MakeupEffectState state;

    ParticleSystem m_Particle;
    void Awake()
    {
        m_Particle = GetComponent<ParticleSystem>();
    }

    public void Play()
    {
        if (m_Particle != null)
        {
            m_Particle.Play();
        }
    }
}
}
