using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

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

    /// <summary>
    /// The free stage is one type, named OOTD on its card, Free in the scene and Basic in the result.
    /// </summary>
    public enum ContestStageType
    {
        Basic,
        Normal,
        VIP,
        OOTD = Basic,
        Free = Basic,
    }

    public enum ContestStageStatus
    {
        None,
        Available,
        CD,
        Vote,
    }

    public enum ContestStep
    {
        None,
        SelectScene,
        Catwalk,
        ApplyFilter,
        Sticker,
        Vote,
        Result,
    }

    /// <summary>
    /// How a catwalk prompt ended; Idle while it is up.
    /// </summary>
    public enum ContestCatwalkEffectType
    {
        Idle,
        Perfect,
        Cool,
        Good,
        Miss,
    }

    public enum ContestPhotoFactoryType
    {
        MainRole,
        Random,
    }

    /// <summary>
    /// Drops the star count of fans stars sharing the amount; each star that arrives calls back with
    /// its share.
    /// </summary>
    public class FansCreateAddStarSignal : Signal<int, int, Action<int>>
    {
    }

    /// <summary>
    /// A stage: its type, the GLD contest it runs, its title, and its model and pictures (by id).
    /// </summary>
    public class ContestStageInfo
    {
        public ContestStageID stageID;
        public ContestStageType type;
        public GameGLDContestType gldType;
        public string titleName;

        public string sceneModelPath { get { return "ContestScenes/" + stageID; } }
        public string previewImgPath { get { return "ContestStages/preview_" + stageID; } }
        public string titleImgPath { get { return "ContestStages/title_" + stageID; } }
    }

    /// <summary>
    /// A sticker placed on the player's photo.
    /// </summary>
    public class ContestStickerSaveInfo
    {
        public string fileName;
        public Vector3 postion;
        public Vector2 size;
        public Vector3 rotation;
    }

    /// <summary>
    /// What the contest keeps between runs (in PlayerPrefs): the stages offered next, and a VIP result
    /// still to be shown with its stickers and filter.
    /// </summary>
    public class ContestSaveData
    {
        public bool isNeedResult
        {
            get { return PlayerPrefs.GetInt("contest_need_result", 0) == 1; }
            set { PlayerPrefs.SetInt("contest_need_result", value ? 1 : 0); }
        }

        public ContestStageID normalStageID
        {
            get { return (ContestStageID)PlayerPrefs.GetInt("contest_normal_stage", (int)ContestStageID.Colorful); }
            set { PlayerPrefs.SetInt("contest_normal_stage", (int)value); }
        }

        public ContestStageID vipStageID
        {
            get { return (ContestStageID)PlayerPrefs.GetInt("contest_vip_stage", (int)ContestStageID.Movie); }
            set { PlayerPrefs.SetInt("contest_vip_stage", (int)value); }
        }

        public int VIPFilterType
        {
            get { return PlayerPrefs.GetInt("contest_vip_filter", -1); }
            set { PlayerPrefs.SetInt("contest_vip_filter", value); }
        }

        /// <summary>
        /// A copy of the infos: their count, then each sticker's file name, position, size and
        /// rotation under its index.
        /// </summary>
        public List<ContestStickerSaveInfo> VIPStickerInfos
        {
            get
            {
                List<ContestStickerSaveInfo> infos = new List<ContestStickerSaveInfo>();
                int count = PlayerPrefs.GetInt("contest_vip_sticker_count", 0);
                for (int i = 0; i < count; i++)
                {
                    string key = "contest_vip_sticker_" + i;
                    ContestStickerSaveInfo info = new ContestStickerSaveInfo();
                    info.fileName = PlayerPrefs.GetString(key);
                    info.postion = new Vector3(PlayerPrefs.GetFloat(key + "_px"), PlayerPrefs.GetFloat(key + "_py"), PlayerPrefs.GetFloat(key + "_pz"));
                    info.size = new Vector2(PlayerPrefs.GetFloat(key + "_w"), PlayerPrefs.GetFloat(key + "_h"));
                    info.rotation = new Vector3(PlayerPrefs.GetFloat(key + "_rx"), PlayerPrefs.GetFloat(key + "_ry"), PlayerPrefs.GetFloat(key + "_rz"));
                    infos.Add(info);
                }
                return infos;
            }
            set
            {
                PlayerPrefs.SetInt("contest_vip_sticker_count", value.Count);
                for (int i = 0; i < value.Count; i++)
                {
                    string key = "contest_vip_sticker_" + i;
                    ContestStickerSaveInfo info = value[i];
                    PlayerPrefs.SetString(key, info.fileName);
                    PlayerPrefs.SetFloat(key + "_px", info.postion.x);
                    PlayerPrefs.SetFloat(key + "_py", info.postion.y);
                    PlayerPrefs.SetFloat(key + "_pz", info.postion.z);
                    PlayerPrefs.SetFloat(key + "_w", info.size.x);
                    PlayerPrefs.SetFloat(key + "_h", info.size.y);
                    PlayerPrefs.SetFloat(key + "_rx", info.rotation.x);
                    PlayerPrefs.SetFloat(key + "_ry", info.rotation.y);
                    PlayerPrefs.SetFloat(key + "_rz", info.rotation.z);
                }
            }
        }

        public void OnSave()
        {
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// The contest's data, one for the whole run: its stages, stickers, filters and photo settings,
    /// the saved part, the flags other scenes set before entering, the state of the contest under way
    /// and the signals its views talk through.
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

        private const string VipPhotoFile = "contest_vip_photo.png";

        public readonly ContestSaveData contestSaveData = new ContestSaveData();

        public readonly int PHOTO_SHOOT_W = 480;

        /// <summary>
        /// The score bands of the result: third place from [0] to [1], second to [2], first to [3].
        /// </summary>
        public readonly int[] RESULT_RANGS = { 600, 800, 1000, 1200 };
        public readonly Vector3 CameraFarPos = new Vector3(0f, 1.2f, 4f);
        public readonly Vector3 CameraNearPos = new Vector3(0f, 1.3f, 1.6f);
        public readonly string SceneLightCameraName = "LightCamera";

        /// <summary>
        /// The photo camera's local position and rotation for each phone pose.
        /// </summary>
        private readonly Vector3[][] m_PhoneCameraPos =
        {
            new[] { new Vector3(0.3f, 1.5f, 1.2f), new Vector3(15f, 200f, 0f) },
            new[] { new Vector3(-0.3f, 1.4f, 1.4f), new Vector3(10f, 165f, 0f) },
        };

        public readonly List<string> stickerFileNames = Enumerable.Range(1, 12).Select(i => "sticker_" + i.ToString("D2")).ToList();

        public readonly Dictionary<GameInstaFilterType, GameInstaFilterData> FilterDataDic = new Dictionary<GameInstaFilterType, GameInstaFilterData>
        {
            { GameInstaFilterType.Warm, new GameInstaFilterData(new Color(1f, 0.9f, 0.75f), 1.1f, 1.05f) },
            { GameInstaFilterType.Cool, new GameInstaFilterData(new Color(0.8f, 0.9f, 1f), 0.95f, 1f) },
            { GameInstaFilterType.Vintage, new GameInstaFilterData(new Color(0.95f, 0.85f, 0.7f), 0.6f, 0.95f) },
            { GameInstaFilterType.Mono, new GameInstaFilterData(Color.white, 0f, 1.1f) },
            { GameInstaFilterType.Bright, new GameInstaFilterData(Color.white, 1.2f, 1.25f) },
            { GameInstaFilterType.Rose, new GameInstaFilterData(new Color(1f, 0.8f, 0.85f), 1f, 1.05f) },
        };

        private readonly List<ContestStageInfo> m_StageInfos = new List<ContestStageInfo>
        {
            new ContestStageInfo { stageID = ContestStageID.OOTD, type = ContestStageType.OOTD, gldType = GameGLDContestType.Basic, titleName = "Outfit of the Day" },
            new ContestStageInfo { stageID = ContestStageID.Colorful, type = ContestStageType.Normal, gldType = GameGLDContestType.Normal, titleName = "Colorful" },
            new ContestStageInfo { stageID = ContestStageID.Fashion, type = ContestStageType.VIP, gldType = GameGLDContestType.VIP, titleName = "Fashion Week" },
            new ContestStageInfo { stageID = ContestStageID.FirstDate, type = ContestStageType.Normal, gldType = GameGLDContestType.Normal, titleName = "First Date" },
            new ContestStageInfo { stageID = ContestStageID.Love, type = ContestStageType.VIP, gldType = GameGLDContestType.VIP, titleName = "Love" },
            new ContestStageInfo { stageID = ContestStageID.Movie, type = ContestStageType.VIP, gldType = GameGLDContestType.VIP, titleName = "Movie Star" },
            new ContestStageInfo { stageID = ContestStageID.School, type = ContestStageType.Normal, gldType = GameGLDContestType.Normal, titleName = "Back to School" },
            new ContestStageInfo { stageID = ContestStageID.BigCity, type = ContestStageType.VIP, gldType = GameGLDContestType.VIP, titleName = "Big City" },
            new ContestStageInfo { stageID = ContestStageID.Trendy, type = ContestStageType.Normal, gldType = GameGLDContestType.Normal, titleName = "Trendy" },
        };

        public readonly Signal<ContestStageInfo> signalSelectStage = new Signal<ContestStageInfo>();
        public readonly Signal<int, ContestPhotoFactoryType, string> signalPhotoFactoryCreatePhoto = new Signal<int, ContestPhotoFactoryType, string>();
        public readonly Signal<float> signalCreateFactoryPhotoProgress = new Signal<float>();
        public readonly Signal signalCreatePhotoCatwalkItem = new Signal();
        public readonly Signal signalRolePlayLoser = new Signal();
        public readonly Signal<ContestStep> signalChangeStep = new Signal<ContestStep>();
        public readonly Signal<int, Vector3> signalAddSticker = new Signal<int, Vector3>();
        public readonly Signal<int> signalChangeFilter = new Signal<int>();
        public readonly Signal signalTakePhoto = new Signal();
        public readonly Signal<int> signalCatwalkShotPhoto = new Signal<int>();
        public readonly Signal<ContestCatwalkEffectType> signalCatwalkEffect = new Signal<ContestCatwalkEffectType>();

        /// <summary>
        /// Set while the contest plays the first-play guide.
        /// </summary>
        public bool InFirstGuide;
        public bool isShowedRateUS;
        public ContestStep currentStep;
        public ContestStageInfo currentSelectStageInfo;
        public GameObject StepFilterSticker;
        public GameObject SceneLightCamera;
        public string roleUsedPoseName = string.Empty;
        public int MiniGameMissCount;
        public int playerFilterType = -1;

        /// <summary>
        /// Key 0 is the photo the player chose; keys 1 to 3 are the shots.
        /// </summary>
        public readonly Dictionary<int, Texture2D> playerPhotoDict = new Dictionary<int, Texture2D>();
        public readonly List<Texture2D> votePhotoTextureList = new List<Texture2D>();
        public readonly List<ContestStickerOperateItemView> Stickers = new List<ContestStickerOperateItemView>();
        public List<ContestStickerSaveInfo> playerStickerSaveInfos = new List<ContestStickerSaveInfo>();

        public ContestStageInfo getStageInfoByID(ContestStageID stageID)
        {
            return m_StageInfos.Find(info => info.stageID == stageID);
        }

        public ContestStageInfo getRandomStageInfo(ContestStageType type)
        {
            return m_StageInfos.Where(info => info.type == type).ToList().GetRandomItem();
        }

        public Vector3[] getCameraPosRotationByPhoneIndex(int phoneIndex)
        {
            return m_PhoneCameraPos[phoneIndex];
        }

        /// <summary>
        /// Where a catwalk prompt peaks (local to the prompts' parent, which they rise into from
        /// below): at either side of the role, a photo prompt over it.
        /// </summary>
        public Vector3 getCatwalkRandomPostion(bool isPhoto)
        {
            var x = isPhoto ? UnityEngine.Random.Range(-100f, 100f) : UnityEngine.Random.Range(150f, 400f) * (CCRandom.Bool ? 1f : -1f);
            return new Vector3(x, UnityEngine.Random.Range(100f, 250f), 0f);
        }

        public GameInstaFilterType getRandomFilterType()
        {
            return FilterDataDic.Keys.ToList().GetRandomItem();
        }

        /// <summary>
        /// A spot inside the photo (its parent's local space) for a sticker added by a tap.
        /// </summary>
        public Vector3 getRandomStickerPostion()
        {
            return new Vector3(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-110f, 110f), 0f);
        }

        /// <summary>
        /// Puts the stickers on the photo under the parent; without infos, one to three random ones.
        /// </summary>
        public void CreateStickers(Transform parent, List<ContestStickerSaveInfo> infos)
        {
            infos = infos ?? Enumerable.Range(0, UnityEngine.Random.Range(1, 4)).Select(i => new ContestStickerSaveInfo
            {
                fileName = stickerFileNames.GetRandomItem(), postion = getRandomStickerPostion(), size = Vector2.one * 100f, rotation = new Vector3(0f, 0f, UnityEngine.Random.Range(-30f, 30f)),
            }).ToList();
            foreach (var info in infos)
            {
                var sticker = new GameObject(info.fileName, typeof(RectTransform)).AddComponent<Image>();
                sticker.transform.SetParent(parent, false);
                sticker.sprite = Resources.Load<Sprite>("Stickers/" + info.fileName);
                sticker.rectTransform.sizeDelta = info.size;
                sticker.transform.localPosition = info.postion;
                sticker.transform.localEulerAngles = info.rotation;
            }
        }

        /// <summary>
        /// Keeps the photo of a VIP contest, whose result may be shown in a later run.
        /// </summary>
        public void SaveVIPPhoto(Texture2D photo)
        {
            CCShot.SaveTexture(VipPhotoFile, photo);
        }

        /// <summary>
        /// A new texture of the saved VIP photo; null when there is none.
        /// </summary>
        public Texture2D vipPhotoTexture2D
        {
            get
            {
                var path = Path.Combine(Application.persistentDataPath, VipPhotoFile);
                if (!File.Exists(path))
                {
                    return null;
                }
                var photo = new Texture2D(2, 2);
                photo.LoadImage(File.ReadAllBytes(path));
                return photo;
            }
        }
    }
}
