/*
 * Holds two floats, set by the constructor or serialized by Unity, and exposes them read-only;
 * nothing here requires From to be at most To.
 */
using System;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A range of floats, from From to To.
    /// </summary>
    [Serializable]
    public class TallenorFloatRange
    {
        [SerializeField]
        private float m_From;
        [SerializeField]
        private float m_To;

        public TallenorFloatRange(float from, float to)
        {
            m_From = from;
            m_To = to;
        }

        public float From
        {
            get { return m_From; }
        }

        public float To
        {
            get { return m_To; }
        }
    }
}
