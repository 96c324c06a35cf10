/*
 * Holds game-wide lookups and helpers: a reference screen size, static scene-entry state, role
 * config IDs, a scene-to-store-product table and the rule for whether a scene is locked. Init
 * fills the role tables. The scene-to-store table is built lazily on the first GetSceneStoreID
 * call from the injected record model's GP type, so that call needs injection to have happened.
 * IsSceneLock asks the injected store control whether a product is bought, and for the personal
 * stylist scene it falls back to a timer. Static helpers turn scene IDs and coin amounts into
 * label strings.
 */
namespace Game
{
	using ZenmeNia;
	using System.Collections.Generic;
	using TabTale;
	using UnityEngine;

    public class GameGlobalData : TallenorGlobalData
	{
		public const float SCREEN_STANDARD_HEIGHT = 768.0f;
		/// <summary>
		/// Computed once, when the class is first initialised, from the screen size at that moment.
		/// The aspect ratio is kept at a fixed height of 768: for example, a 2048x1536 screen gives
		/// 768 * 2048 / 1536 = 1024. Later resolution changes do not update it.
		/// </summary>
		public static float SCREEN_STANDARD_WIDTH = SCREEN_STANDARD_HEIGHT * Screen.width / Screen.height; // remain same ratio
		public static SceneEntryFrom m_CurSceneEntryFrom = SceneEntryFrom.From_Other;

		public static SceneProgressType m_CurProgressType = SceneProgressType.Progress_2;

		public static SceneEntryFrom m_SpecialSceneEntryFrom = SceneEntryFrom.None;

		public AsideControl asideControl = null;
		public bool canRotate = true;

		public int ShowRVCount = 0;
		public string RVConfigPopupAssetPath = "DebugSkipRVPopup";
		public bool isShowedMapVIPAside = false;

		protected override void Init()
		{
			base.Init();
			InitPlayer();
			InitStoreData();
		}

		Dictionary<GameRoleID, string> m_RoleIDDic;
		List<Pair<GameRoleID, string>> m_MainRoleNames;
		public string GetRoleConfigID(GameRoleID roleId)
		{
			// An unconfigured role only logs an error. The method still goes on to the lookup
			// below and does not return early.
			if (!m_RoleIDDic.ContainsKey(roleId))
			{
				UnityEngine.Debug.LogErrorFormat("{0}->GetRoleConfigID: role id [{1}] NOT configured! ", GetType().Name, roleId);
			}

			return m_RoleIDDic.GetValue(roleId);
		}
		public List<Pair<GameRoleID, string>> MainRoleNames
		{
			get { return m_MainRoleNames; }
		}

		void InitPlayer()
		{
            // Dictionary.Add throws on a duplicate key, so each role ID may appear only once here.
            m_RoleIDDic = new Dictionary<GameRoleID, string>();
            m_RoleIDDic.Add(GameRoleID.Tallenor, "tallenor");
            m_RoleIDDic.Add(GameRoleID.Stylist, "stylist");
            m_RoleIDDic.Add(GameRoleID.Prop_01, "prop_01");
            m_RoleIDDic.Add(GameRoleID.Prop_02, "prop_02");
            m_RoleIDDic.Add(GameRoleID.Prop_03, "prop_03");
            m_RoleIDDic.Add(GameRoleID.Prop_04, "prop_04");
            m_RoleIDDic.Add(GameRoleID.Prop_05, "prop_05");
            m_RoleIDDic.Add(GameRoleID.Contest_guide, "contest_guide");

            m_MainRoleNames = new List<Pair<GameRoleID, string>>();
            m_MainRoleNames.Add(new Pair<GameRoleID, string>(GameRoleID.Tallenor, "Tallenor"));
        }
		[Inject]
		public TallenorStoreControl StoreControl { get; set; }
		[Inject]
		public GameGLDControl gldControl { get; set; }

		[Inject]
		public TallenorGlobalRecordModel globalRecordModel { get; set; }

		void InitStoreData()
        {
        }

