using System;
using Game;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// The global record of the player: the test group, whether the first-time flow is over, how
    /// often the game was started and how long this run has lasted. It is read from
    /// global_record.json under the persistent data path on first access (a missing file gives
    /// the defaults) and saved on each change.
    /// </summary>
    public class TallenorGlobalRecordModel
    {
        private const string FileName = "global_record.json";

        private class RecordData
        {
            public GPType CurGPType { get; set; } = GPType.Normal;
            public bool FirstTimeFlowOver { get; set; }
            public int SessionNumber { get; set; }
        }

        private RecordData m_Data;
        private float m_PlayStart;

        private RecordData Data
        {
            get
            {
                if (m_Data == null)
                {
                    m_Data = TallenorJsonFile.Load<RecordData>(FileName);
                }
                return m_Data;
            }
        }

        /// <summary>
        /// The player's test group; Normal unless set.
        /// </summary>
        public GPType CurGPType
        {
            get { return Data.CurGPType; }
            set
            {
                Data.CurGPType = value;
                Save();
            }
        }

        public bool FirstTimeFlowOver
        {
            get { return Data.FirstTimeFlowOver; }
        }

        /// <summary>
        /// How many times the game was started, this time included.
        /// </summary>
        public int SessionNumber
        {
            get { return Data.SessionNumber; }
        }

        /// <summary>
        /// The seconds played since this start.
        /// </summary>
        public float GameDuration
        {
            get { return Time.realtimeSinceStartup - m_PlayStart; }
        }

        /// <summary>
        /// Counts a start of the game, played from now.
        /// </summary>
        public void CountGameStart()
        {
            Data.SessionNumber++;
            m_PlayStart = Time.realtimeSinceStartup;
            Save();
        }

        private void Save()
        {
            TallenorJsonFile.Save(FileName, Data);
        }
    }
}
