using System;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The game's achievements: progress is counted in GameRecordStateModel, reported to the game
    /// service, and each achievement reached pays its gold once.
    /// </summary>
    public class GameCenterData
    {
        private const string FashionItemKey = "FashionDesigner_Item_";
        private const string FashionCountKey = "FashionDesigner_Count";

        /// <summary>
        /// Fashion designer: distinct dress items put on, and the gold each step pays.
        /// </summary>
        private static readonly Pair<int, int>[] s_FashionDesignerSteps =
        {
            new Pair<int, int>(5, 50),
            new Pair<int, int>(20, 150),
            new Pair<int, int>(50, 300),
        };

        public static readonly GameCenterData Instance = new GameCenterData();

        private static GameRecordStateModel Record
        {
            get { return TallenorRoot.GetInstance<GameRecordStateModel>(); }
        }

        /// <summary>
        /// Counts a dress item put on for the first time. True when that reaches a step: its gold
        /// is paid and curGold is the new total.
        /// </summary>
        public bool SetFashionDesignerAchievements(string itemId, out int curGold)
        {
            curGold = 0;
            if (Record.HasKey(FashionItemKey + itemId))
            {
                return false;
            }
            Record.SetData(FashionItemKey + itemId, 1);
            var count = Record.GetInt(FashionCountKey) + 1;
            Record.SetData(FashionCountKey, count);
            var reward = 0;
            foreach (var step in s_FashionDesignerSteps)
            {
                TallenorGcGpgsService.Instance.SetAchievementProgressByName("FashionDesigner_" + step.First, Math.Min(100, count * 100 / step.First));
                if (count == step.First)
                {
                    reward = step.Second;
                }
            }
            if (reward == 0)
            {
                return false;
            }
            var profile = TallenorRoot.GetInstance<GameGLDControl>().RoleProfileUnit;
            profile.IncreaseMainRoleCurrency(reward, true, "FashionDesigner_" + count);
            curGold = profile.MainRoleCurrencyAmount;
            return true;
        }
    }
}
