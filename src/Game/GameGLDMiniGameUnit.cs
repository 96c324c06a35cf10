using System.Collections.Generic;

namespace Game
{
    /// <summary>
    /// The progress bar settings of one scene type, by how many times the scene was finished
    /// before: the bar fills to 100 and each completion adds the target score as stars; the icon
    /// count is the number of star icons shown. An index past the end of a table uses its last entry.
    /// </summary>
    public class GameGLDSceneProgressConfigData
    {
        private readonly int[] m_TargetScores;
        private readonly int[] m_IconCounts;

        public GameGLDSceneProgressConfigData(GameGLDSceneType sceneType, int[] targetScores, int[] iconCounts)
        {
            SceneType = sceneType;
            m_TargetScores = targetScores;
            m_IconCounts = iconCounts;
        }

        public GameGLDSceneType SceneType { get; private set; }

        public int GetTargetScore(int finishIndex)
        {
            return GetEntry(m_TargetScores, finishIndex);
        }

        public int GetIconCount(int finishIndex)
        {
            return GetEntry(m_IconCounts, finishIndex);
        }

        private static int GetEntry(int[] table, int index)
        {
            if (index < 0)
            {
                index = 0;
            }
            return table[index < table.Length ? index : table.Length - 1];
        }
    }

    /// <summary>
    /// The styling scenes' progress: the progress config of each scene and how many times each
    /// scene type was finished, kept in GameGLDStateModel; and the contest's catwalk round.
    /// </summary>
    public class GameGLDMiniGameUnit
    {
        private static readonly int[] s_IconCounts = { 5, 4, 3 };

        private static readonly Dictionary<GameGLDSceneType, GameGLDSceneProgressConfigData> s_ProgressConfigs = new Dictionary<GameGLDSceneType, GameGLDSceneProgressConfigData>
        {
            { GameGLDSceneType.Dressup, new GameGLDSceneProgressConfigData(GameGLDSceneType.Dressup, new[] { 30, 25, 20 }, s_IconCounts) },
            { GameGLDSceneType.Makeup, new GameGLDSceneProgressConfigData(GameGLDSceneType.Makeup, new[] { 35, 30, 25 }, s_IconCounts) },
            { GameGLDSceneType.Hairsalon, new GameGLDSceneProgressConfigData(GameGLDSceneType.Hairsalon, new[] { 50, 40, 30 }, s_IconCounts) },
            { GameGLDSceneType.Contest, new GameGLDSceneProgressConfigData(GameGLDSceneType.Contest, new[] { 20, 20, 20 }, s_IconCounts) },
        };

        private const float ContestDuration = 30f;
        private const int TapGoodCoins = 5;
        private const int VoteOtherCoins = 20;

        /// <summary>
        /// The catwalk prompts by the contests finished before: faster, with more to leave; past
        /// the end the last holds.
        /// </summary>
        private static readonly GameGLDMiniGameData.ShootData[] s_ContestShoots =
        {
            new GameGLDMiniGameData.ShootData { BadRatio = 0.15f, IntervalTime = 0.8f },
            new GameGLDMiniGameData.ShootData { BadRatio = 0.25f, IntervalTime = 0.6f },
            new GameGLDMiniGameData.ShootData { BadRatio = 0.3f, IntervalTime = 0.4f },
        };

        private readonly GameGLDStateModel m_StateModel;

        public GameGLDMiniGameUnit(GameGLDStateModel stateModel)
        {
            m_StateModel = stateModel;
        }

        /// <summary>
        /// The progress config of the scene; null for a scene without a progress bar.
        /// </summary>
        public GameGLDSceneProgressConfigData GetSceneProgressConfigData(TallenorSceneID sceneId)
        {
            GameGLDSceneType sceneType;
            switch (sceneId)
            {
                case TallenorSceneID.DressupUrban:
                case TallenorSceneID.DressupSwagger:
                case TallenorSceneID.DressupParty:
                case TallenorSceneID.DressupDivine:
                case TallenorSceneID.DressupPetal:
                case TallenorSceneID.DressupMove:
                    sceneType = GameGLDSceneType.Dressup;
                    break;
                case TallenorSceneID.Makeup:
                    sceneType = GameGLDSceneType.Makeup;
                    break;
                case TallenorSceneID.Hairsalon:
                    sceneType = GameGLDSceneType.Hairsalon;
                    break;
                case TallenorSceneID.Contest:
                    sceneType = GameGLDSceneType.Contest;
                    break;
                default:
                    return null;
            }
            return s_ProgressConfigs[sceneType];
        }

        public int GetSceneFinishCount(GameGLDSceneType sceneType)
        {
            int count;
            return m_StateModel.SceneFinishCounts.TryGetValue(sceneType, out count) ? count : 0;
        }

        public float GetMinGameDuration()
        {
            return ContestDuration;
        }

        public GameGLDMiniGameData.ShootData GetMinGameShootData()
        {
            return s_ContestShoots[System.Math.Min(GetSceneFinishCount(GameGLDSceneType.Contest), s_ContestShoots.Length - 1)];
        }

        public int GetRewardCoinNumForTapGoodButton()
        {
            return TapGoodCoins;
        }

        public int GetRewardCoinNumForVoteOther()
        {
            return VoteOtherCoins;
        }

        /// <summary>
        /// Counts one more completion of the scene type and saves the state.
        /// </summary>
        public void IncreaseSceneFinishCount(GameGLDSceneType sceneType)
        {
            m_StateModel.SceneFinishCounts[sceneType] = GetSceneFinishCount(sceneType) + 1;
            m_StateModel.Save();
        }
    }
}