		Dictionary<TallenorSceneID, TallenorStoreID> m_SceneStoreData;
		/// <summary>
		/// Runs once per instance and caches its result. The GP type is read at that first call, so
		/// a later change to CurGPType does not rebuild the table.
		/// </summary>
		void InitSceneStoreData()
		{
			m_SceneStoreData = new Dictionary<TallenorSceneID, TallenorStoreID>();
			// Test_B maps only PersonalStylist; other scenes there return TallenorStoreID.None.
			switch (globalRecordModel.CurGPType)
			{
				case GPType.Test_A:
					m_SceneStoreData.Add(TallenorSceneID.Hairsalon, TallenorStoreID.HairSalon_A);
					m_SceneStoreData.Add(TallenorSceneID.DressupMove, TallenorStoreID.MoveitDU_A);
					m_SceneStoreData.Add(TallenorSceneID.DressupSwagger, TallenorStoreID.SwaggersDU_A);
					m_SceneStoreData.Add(TallenorSceneID.DressupDivine, TallenorStoreID.DivineDU_A);
					m_SceneStoreData.Add(TallenorSceneID.PersonalStylist, TallenorStoreID.Stylist_A);
					break;
				case GPType.Test_B:
					m_SceneStoreData.Add(TallenorSceneID.PersonalStylist, TallenorStoreID.FullVersion_B);
					break;
				default:
					m_SceneStoreData.Add(TallenorSceneID.Hairsalon, TallenorStoreID.HairSalon);
					m_SceneStoreData.Add(TallenorSceneID.DressupMove, TallenorStoreID.MoveitDU);
					m_SceneStoreData.Add(TallenorSceneID.DressupSwagger, TallenorStoreID.SwaggersDU);
					m_SceneStoreData.Add(TallenorSceneID.DressupDivine, TallenorStoreID.DivineDU);
					m_SceneStoreData.Add(TallenorSceneID.PersonalStylist, TallenorStoreID.Stylist);
					break;
			}
		}

		public TallenorStoreID GetSceneStoreID(TallenorSceneID sceneID)
		{
			// Lazy build on first use, which keeps the read of globalRecordModel out of Init.
			if (m_SceneStoreData == null)
			{
				InitSceneStoreData();
			}
			if (m_SceneStoreData.ContainsKey(sceneID))
            {
				return m_SceneStoreData[sceneID];
			}
			// Any scene not in the table for the current GP type maps to None. In Test_B, every
			// scene except PersonalStylist does.
			return TallenorStoreID.None;
		}

		public bool IsPurchased(TallenorStoreID storeID)
		{
			return StoreControl.IsPurchased(storeID);
		}

		/// <summary>
		/// Any scene that is not listed for the current GP type is reported as unlocked (false).
		/// Paid scenes are locked until their product is bought. PersonalStylist is unlocked either
		/// by its purchase or, failing that, once its timer target is reached.
		/// </summary>
		public bool IsSceneLock(TallenorSceneID pSceneID)
		{
			var result = false;
			switch (globalRecordModel.CurGPType)
			{
				case GPType.Test_A:
					switch (pSceneID)
					{
						case TallenorSceneID.Hairsalon:
							result = !IsPurchased(TallenorStoreID.HairSalon_A);
							break;
						case TallenorSceneID.DressupDivine:
							result = !IsPurchased(TallenorStoreID.DivineDU_A);
							break;
						case TallenorSceneID.DressupMove:
							result = !IsPurchased(TallenorStoreID.MoveitDU_A);
							break;
						case TallenorSceneID.DressupSwagger:
							result = !IsPurchased(TallenorStoreID.SwaggersDU_A);
							break;
						case TallenorSceneID.PersonalStylist:
							if (IsPurchased(TallenorStoreID.Stylist_A))
							{
								result = false;
							}
							else
							{
								// Not bought: the scene stays locked only while the
								// PersonalStylist timer has not reached its target.
								result = !gldControl.TimerUnit.GetTimerData(GameGLDTimerID.PersonalStylist).IsTargetReached;
							}
							break;
					}
					break;
				// In Test_B only PersonalStylist can be locked, and it is unlocked by the
				// full-version product.
				case GPType.Test_B:
					if (pSceneID == TallenorSceneID.PersonalStylist)
					{
						if (IsPurchased(TallenorStoreID.FullVersion_B))
						{
							result = false;
						}
						else
						{
							result = !gldControl.TimerUnit.GetTimerData(GameGLDTimerID.PersonalStylist).IsTargetReached;
						} 
					}
					break;
				default:
					switch (pSceneID)
					{
						case TallenorSceneID.Hairsalon:
							result = !IsPurchased(TallenorStoreID.HairSalon);
							break;
						case TallenorSceneID.DressupDivine:
							result = !IsPurchased(TallenorStoreID.DivineDU);
							break;
						case TallenorSceneID.DressupMove:
							result = !IsPurchased(TallenorStoreID.MoveitDU);
							break;
						case TallenorSceneID.DressupSwagger:
							result = !IsPurchased(TallenorStoreID.SwaggersDU);
							break;
						case TallenorSceneID.PersonalStylist:
							if (IsPurchased(TallenorStoreID.Stylist))
							{
								result = false;
							}
							else
							{
								result = !gldControl.TimerUnit.GetTimerData(GameGLDTimerID.PersonalStylist).IsTargetReached;
							}
							break;
					}
					break;
			}
			return result;
		}

