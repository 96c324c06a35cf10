using System;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The game logic data: timers, the main role's profile and the scenes' progress, each a unit
    /// over the persisted GameGLDStateModel. Added and bound by GameGLDModule. Every frame it
    /// dispatches the timers that reach their targets; when the app pauses or quits it records
    /// the time as the last active time and saves the state.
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
                    m_TimerUnit = new GameGLDTimerUnit(RequireStateModel());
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
                    m_RoleProfileUnit = new GameGLDRoleProfileUnit(RequireStateModel());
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
                    m_MiniGameUnit = new GameGLDMiniGameUnit(RequireStateModel());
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
                    m_StateUnit = new GameGLDStateUnit(RequireStateModel());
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
                    m_ContestUnit = new GameGLDContestUnit(RequireStateModel(), RoleProfileUnit);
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
                    var stateModel = GetStateModel();
                    if (stateModel == null)
                    {
                        return DateTime.MinValue;
                    }
                    m_LastActiveTime = stateModel.LastActiveTime;
                }
                return m_LastActiveTime.Value;
            }
        }

        private void Update()
        {
            if (timerTargetReachedSignal == null)
            {
                timerTargetReachedSignal = TallenorRoot.GetInstance<GameGLDTimerTargetReachedSignal>();
                if (timerTargetReachedSignal == null)
                {
                    return;
                }
            }
            if (GetStateModel() == null)
            {
                return;
            }
            TimerUnit.DispatchTargetReached(timerTargetReachedSignal);
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                RecordActiveTime();
            }
        }

        private void OnApplicationQuit()
        {
            RecordActiveTime();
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
            var stateModel = GetStateModel();
            if (stateModel == null)
            {
                return;
            }
            if (!m_LastActiveTime.HasValue)
            {
                m_LastActiveTime = stateModel.LastActiveTime;
            }
            stateModel.LastActiveTime = DateTime.Now;
            stateModel.Save();
        }

        private GameGLDStateModel GetStateModel()
        {
            if (StateModel == null)
            {
                StateModel = TallenorRoot.GetInstance<GameGLDStateModel>();
            }
            return StateModel;
        }

        private GameGLDStateModel RequireStateModel()
        {
            var stateModel = GetStateModel();
            if (stateModel == null)
            {
                throw new InvalidOperationException("GameGLDControl: GameGLDStateModel is not bound in the root context.");
            }
            return stateModel;
        }
    }
}
