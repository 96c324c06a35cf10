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
        /// <summary>
        /// Fashion designer (distinct dress items put on) and makeup artist (distinct looks made):
        /// the counts that pay gold, and how much.
        /// </summary>
        private static readonly Pair<int, int>[] s_Steps =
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
            return Count("FashionDesigner", itemId, out curGold);
        }

        /// <summary>
        /// Counts a makeup look ("Cheek_3") made for the first time, as dress items are counted.
        /// </summary>
        public bool SetMakeUpAchievements(string key, out int curGold)
        {
            return Count("MakeupArtist", key, out curGold);
        }

        /// <summary>
        /// Counts a visit in which a look of the personal stylist was liked, paid as the others.
        /// </summary>
        public bool PersonalStylistTimes(out int curGold)
        {
            return Count("PersonalStylist", (Record.GetInt("PersonalStylist_Count") + 1).ToString(), out curGold);
        }

        /// <summary>
        /// Counts a contest won, paid as the others.
        /// </summary>
        public bool ContestCompleteTimes(out int curGold)
        {
            return Count("ContestWinner", (Record.GetInt("ContestWinner_Count") + 1).ToString(), out curGold);
        }

        private bool Count(string name, string key, out int curGold)
        {
            curGold = 0;
            if (Record.HasKey(name + "_Item_" + key))
            {
                return false;
            }
            Record.SetData(name + "_Item_" + key, 1);
            var count = Record.GetInt(name + "_Count") + 1;
            Record.SetData(name + "_Count", count);
            var reward = 0;
            foreach (var step in s_Steps)
            {
                TallenorGcGpgsService.Instance.SetAchievementProgressByName(name + "_" + step.First, Math.Min(100, count * 100 / step.First));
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
            profile.IncreaseMainRoleCurrency(reward, true, name + "_" + count);
            curGold = profile.MainRoleCurrencyAmount;
            return true;
        }
    }
}
