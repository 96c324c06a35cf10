// Stand-in for UnityEngine's AudioClip and AudioSource (Unity does not run here): nothing is heard;
// a source plays for its clip's length in unscaled time, or forever when looping.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private int m_Samples;
        private int m_Frequency = 44100;

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0 || channels <= 0 || frequency <= 0) throw new ArgumentException("AudioClip.Create: length, channels and frequency must be positive.");
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
        }

        public float length { get { return (float)m_Samples / m_Frequency; } }
    }

    public class AudioSource : Behaviour, IActivationWatched
    {
        private AudioClip m_Clip;
        private bool m_Loop;
        [NonSerialized] private bool m_WasActive, m_Playing;
        [NonSerialized] private float m_StartClock, m_StartOffset, m_OneShotEnd;

        public AudioSource() { ActivationWatch.Add(this); }

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { Rebase(); m_Loop = value; } }

        void IActivationWatched.SyncActivation()
        {
            bool active = ActivationWatch.IsLive(this);
            if (active == m_WasActive) return;
            m_WasActive = active;
            if (active)
            {
                if (m_Clip != null) Play();
            }
            else Stop();
        }

        private void Sync() { ((IActivationWatched)this).SyncActivation(); }

        private float Now { get { return Time.unscaledTime; } }

        // Position in the clip before wrapping (seconds of clip time).
        private float RawPosition()
        {
            if (!m_Playing) return 0f;
            return m_StartOffset + (Now - m_StartClock);
        }

        private bool Ended()
        {
            return m_Playing && !m_Loop && (m_Clip == null || RawPosition() >= m_Clip.length);
        }

        private void Refresh()
        {
            Sync();
            if (Ended())
            {
                m_Playing = false;
            }
        }

        private void Rebase()
        {
            Refresh();
            if (!m_Playing) return;
            m_StartOffset = RawPosition();
            m_StartClock = Now;
        }

        public bool isPlaying
        {
            get
            {
                Refresh();
                if (!ActivationWatch.IsLive(this)) return false;
                return m_Playing || Now < m_OneShotEnd;
            }
        }

        private bool CanPlay()
        {
            Sync();
            if (ActivationWatch.IsLive(this)) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        public void Play()
        {
            if (!CanPlay() || m_Clip == null) return;
            m_Playing = true;
            m_StartOffset = 0f;
            m_StartClock = Now;
        }

        public void Stop()
        {
            m_Playing = false;
            m_OneShotEnd = 0f;
        }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !CanPlay()) return;
            m_OneShotEnd = Math.Max(m_OneShotEnd, Now + clip.length);
        }
    }
}
