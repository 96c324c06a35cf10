using System;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The game logic data: timers, the main role's profile and the scenes' progress, each a unit
    /// over the persisted GameGLDStateModel. Added and bound by GameGLDModule. Every frame it
    /// dispatches the timers that reach their targets; when it is destroyed it records the time
    /// as the last active time and saves the state.
    /// </summary>
    public class GameGLDControl : MonoBehaviour
    {
        [Inject]
        public GameGLDStateModel StateModel { get; set; }

        [Inject]
        public GameGLDTimerTargetReachedSignal timerTargetReachedSignal { get; set; }

        private GameGLDTimerUnit m_TimerUnit;
        private GameGLDRoleProfileUnit m_RoleProfileUnit;
        private GameGLDMiniGameUnit m_MiniGameUnit;
        private GameGLDStateUnit m_StateUnit;
        private GameGLDContestUnit m_ContestUnit;
        private DateTime? m_LastActiveTime;

        public GameGLDTimerUnit TimerUnit
        {
            get
            {
                if (m_TimerUnit == null)
                {
                    m_TimerUnit = new GameGLDTimerUnit(StateModel);
                }
                return m_TimerUnit;
            }
        }

        public GameGLDRoleProfileUnit RoleProfileUnit
        {
            get
            {
                if (m_RoleProfileUnit == null)
                {
                    m_RoleProfileUnit = new GameGLDRoleProfileUnit(StateModel);
                }
                return m_RoleProfileUnit;
            }
        }

        public GameGLDMiniGameUnit MiniGameUnit
        {
            get
            {
                if (m_MiniGameUnit == null)
                {
                    m_MiniGameUnit = new GameGLDMiniGameUnit(StateModel);
                }
                return m_MiniGameUnit;
            }
        }

        public GameGLDStateUnit StateUnit
        {
            get
            {
                if (m_StateUnit == null)
                {
                    m_StateUnit = new GameGLDStateUnit(StateModel);
                }
                return m_StateUnit;
            }
        }

        public GameGLDContestUnit ContestUnit
        {
            get
            {
                if (m_ContestUnit == null)
                {
                    m_ContestUnit = new GameGLDContestUnit(StateModel, RoleProfileUnit);
                }
                return m_ContestUnit;
            }
        }

        /// <summary>
        /// The main role's id among RoleProfileUnit.RankingRoleIds.
        /// </summary>
        public string MainRoleKey
        {
            get { return GameGLDRoleProfileUnit.MainRoleKey; }
        }

        /// <summary>
        /// When the game was last active before this start (DateTime.MinValue on a new game). It
        /// is read once, so the times this run records do not change it.
        /// </summary>
        public DateTime LastActiveTime
        {
            get
            {
                if (!m_LastActiveTime.HasValue)
                {
                    m_LastActiveTime = StateModel.LastActiveTime;
                }
                return m_LastActiveTime.Value;
            }
        }

        private void Update()
        {
            TimerUnit.DispatchTargetReached(timerTargetReachedSignal);
        }

        private void OnDestroy()
        {
            RecordActiveTime();
        }

        /// <summary>
        /// Stores now as the last active time and saves the state. The time before this start is
        /// read first, so LastActiveTime keeps it.
        /// </summary>
        private void RecordActiveTime()
        {
            if (!m_LastActiveTime.HasValue)
            {
                m_LastActiveTime = StateModel.LastActiveTime;
            }
            StateModel.LastActiveTime = DateTime.Now;
            StateModel.Save();
        }
    }
}
