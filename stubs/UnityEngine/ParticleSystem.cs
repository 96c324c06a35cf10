// Stand-in for UnityEngine.ParticleSystem (Unity does not run here): no particles are drawn. The system
// emits from Play for its duration (or until stopped; forever when looping) and counts as alive until
// the last particle's start lifetime has passed, in scaled time.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component, IActivationWatched
    {
        private enum State { Stopped, Playing, Paused }

        private float m_Duration = 5f;
        private bool m_Loop = true;
        private bool m_PlayOnAwake = true;
        private float m_StartLifetime = 5f;
        [NonSerialized] private bool m_WasActive;
        [NonSerialized] private State m_State;
        [NonSerialized] private float m_Offset, m_Clock, m_EmitEnd = float.PositiveInfinity;

        public ParticleSystem() { ActivationWatch.Add(this); }


        void IActivationWatched.SyncActivation()
        {
            bool active = ActivationWatch.IsLive(this);
            if (active == m_WasActive) return;
            m_WasActive = active;
            if (active)
            {
                if (m_PlayOnAwake) Play(false);
            }
            else m_State = State.Stopped;
        }

        private void Sync() { ((IActivationWatched)this).SyncActivation(); }

        // Seconds of simulation since the current playback began.
        private float SystemTime()
        {
            if (m_State == State.Playing) return m_Offset + (Time.time - m_Clock);
            return m_Offset;
        }

        private float EmitEnd { get { return Math.Min(m_EmitEnd, m_Loop ? float.PositiveInfinity : m_Duration); } }
        private float AliveEnd { get { return EmitEnd + m_StartLifetime; } }

        private void Refresh()
        {
            Sync();
            if (m_State == State.Playing && SystemTime() >= AliveEnd) m_State = State.Stopped;
        }

        public bool isPlaying { get { Refresh(); return m_State == State.Playing; } }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }

        // Resumes a paused system; restarts a stopped one or one that stopped emitting; a playing one goes on.
        public void Play(bool withChildren)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.Refresh();
                if (!ActivationWatch.IsLive(ps)) continue;
                if (ps.m_State == State.Paused)
                {
                    ps.m_State = State.Playing;
                    ps.m_Clock = Time.time;
                    continue;
                }
                if (ps.m_State == State.Playing && ps.SystemTime() < ps.EmitEnd) continue;
                ps.m_State = State.Playing;
                ps.m_Offset = 0f;
                ps.m_Clock = Time.time;
                ps.m_EmitEnd = float.PositiveInfinity;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.Refresh();
                if (ps.m_State == State.Stopped) continue;
                float now = ps.SystemTime();
                if (now < ps.m_EmitEnd) ps.m_EmitEnd = now;
                if (ps.m_State == State.Paused) ps.m_State = State.Stopped;
                ps.Refresh();
            }
        }

        // Moves the system t seconds on (from its start when restart) and leaves it paused there.
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Targets(withChildren))
            {
                ps.Refresh();
                float from = restart || ps.m_State == State.Stopped ? 0f : ps.SystemTime();
                if (restart || ps.m_State == State.Stopped)
                {
                    ps.m_EmitEnd = float.PositiveInfinity;
                    }
                ps.m_Offset = from + Math.Max(0f, t);
                ps.m_Clock = Time.time;
                ps.m_State = ps.m_Offset >= ps.AliveEnd ? State.Stopped : State.Paused;
            }
        }
    }
}
