using System;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The persisted state of one timer.
    /// </summary>
    public class GameGLDTimerState
    {
        /// <summary>
        /// DateTime.MinValue for a timer never started, so that it is reached.
        /// </summary>
        public DateTime TargetTime { get; set; } = DateTime.MinValue;
        public bool IsTiming { get; set; }
        public int FinishCount { get; set; }
    }

    /// <summary>
    /// The persisted state of the game logic data: timers, the main role's gold, scene finish
    /// counts, the last active time, the styling states and the ranking. It is read from
    /// gld_state.json under the persistent data path on first access (a missing file gives a
    /// new game) and written by Save.
    /// </summary>
    public class GameGLDStateModel
    {
        private const string FileName = "gld_state.json";

        /// <summary>
        /// The gold a new game starts with.
        /// </summary>
        public const int NewGameGold = 500;

        private class StateData
        {
            public Dictionary<string, GameGLDTimerState> Timers { get; set; } = new Dictionary<string, GameGLDTimerState>();
            public int MainRoleGold { get; set; } = NewGameGold;
            public Dictionary<GameGLDSceneType, int> SceneFinishCounts { get; set; } = new Dictionary<GameGLDSceneType, int>();
            public DateTime LastActiveTime { get; set; } = DateTime.MinValue;
            public GameGLDStylingStateData StylingState { get; set; } = new GameGLDStylingStateData();
            public GameGLDRankingStateData Ranking { get; set; } = new GameGLDRankingStateData();
            public GameGLDContestResultData CachedContestResult { get; set; }
            public GameGLDRolePropData CachedPropData { get; set; }
        }

        private StateData m_Data;

        private StateData Data
        {
            get
            {
                if (m_Data == null)
                {
                    m_Data = TallenorJsonFile.Load<StateData>(FileName);
                }
                return m_Data;
            }
        }

        /// <summary>
        /// The timers by key; GameGLDTimerUnit adds an entry the first time a timer is used.
        /// </summary>
        public Dictionary<string, GameGLDTimerState> Timers
        {
            get { return Data.Timers; }
        }

        public int MainRoleGold
        {
            get { return Data.MainRoleGold; }
            set { Data.MainRoleGold = value; }
        }

        /// <summary>
        /// Completions per scene type; a type not in the table has none.
        /// </summary>
        public Dictionary<GameGLDSceneType, int> SceneFinishCounts
        {
            get { return Data.SceneFinishCounts; }
        }

        /// <summary>
        /// When the game was last paused or quit; DateTime.MinValue if it never was.
        /// </summary>
        public DateTime LastActiveTime
        {
            get { return Data.LastActiveTime; }
            set { Data.LastActiveTime = value; }
        }

        /// <summary>
        /// The styling states, new rewards and contest place chances of GameGLDStateUnit.
        /// </summary>
        public GameGLDStylingStateData StylingState
        {
            get { return Data.StylingState ?? (Data.StylingState = new GameGLDStylingStateData()); }
        }

        /// <summary>
        /// The main role's nickname, fans and last rank change of GameGLDRoleProfileUnit.
        /// </summary>
        public GameGLDRankingStateData Ranking
        {
            get { return Data.Ranking ?? (Data.Ranking = new GameGLDRankingStateData()); }
        }

        /// <summary>
        /// A contest result and the prop held then, kept to be shown later.
        /// </summary>
        public GameGLDContestResultData CachedContestResult
        {
            get { return Data.CachedContestResult; }
            set { Data.CachedContestResult = value; }
        }

        public GameGLDRolePropData CachedPropData
        {
            get { return Data.CachedPropData; }
            set { Data.CachedPropData = value; }
        }

        public void Save()
        {
            TallenorJsonFile.Save(FileName, Data);
        }
    }
}
