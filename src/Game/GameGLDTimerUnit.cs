using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// Timers that persist in GameGLDStateModel and run in real time (DateTime.Now), so they keep
    /// running while the game is closed. A timer is timing from StartTimer to FinishTimer; its
    /// target is reached once the current time passes TargetTime.
    /// </summary>
    public class GameGLDTimerUnit
    {
        /// <summary>
        /// The duration of each timer; an id without an entry has no timer.
        /// </summary>
        private static readonly Dictionary<GameGLDTimerID, TimeSpan> s_Durations = new Dictionary<GameGLDTimerID, TimeSpan>
        {
            { GameGLDTimerID.DailyGift, TimeSpan.FromHours(24) },
            { GameGLDTimerID.PersonalStylist, TimeSpan.FromHours(4) },
            { GameGLDTimerID.ContestStageNormal, TimeSpan.FromHours(1) },
            { GameGLDTimerID.ContestStageVIP, TimeSpan.FromHours(8) },
            { GameGLDTimerID.ContestStageVIPResult, TimeSpan.FromHours(2) },
        };

        private readonly GameGLDStateModel m_StateModel;
        private readonly Dictionary<string, TimerData> m_TimerDatas = new Dictionary<string, TimerData>();
        /// <summary>
        /// The target of each timer whose reach has been dispatched, so each reach is dispatched
        /// once; starting the timer again or moving its target gives a new reach.
        /// </summary>
        private readonly Dictionary<string, DateTime> m_DispatchedTargets = new Dictionary<string, DateTime>();

        public GameGLDTimerUnit(GameGLDStateModel stateModel)
        {
            m_StateModel = stateModel;
        }

        /// <summary>
        /// The live data of the timer, or null for an id that has no timer.
        /// </summary>
        public ITallenorTimerData GetTimerData<TId>(TId id) where TId : struct, Enum
        {
            var key = GetKey(id);
            if (key == null)
            {
                return null;
            }
            TimerData timerData;
            if (!m_TimerDatas.TryGetValue(key, out timerData))
            {
                timerData = new TimerData(this, key);
                m_TimerDatas.Add(key, timerData);
            }
            return timerData;
        }

        /// <summary>
        /// Restarts the timer: its target becomes now plus its duration.
        /// </summary>
        public void StartTimer<TId>(TId id, bool save) where TId : struct, Enum
        {
            var state = GetState(id);
            if (state == null)
            {
                return;
            }
            state.TargetTime = DateTime.Now + s_Durations[(GameGLDTimerID)(object)id];
            state.IsTiming = true;
            SaveIf(save);
        }

        /// <summary>
        /// Stops the timer and counts the finish; a target still ahead is moved to now, so the
        /// timer is reached.
        /// </summary>
        public void FinishTimer<TId>(TId id, bool save) where TId : struct, Enum
        {
            var state = GetState(id);
            if (state == null)
            {
                return;
            }
            var now = DateTime.Now;
            if (state.TargetTime > now)
            {
                state.TargetTime = now;
            }
            state.IsTiming = false;
            state.FinishCount++;
            SaveIf(save);
        }

        /// <summary>
        /// Moves the target to now; the timer keeps timing, so its reach is dispatched.
        /// </summary>
        public void ReachTargetNow<TId>(TId id, bool save) where TId : struct, Enum
        {
            var state = GetState(id);
            if (state == null)
            {
                return;
            }
            state.TargetTime = DateTime.Now;
            SaveIf(save);
        }

        public void ResetTimerFinishCount<TId>(TId id, bool save) where TId : struct, Enum
        {
            var state = GetState(id);
            if (state == null)
            {
                return;
            }
            state.FinishCount = 0;
            SaveIf(save);
        }

        /// <summary>
        /// Dispatches the signal once for each timing timer whose target has been reached and not
        /// yet dispatched. A timer that reached its target while the game was closed is dispatched
        /// at the first call.
        /// </summary>
        public void DispatchTargetReached(Signal<GameGLDTimerID> signal)
        {
            if (signal == null)
            {
                return;
            }
            var now = DateTime.Now;
            var reachedIds = new List<GameGLDTimerID>();
            foreach (var timerId in s_Durations.Keys)
            {
                var key = GetKey(timerId);
                GameGLDTimerState state;
                if (!m_StateModel.Timers.TryGetValue(key, out state) || state == null)
                {
                    continue;
                }
                if (!state.IsTiming || now < state.TargetTime)
                {
                    continue;
                }
                DateTime dispatchedTarget;
                if (m_DispatchedTargets.TryGetValue(key, out dispatchedTarget) && dispatchedTarget == state.TargetTime)
                {
                    continue;
                }
                m_DispatchedTargets[key] = state.TargetTime;
                reachedIds.Add(timerId);
            }
            // Dispatched after the scan, so a listener that starts or finishes a timer does not
            // change the table being walked.
            foreach (var reachedId in reachedIds)
            {
                signal.Dispatch(reachedId);
            }
        }

        /// <summary>
        /// The key of the timer in the state model, or null for an id that has no timer.
        /// </summary>
        private static string GetKey<TId>(TId id) where TId : struct, Enum
        {
            if (!(id is GameGLDTimerID) || !s_Durations.ContainsKey((GameGLDTimerID)(object)id))
            {
                return null;
            }
            return id.ToString();
        }

        /// <summary>
        /// The persisted state of the timer, added on first use; null for an id without a timer.
        /// </summary>
        private GameGLDTimerState GetState<TId>(TId id) where TId : struct, Enum
        {
            var key = GetKey(id);
            return key == null ? null : GetState(key);
        }

        private GameGLDTimerState GetState(string key)
        {
            GameGLDTimerState state;
            if (!m_StateModel.Timers.TryGetValue(key, out state) || state == null)
            {
                state = new GameGLDTimerState();
                m_StateModel.Timers[key] = state;
            }
            return state;
        }

        private void SaveIf(bool save)
        {
            if (save)
            {
                m_StateModel.Save();
            }
        }

        /// <summary>
        /// Reads the timer's state in the model each time, so it follows every change.
        /// </summary>
        private class TimerData : ITallenorTimerData
        {
            private readonly GameGLDTimerUnit m_Unit;
            private readonly string m_Key;

            public TimerData(GameGLDTimerUnit unit, string key)
            {
                m_Unit = unit;
                m_Key = key;
            }

            public bool IsTargetReached
            {
                get { return DateTime.Now >= TargetTime; }
            }

            public bool IsTiming
            {
                get
                {
                    GameGLDTimerState state;
                    return m_Unit.m_StateModel.Timers.TryGetValue(m_Key, out state) && state != null && state.IsTiming;
                }
            }

            public DateTime TargetTime
            {
                get
                {
                    GameGLDTimerState state;
                    if (m_Unit.m_StateModel.Timers.TryGetValue(m_Key, out state) && state != null)
                    {
                        return state.TargetTime;
                    }
                    return DateTime.MinValue;
                }
            }
        }
    }
}
