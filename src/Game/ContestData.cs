using System.Collections.Generic;

namespace Game
{
    public enum ContestStageID
    {
        None,
        OOTD,
        Colorful,
        Fashion,
        FirstDate,
        Love,
        Movie,
        School,
        BigCity,
        Trendy,
    }

    public class ContestStageInfo
    {
        public ContestStageID stageID;
        public string titleName;
    }

    /// <summary>
    /// What the contest keeps between visits: the stage of the VIP contest.
    /// </summary>
    public class ContestSaveData
    {
        public ContestStageID vipStageID = ContestStageID.Movie;
    }

    /// <summary>
    /// The contest's data: its stages, its saved state and the flags other scenes set before entering it.
    /// </summary>
    public class ContestData
    {
        private static ContestData s_Instance;

        /// <summary>
        /// Set when the contest is entered to show a deferred VIP result at once.
        /// </summary>
        public static bool InDirectResult;

        /// <summary>
        /// Set while the player gets ready for a contest stage in a styling scene, which then leads
        /// back to the contest.
        /// </summary>
        public static bool InReady;

        public static ContestData Instance
        {
            get { return s_Instance ?? (s_Instance = new ContestData()); }
        }

        public ContestSaveData contestSaveData = new ContestSaveData();

        /// <summary>
        /// Set while the contest plays the first-play guide.
        /// </summary>
        public bool InFirstGuide;

        private readonly List<ContestStageInfo> m_StageInfos = new List<ContestStageInfo>
        {
            new ContestStageInfo { stageID = ContestStageID.OOTD, titleName = "Outfit of the Day" },
            new ContestStageInfo { stageID = ContestStageID.Colorful, titleName = "Colorful" },
            new ContestStageInfo { stageID = ContestStageID.Fashion, titleName = "Fashion Week" },
            new ContestStageInfo { stageID = ContestStageID.FirstDate, titleName = "First Date" },
            new ContestStageInfo { stageID = ContestStageID.Love, titleName = "Love" },
            new ContestStageInfo { stageID = ContestStageID.Movie, titleName = "Movie Star" },
            new ContestStageInfo { stageID = ContestStageID.School, titleName = "Back to School" },
            new ContestStageInfo { stageID = ContestStageID.BigCity, titleName = "Big City" },
            new ContestStageInfo { stageID = ContestStageID.Trendy, titleName = "Trendy" },
        };

        public ContestStageInfo getStageInfoByID(ContestStageID stageID)
        {
            return m_StageInfos.Find(info => info.stageID == stageID);
        }
    }
}
