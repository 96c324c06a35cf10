// Stand-in for UnityEngine's legacy Animation (AnimationState, AnimationClip) and the Animator (Unity does not run here).
// No curves are evaluated: clips have names and lengths, and playback time is worked out from Time.time
// while the component is active and enabled.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    // Stand-in helper (not a Unity type): components that act when their object becomes active or
    // inactive (play on awake, stop on disable). A hidden updater and every query check for the change.
    internal interface IActivationWatched
    {
        void SyncActivation();
    }

    internal static class ActivationWatch
    {
        private static readonly List<Component> s_Watched = new List<Component>();
        private static GameObject s_Host;

        static ActivationWatch()
        {
            EngineLoop.OnReset += () =>
            {
                s_Watched.Clear();
                s_Host = null;
            };
        }

        internal static void Add(Component c)
        {
            s_Watched.Add(c);
            if (s_Host != null) return;
            s_Host = new GameObject("~EngineComponents");
            Object.DontDestroyOnLoad(s_Host);
            s_Host.AddComponent<ActivationWatchRunner>();
        }

        internal static void Tick()
        {
            foreach (var c in s_Watched.ToArray())
            {
                if (c.m_Destroyed) s_Watched.Remove(c);
                else ((IActivationWatched)c).SyncActivation();
            }
        }

        // Live in the scene (not a prefab asset), active, and enabled when it is a Behaviour.
        internal static bool IsLive(Component c)
        {
            var go = c.m_GameObject;
            if (c.m_Destroyed || go == null || go.m_IsAsset || !go.activeInHierarchy) return false;
            return !(c is Behaviour b) || b.m_Enabled;
        }
    }

    internal sealed class ActivationWatchRunner : MonoBehaviour
    {
        private void Update() { ActivationWatch.Tick(); }
    }

    public class AnimationClip : Object
    {
        private float m_Length;

        public AnimationClip() { }

        // Stand-in only: a clip of the given length (Unity derives it from the curves).
        public AnimationClip(float length) { m_Length = Math.Max(0f, length); }

        public float length { get { return m_Length; } }
    }

    public class AnimationState
    {
        internal Animation m_Owner;
        internal AnimationClip m_Clip;
        internal string m_Name;
        internal bool m_Enabled;
        internal float m_Time, m_Clock, m_Speed = 1f;
        internal float m_WeightFrom, m_WeightTo, m_FadeClock, m_FadeLength;
        internal bool m_StopWhenFaded;
        internal WrapMode m_WrapMode;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            m_Owner = owner;
            m_Clip = clip;
            m_Name = name;
        }

        internal int m_Layer;

        public bool enabled
        {
            get { Refresh(); return m_Enabled; }
            set
            {
                Refresh();
                if (value == m_Enabled) return;
                m_Time = RawTime();
                m_Clock = m_Owner.LocalTime;
                m_Enabled = value;
            }
        }

        public float time
        {
            get { Refresh(); return RawTime(); }
            set { Refresh(); m_Time = value; m_Clock = m_Owner.LocalTime; }
        }

        internal WrapMode EffectiveWrap
        {
            get
            {
                if (m_WrapMode != WrapMode.Default) return m_WrapMode;
                return m_Owner.wrapMode != WrapMode.Default ? m_Owner.wrapMode : WrapMode.Once;
            }
        }

        internal float RawTime() { return m_Enabled ? m_Time + (m_Owner.LocalTime - m_Clock) * m_Speed : m_Time; }

        private float WeightAt(float now)
        {
            if (m_FadeLength <= 0f) return m_WeightTo;
            return Mathf.Lerp(m_WeightFrom, m_WeightTo, (now - m_FadeClock) / m_FadeLength);
        }

        internal void FadeTo(float target, float length, bool stopWhenFaded)
        {
            float now = m_Owner.LocalTime;
            m_WeightFrom = WeightAt(now);
            m_WeightTo = target;
            m_FadeClock = now;
            m_FadeLength = Math.Max(0f, length);
            m_StopWhenFaded = stopWhenFaded;
        }

        internal void Start()
        {
            m_Time = 0f;
            m_Clock = m_Owner.LocalTime;
            m_Enabled = true;
        }

        internal void StopNow()
        {
            m_Enabled = false;
            m_Time = 0f;
            m_WeightFrom = m_WeightTo = 0f;
            m_FadeLength = 0f;
            m_StopWhenFaded = false;
        }

        // A Once/Clamp state stops (and rewinds) at the end of its clip; a faded-out state stops.
        internal void Refresh()
        {
            if (!m_Enabled) return;
            float now = m_Owner.LocalTime;
            var mode = EffectiveWrap;
            if ((mode == WrapMode.Once) && m_Speed != 0f)
            {
                float t = RawTime();
                if (m_Speed > 0f ? t >= m_Clip.length : t <= 0f)
                {
                    StopNow();
                    return;
                }
            }
            if (m_StopWhenFaded && m_WeightTo <= 0f && now - m_FadeClock >= m_FadeLength) StopNow();
        }
    }

    public class Animation : Behaviour, IActivationWatched
    {
        private AnimationClip m_Clip;
        private List<AnimationClip> m_Clips = new List<AnimationClip>();
        private List<string> m_ClipNames = new List<string>();
        private bool m_PlayAutomatically = true;
        private WrapMode m_WrapMode;
        [NonSerialized] private List<AnimationState> m_States;
        [NonSerialized] private bool m_WasActive, m_Running;
        [NonSerialized] private float m_ClockBase, m_ClockRef;

        public Animation() { ActivationWatch.Add(this); }

        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }

        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (m_States != null && value != null && m_States.Find(s => s.m_Clip == value) == null) m_States.Add(NewState(value, value.name));
            }
        }

        // Setting the component's wrap mode sets it on every state.
        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set
            {
                m_WrapMode = value;
                foreach (var s in States) s.m_WrapMode = value;
            }
        }

        void IActivationWatched.SyncActivation()
        {
            bool active = ActivationWatch.IsLive(this);
            if (active == m_WasActive) return;
            m_WasActive = active;
            if (active)
            {
                m_ClockRef = Time.time;
                m_Running = true;
                if (m_PlayAutomatically && m_Clip != null) Play();
            }
            else
            {
                m_ClockBase += Time.time - m_ClockRef;
                m_Running = false;
            }
        }

        // The component's own clock: runs with Time.time while it is active and enabled.
        internal float LocalTime
        {
            get
            {
                ((IActivationWatched)this).SyncActivation();
                return m_Running ? m_ClockBase + (Time.time - m_ClockRef) : m_ClockBase;
            }
        }

        private List<AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new List<AnimationState>();
                for (int i = 0; i < m_Clips.Count; i++)
                {
                    if (m_Clips[i] != null) m_States.Add(NewState(m_Clips[i], i < m_ClipNames.Count ? m_ClipNames[i] : m_Clips[i].name));
                }
                if (m_Clip != null && m_States.Find(s => s.m_Clip == m_Clip) == null) m_States.Add(NewState(m_Clip, m_Clip.name));
                return m_States;
            }
        }

        private AnimationState NewState(AnimationClip clip, string name)
        {
            var s = new AnimationState(this, clip, name);
            if (m_WrapMode != WrapMode.Default) s.m_WrapMode = m_WrapMode;
            return s;
        }

        private void Sync() { ((IActivationWatched)this).SyncActivation(); }

        private AnimationState Find(string name)
        {
            Sync();
            foreach (var s in States)
            {
                if (s.m_Name == name)
                {
                    s.Refresh();
                    return s;
                }
            }
            return null;
        }

        public AnimationState this[string name] { get { return Find(name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                Debug.LogError("AddClip: the clip is null.");
                return;
            }
            int at = m_ClipNames.IndexOf(newName);
            if (at >= 0) m_Clips[at] = clip;
            else
            {
                m_Clips.Add(clip);
                m_ClipNames.Add(newName);
            }
            if (m_States == null) return;
            m_States.RemoveAll(s => s.m_Name == newName);
            m_States.Add(NewState(clip, newName));
        }

        public AnimationClip GetClip(string name)
        {
            var s = Find(name);
            return s != null ? s.m_Clip : null;
        }

        public bool isPlaying
        {
            get
            {
                Sync();
                foreach (var s in States) if (s.enabled) return true;
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            var s = Find(name);
            return s != null && s.m_Enabled;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }

        public bool Play(PlayMode mode)
        {
            if (m_Clip == null) return false;
            var s = States.Find(x => x.m_Clip == m_Clip);
            return s != null && Play(s.m_Name, mode);
        }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        // Other states (same layer, or all) stop; an already playing state is not rewound.
        public bool Play(string animation, PlayMode mode)
        {
            Sync();
            var s = Lookup(animation);
            if (s == null || !ActivationWatch.IsLive(this)) return false;
            foreach (var other in States)
            {
                if (other != s && (mode == PlayMode.StopAll || other.m_Layer == s.m_Layer)) other.StopNow();
            }
            if (!s.m_Enabled) s.Start();
            s.m_WeightFrom = s.m_WeightTo = 1f;
            s.m_FadeLength = 0f;
            s.m_StopWhenFaded = false;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }

        // The state fades in over fadeLength while the others (same layer, or all) fade out and then stop.
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            Sync();
            var s = Lookup(animation);
            if (s == null || !ActivationWatch.IsLive(this)) return;
            if (fadeLength <= 0f)
            {
                Play(animation, mode);
                return;
            }
            foreach (var other in States)
            {
                if (other == s || !other.enabled || (mode != PlayMode.StopAll && other.m_Layer != s.m_Layer)) continue;
                other.FadeTo(0f, fadeLength, true);
            }
            if (!s.m_Enabled)
            {
                s.Start();
                s.m_WeightFrom = s.m_WeightTo = 0f;
            }
            s.FadeTo(1f, fadeLength, false);
        }

        private AnimationState Lookup(string animation)
        {
            var s = Find(animation);
            if (s == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!\n"
                    + "Please attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
            }
            return s;
        }

        public void Stop()
        {
            Sync();
            foreach (var s in States) s.StopNow();
        }

        public void Stop(string name)
        {
            Sync();
            var s = Find(name);
            if (s != null) s.StopNow();
        }

        // Applies the current state times to the object; without curves there is nothing to apply.
        public void Sample() { }
    }

    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] m_Clips;

        // Stand-in only: a controller whose states are the given clips (by clip name); the first is the default state.
        public RuntimeAnimatorController(params AnimationClip[] clips) { m_Clips = clips ?? new AnimationClip[0]; }

        public AnimationClip[] animationClips { get { return (AnimationClip[])m_Clips.Clone(); } }

        internal AnimationClip Clip(string stateName)
        {
            foreach (var c in m_Clips) if (c != null && c.name == stateName) return c;
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_NormalizedTime, m_Length;

        public bool IsName(string name) { return m_Name != null && (name == m_Name || name == "Base Layer." + m_Name); }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
    }

    // One layer; states are named after the controller's clips (a name without a clip lasts 1 s).
    // Parameters are stored; there is no state graph, so they cause no transitions.
    public class Animator : Behaviour, IActivationWatched
    {
        private RuntimeAnimatorController m_Controller;
        private float m_Speed = 1f;
        [NonSerialized] private bool m_WasActive, m_Running;
        [NonSerialized] private float m_ClockBase, m_ClockRef;
        [NonSerialized] private string m_State, m_Next;
        [NonSerialized] private float m_StateStart, m_NextStart, m_TransitionEnd;

        public Animator() { ActivationWatch.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set
            {
                m_Controller = value;
                EnterDefault();
            }
        }

        public float speed
        {
            get { return m_Speed; }
            set
            {
                float now = LocalTime;
                m_ClockBase = now;
                m_ClockRef = Time.time;
                m_Speed = value;
            }
        }

        void IActivationWatched.SyncActivation()
        {
            bool active = ActivationWatch.IsLive(this);
            if (active == m_WasActive) return;
            m_WasActive = active;
            if (active)
            {
                m_ClockRef = Time.time;
                m_Running = true;
                EnterDefault();
            }
            else
            {
                m_ClockBase += (Time.time - m_ClockRef) * m_Speed;
                m_Running = false;
            }
        }

        private float LocalTime
        {
            get
            {
                ((IActivationWatched)this).SyncActivation();
                return m_Running ? m_ClockBase + (Time.time - m_ClockRef) * m_Speed : m_ClockBase;
            }
        }

        private void EnterDefault()
        {
            var clips = m_Controller != null ? m_Controller.animationClips : new AnimationClip[0];
            m_State = clips.Length > 0 && clips[0] != null ? clips[0].name : null;
            m_Next = null;
            m_StateStart = m_Running ? LocalTime : m_ClockBase;
        }

        private static string ShortName(string stateName)
        {
            if (stateName == null) return null;
            int dot = stateName.LastIndexOf('.');
            return dot >= 0 ? stateName.Substring(dot + 1) : stateName;
        }

        private float Length(string state)
        {
            var clip = m_Controller != null ? m_Controller.Clip(state) : null;
            return clip != null ? clip.length : 1f;
        }

        private void Refresh()
        {
            if (m_Next != null && LocalTime >= m_TransitionEnd)
            {
                m_State = m_Next;
                m_StateStart = m_NextStart;
                m_Next = null;
            }
        }

        private bool CanPlay()
        {
            ((IActivationWatched)this).SyncActivation();
            if (m_Controller == null || !ActivationWatch.IsLive(this))
            {
                Debug.LogWarning("Animator is not playing an AnimatorController");
                return false;
            }
            return true;
        }

        /// <summary>
        /// The layer argument is ignored in this stub, in Play and CrossFade alike, unlike Unity,
        /// which plays the state on the given layer index, where -1 means the first layer that
        /// holds the state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!CanPlay()) return;
            Refresh();
            var state = ShortName(stateName);
            float now = LocalTime;
            if (float.IsNegativeInfinity(normalizedTime)) normalizedTime = state == m_State ? (now - m_StateStart) / Length(state) : 0f;
            // An unknown state name is entered anyway in this stub and lasts 1 s, unlike Unity,
            // which logs a warning and leaves the current state playing.
            m_State = state;
            m_StateStart = now - normalizedTime * Length(state);
            m_Next = null;
        }

        // The current state stays until the transition (normalized to the current state's length) ends.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            if (!CanPlay()) return;
            Refresh();
            float now = LocalTime;
            if (m_State == null)
            {
                Play(stateName, layer, float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset);
                return;
            }
            var state = ShortName(stateName);
            float offset = float.IsNegativeInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset;
            m_Next = state;
            m_NextStart = now - offset * Length(state);
            m_TransitionEnd = now + Math.Max(0f, normalizedTransitionDuration) * Length(m_State);
        }

        private AnimatorStateInfo Info(string state, float start)
        {
            if (state == null) return new AnimatorStateInfo();
            var clip = m_Controller != null ? m_Controller.Clip(state) : null;
            float length = clip != null ? clip.length : 1f;
            return new AnimatorStateInfo
            {
                m_Name = state,
                m_Length = length,
                m_NormalizedTime = length > 0f ? (LocalTime - start) / length : 0f,
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Refresh();
            return Info(m_State, m_StateStart);
        }
    }
}
