using System.Collections.Generic;
using System.Linq;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The styling states a player earns a heart for; numbered from 1.
    /// </summary>
    public enum GameGLDStylingStateType
    {
        HairStyle = 1,
        Makeup,
        Dressup,
    }

    /// <summary>
    /// The styling activities offered on the map.
    /// </summary>
    public enum GameGLDStylingSceneType
    {
        Makeup,
        Hair,
        Stylist,
        Dressup,
    }

    public enum GameGLDStylingSceneAvailableState
    {
        Unknown,
        Available,
        Highlight,
        Lock,
    }

    /// <summary>
    /// What the player did that improves the place in the next contest.
    /// </summary>
    public enum GameGLDContestPlaceChanceType
    {
        WinMiniGame,
        UsingSticker,
        UsingPersonalStylist,
        UsingRV,
        UsingIAP,
        ChangeStylingItem,
    }

    /// <summary>
    /// One styling state: changed once the player has styled it; new-changed until the map has
    /// shown its heart.
    /// </summary>
    public class GameGLDStylingState
    {
        public bool Changed { get; set; }
        public bool NewChanged { get; set; }
        public string ItemId { get; set; }
    }

    /// <summary>
    /// The persisted part of the state unit.
    /// </summary>
    public class GameGLDStylingStateData
    {
        public Dictionary<GameGLDStylingStateType, GameGLDStylingState> StylingStates { get; set; } = new Dictionary<GameGLDStylingStateType, GameGLDStylingState>();
        public List<GameGLDContestPlaceChanceType> ContestPlaceChances { get; set; } = new List<GameGLDContestPlaceChanceType>();
        public List<TallenorSceneID> NewRewardDressScenes { get; set; } = new List<TallenorSceneID>();
        public List<string> NewRewardDressItems { get; set; } = new List<string>();
    }

    /// <summary>
    /// The player's styling states and their hearts and bonuses, the availability of the map's
    /// styling activities, the dress scenes and items newly won, and the contest place chances;
    /// kept in GameGLDStateModel.
    /// </summary>
    public class GameGLDStateUnit
    {
        /// <summary>
        /// The contest bonus each styling state gives once changed.
        /// </summary>
        private static readonly Dictionary<GameGLDStylingStateType, float> s_BonusRatios = new Dictionary<GameGLDStylingStateType, float>
        {
            { GameGLDStylingStateType.HairStyle, 0.1f },
            { GameGLDStylingStateType.Makeup, 0.1f },
            { GameGLDStylingStateType.Dressup, 0.2f },
        };

        /// <summary>
        /// The scene each activity enters (Dressup opens its free party scene first) and the
        /// states it styles.
        /// </summary>
        private static readonly Dictionary<GameGLDStylingSceneType, Pair<TallenorSceneID, GameGLDStylingStateType[]>> s_SceneStates = new Dictionary<GameGLDStylingSceneType, Pair<TallenorSceneID, GameGLDStylingStateType[]>>
        {
            { GameGLDStylingSceneType.Makeup, new Pair<TallenorSceneID, GameGLDStylingStateType[]>(TallenorSceneID.Makeup, new[] { GameGLDStylingStateType.Makeup }) },
            { GameGLDStylingSceneType.Hair, new Pair<TallenorSceneID, GameGLDStylingStateType[]>(TallenorSceneID.Hairsalon, new[] { GameGLDStylingStateType.HairStyle }) },
            { GameGLDStylingSceneType.Stylist, new Pair<TallenorSceneID, GameGLDStylingStateType[]>(TallenorSceneID.PersonalStylist, new[] { GameGLDStylingStateType.Dressup, GameGLDStylingStateType.HairStyle }) },
            { GameGLDStylingSceneType.Dressup, new Pair<TallenorSceneID, GameGLDStylingStateType[]>(TallenorSceneID.DressupParty, new[] { GameGLDStylingStateType.Dressup }) },
        };

        private readonly GameGLDStateModel m_StateModel;

        public GameGLDStateUnit(GameGLDStateModel stateModel)
        {
            m_StateModel = stateModel;
        }

        private GameGLDStylingStateData Data
        {
            get { return m_StateModel.StylingState; }
        }

        private GameGLDStylingState GetState(GameGLDStylingStateType type)
        {
            GameGLDStylingState state;
            if (!Data.StylingStates.TryGetValue(type, out state))
            {
                state = new GameGLDStylingState();
                Data.StylingStates.Add(type, state);
            }
            return state;
        }

        private void Save(bool save)
        {
            if (save)
            {
                m_StateModel.Save();
            }
        }

        /// <summary>
        /// Records that the player styled the state (with the item, when one is given); the first
        /// change also marks it new-changed, so the map flies its heart once.
        /// </summary>
        public void UpdateStylingState(GameGLDStylingStateType type, string itemId = "", bool save = false)
        {
            var state = GetState(type);
            if (!state.Changed)
            {
                state.Changed = true;
                state.NewChanged = true;
            }
            if (!string.IsNullOrEmpty(itemId))
            {
                state.ItemId = itemId;
            }
            Save(save);
        }

        public bool IsStylingStateChanged(GameGLDStylingStateType type)
        {
            return GetState(type).Changed;
        }

        public bool IsStylingStateNewChanged(GameGLDStylingStateType type)
        {
            return GetState(type).NewChanged;
        }

        public void ClearStylingStateNewChangeFlag(GameGLDStylingStateType type)
        {
            GetState(type).NewChanged = false;
            Save(true);
        }

        public bool HasNewChangedStylingState
        {
            get { return Data.StylingStates.Values.Any(state => state.NewChanged); }
        }

        public float GetStylingStateBonusRatio(GameGLDStylingStateType type)
        {
            return s_BonusRatios.GetValue(type);
        }

        /// <summary>
        /// First: the hearts (the changed states, or every state when unchanged ones are
        /// included); Second: the sum of their bonus ratios.
        /// </summary>
        public Pair<int, float> GetStylingStateTotalBonusData(bool includeUnchanged)
        {
            var types = s_BonusRatios.Keys.Where(type => includeUnchanged || IsStylingStateChanged(type)).ToList();
            return new Pair<int, float>(types.Count, types.Sum(type => s_BonusRatios[type]));
        }

        /// <summary>
        /// Lock while the activity's scene is locked; else Highlight while a heart is still to be
        /// earned there (or, for dress-up, a new dress scene was won); else Available.
        /// </summary>
        public GameGLDStylingSceneAvailableState GetStylingSceneAvailableState(GameGLDStylingSceneType sceneType)
        {
            var sceneStates = s_SceneStates.GetValue(sceneType);
            if (sceneStates == null)
            {
                return GameGLDStylingSceneAvailableState.Unknown;
            }
            if (TallenorRoot.GetInstance<GameGlobalData>().IsSceneLock(sceneStates.First))
            {
                return GameGLDStylingSceneAvailableState.Lock;
            }
            if (sceneStates.Second.Any(type => !IsStylingStateChanged(type))
                || (sceneType == GameGLDStylingSceneType.Dressup && Data.NewRewardDressScenes.Count > 0))
            {
                return GameGLDStylingSceneAvailableState.Highlight;
            }
            return GameGLDStylingSceneAvailableState.Available;
        }

        public bool IsNewRewardDressScene(TallenorSceneID sceneId)
        {
            return Data.NewRewardDressScenes.Contains(sceneId);
        }

        public void RemoveNewRewardDressScene(TallenorSceneID sceneId)
        {
            if (Data.NewRewardDressScenes.Remove(sceneId))
            {
                Save(true);
            }
        }

        public bool IsNewRewardDressItem(string itemId)
        {
            return Data.NewRewardDressItems.Contains(itemId);
        }

        /// <summary>
        /// Marks a dress item won as new, with the dress-up scene of the theme that sells it.
        /// </summary>
        public void AddNewRewardDressItem(string itemId, string themeKey)
        {
            Data.NewRewardDressItems.Add(itemId);
            var dressupData = new TallenorDressupData();
            foreach (TallenorSceneID sceneId in System.Enum.GetValues(typeof(TallenorSceneID)))
            {
                if (dressupData.GetSceneID(sceneId) == themeKey && !Data.NewRewardDressScenes.Contains(sceneId))
                {
                    Data.NewRewardDressScenes.Add(sceneId);
                }
            }
            Save(true);
        }

        public void RemoveNewRewardDressItem(string itemId)
        {
            if (Data.NewRewardDressItems.Remove(itemId))
            {
                Save(true);
            }
        }

        /// <summary>
        /// Records that the player did what improves the next contest place (once per type).
        /// </summary>
        public void UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType type, bool save = false)
        {
            if (!Data.ContestPlaceChances.Contains(type))
            {
                Data.ContestPlaceChances.Add(type);
            }
            Save(save);
        }
    }
}