		public override bool IsDebugMode
		{
			get { return false; }
		}

		public override void ClearRvRelease()
		{
			base.ClearRvRelease();
			// After the base reset, this also drops temporary dress unlocks and stored button
			// states.
			TallenorRoot.GetInstance<TallenorDressStateModel>().ClearTempUnlockFlags();
			ButtonStateData.Instance.Clear();
		}

		/// <summary>
		/// Maps a scene ID to its label string. Any scene not listed, including None, falls to
		/// "Cover Page".
		/// </summary>
		public static string GetFlurrySceneName(TallenorSceneID sceneID)
		{
			string name = "Map";
			switch (sceneID)
			{
				case TallenorSceneID.Contest:
					name = "Contest";
					break;
				case TallenorSceneID.Makeup:
					name = "MakeUp";
					break;
				case TallenorSceneID.PersonalStylist:
					name = "Personal Stylist";
					break;
				case TallenorSceneID.Map:
					name = "Map";
					break;
				case TallenorSceneID.Hairsalon:
					name = "Hair";
					break;
				case TallenorSceneID.DressupUrban:
					name = "DU_UrbanGirlz";
					break;
				case TallenorSceneID.DressupSwagger:
					name = "DU_Swaggers";
					break;
				case TallenorSceneID.DressupParty:
					name = "DU_PartyHard";
					break;
				case TallenorSceneID.DressupDivine:
					name = "DU_Divine";
					break;
				case TallenorSceneID.DressupPetal:
					name = "DU_Petals";
					break;
				case TallenorSceneID.DressupMove:
					name = "DU_MoveIt";
					break;
				default:
					name = "Cover Page";
					break;
			}
			return name;
		}

		/// <summary>
		/// For example, back Map, current Hairsalon and locked gives "Map_Hair_locked". If back is
		/// None or equal to the current scene, the result is just "Hair_locked".
		/// </summary>
		public static string GetSceneNameLock(TallenorSceneID backSceneID, TallenorSceneID curSceneID, bool isLock)
		{
			string name = GetFlurrySceneName(curSceneID) + (isLock ? "_locked" : "_unlocked");
			if (backSceneID != TallenorSceneID.None && backSceneID != curSceneID)
			{
				name = GetFlurrySceneName(backSceneID) + "_" + name;
			}
			return name;
		}

		public static string GetSceneStateName(TallenorSceneID ID, bool isLock)
		{
			return GetFlurrySceneName(ID) + (isLock ? "_locked" : "_unlocked");
		}

		/// <summary>
		/// Buckets a coin amount into 50-coin bands, capped at 500 bands. Any amount up to 50,
		/// including zero or negative amounts, gives "0_50". Anything above 25000 gives "25000+".
		/// </summary>
		public static string GetCoinsBallance(int coins)
		{
			int eachCoins = 50;
			int bandCount = 500;
			if (coins <= eachCoins)
			{
				return string.Format("0_{0}", eachCoins);
			}
			int max = eachCoins * bandCount;
			if (coins > max)
			{
				return string.Format("{0}+", max);
			}
			// Subtracting 1 keeps each band's top value inside that band. For example, 100 becomes
			// 99, which gives base 50 and "51_100". 120 becomes 119, which gives "101_150". 25000
			// gives "24951_25000".
			coins -= 1;
			int baseCoins = (coins / eachCoins) * eachCoins;
			return string.Format("{0}_{1}", baseCoins + 1, baseCoins + eachCoins);
		}

		public string GetCurCoinBallance()
		{
			// Uses the main role's current currency amount from the injected GLD control.
			return GetCoinsBallance(gldControl.RoleProfileUnit.MainRoleCurrencyAmount);
		}
	}
}
