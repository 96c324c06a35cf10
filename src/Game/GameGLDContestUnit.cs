using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The GLD contests: the free one, the normal one and the VIP one.
    /// </summary>
    public enum GameGLDContestType
    {
        Basic,
        Normal,
        VIP,
    }

    public enum GameGLDContestPlace
    {
        First,
        Second,
        Third,
    }

    /// <summary>
    /// How a contest ended: the place, the coins and fans it pays, and the styling states that
    /// give a bonus.
    /// </summary>
    public class GameGLDContestResultData
    {
        public GameGLDContestType ContestType { get; set; }
        public GameGLDContestPlace Place { get; set; }
        public int CoinNum { get; set; }
        public int FansNum { get; set; }
        public List<GameGLDStylingStateType> StylingBonusTypes { get; set; } = new List<GameGLDStylingStateType>();
    }

    /// <summary>
    /// The contest under way and its result. The place follows the place chances the player took
    /// before and during the contest (each two of them lift it one place from third), which the
    /// finish uses up; the rewards are the contest's basic ones scaled by the place. A result can be
    /// kept in GameGLDStateModel to be shown later.
    /// </summary>
    public class GameGLDContestUnit
    {
        private static readonly Dictionary<GameGLDContestType, int> s_RewardCoins = new Dictionary<GameGLDContestType, int>
        {
            { GameGLDContestType.Basic, 300 },
            { GameGLDContestType.Normal, 800 },
            { GameGLDContestType.VIP, 2000 },
        };

        private static readonly Dictionary<GameGLDContestType, int> s_RewardFans = new Dictionary<GameGLDContestType, int>
        {
            { GameGLDContestType.Basic, 50 },
            { GameGLDContestType.Normal, 120 },
            { GameGLDContestType.VIP, 300 },
        };

        /// <summary>
        /// The part of the basic rewards each place pays (in percent, rounded up), first place first.
        /// </summary>
        private static readonly int[] s_PlacePercents = { 100, 60, 30 };

        private readonly GameGLDStateModel m_StateModel;
        private readonly GameGLDRoleProfileUnit m_RoleProfileUnit;
        private GameGLDContestType m_ContestType;

        public GameGLDContestUnit(GameGLDStateModel stateModel, GameGLDRoleProfileUnit roleProfileUnit)
        {
            m_StateModel = stateModel;
            m_RoleProfileUnit = roleProfileUnit;
        }

        /// <summary>
        /// The result of the last contest finished (or loaded); null before.
        /// </summary>
        public GameGLDContestResultData CurrContestResultData { get; private set; }

        public int GetContestBasicRewardCoinNum(GameGLDContestType type)
        {
            return s_RewardCoins[type];
        }

        public void ContestStart(GameGLDContestType type)
        {
            m_ContestType = type;
            CurrContestResultData = null;
        }

        public void ContestFinish()
        {
            var state = m_StateModel.StylingState;
            var place = (GameGLDContestPlace)Mathf.Clamp(2 - state.ContestPlaceChances.Count / 2, 0, 2);
            var percent = s_PlacePercents[(int)place];
            CurrContestResultData = new GameGLDContestResultData
            {
                ContestType = m_ContestType,
                Place = place,
                CoinNum = (s_RewardCoins[m_ContestType] * percent + 99) / 100,
                FansNum = (s_RewardFans[m_ContestType] * percent + 99) / 100,
                StylingBonusTypes = state.StylingStates.Where(pair => pair.Value.Changed).Select(pair => pair.Key).OrderBy(type => type).ToList(),
            };
            state.ContestPlaceChances.Clear();
            m_StateModel.Save();
        }

        /// <summary>
        /// Pays the result shown: its coins, and its fans, which move the main role in the ranking.
        /// </summary>
        public void ApplyContestResult()
        {
            m_RoleProfileUnit.IncreaseMainRoleCurrency(CurrContestResultData.CoinNum, true, "Contest_Result");
            m_RoleProfileUnit.IncreaseMainRoleFans(CurrContestResultData.FansNum);
        }

        public void CacheCurrContestState()
        {
            m_StateModel.CachedContestResult = CurrContestResultData;
            m_StateModel.Save();
        }

        public void LoadCachedContestState()
        {
            CurrContestResultData = m_StateModel.CachedContestResult;
        }
    }
}
