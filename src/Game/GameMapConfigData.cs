/*
 * Holds the map's fixed configuration, built once in the constructor: a table of the four styling
 * scenes keyed by scene type, and the idle and pose clips for the map character. Makeup, hair and
 * stylist each open one scene, while dressup lists six scenes shown as icons in a store popup. The
 * animation data is later handed to the player role, for example by MapStoryControl when its story
 * ends.
 */
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;

namespace Game
{
	public class GameMapConfigData
	{
		public const string PopupKey_StylingMultiScene = "popup_key_styling_multi_scene";

		public const string PopupKey_Ranking = "RankPopup";
		public const string PopupKey_DailyBonus = "DailyBonus";

        /// <summary>
        /// These are static fields, so every instance shares the same two objects. The second
        /// argument is empty here but is a resource path in Anim_Role_Say_Hi.
        /// </summary>
        public static CCAnimationData Anim_Role_Enter_Contest = new CCAnimationData("turn_back01", string.Empty, WrapMode.Once);
        public static CCAnimationData Anim_Role_Say_Hi = new CCAnimationData("pose_03", "voice/player@pose_03", WrapMode.Once);

		// styling scene
		private Dictionary<GameGLDStylingSceneType, GameMapStylingSceneConfigData> m_StylingSceneDic;
		public Dictionary<GameGLDStylingSceneType, GameMapStylingSceneConfigData> StylingSceneDic
		{ 
			get { return m_StylingSceneDic; } 
		}

		public GameMapConfigData()
		{
			InitStylingSceneDatas();
			InitAnimationData();
		}

		private void InitStylingSceneDatas()
		{
			// Dictionary.Add throws on a repeated key, so each GameGLDStylingSceneType may appear
			// only once below.
			m_StylingSceneDic = new Dictionary<GameGLDStylingSceneType, GameMapStylingSceneConfigData>();

			// makeup
			GameMapStylingSceneConfigData makeupData = null;

            makeupData = new GameMapStylingSingleSceneConfigData(GameGLDStylingSceneType.Makeup, TallenorSceneID.Makeup);

			m_StylingSceneDic.Add(makeupData.SceneType, makeupData);

			// hair
			GameMapStylingSceneConfigData hairData = null;

			hairData = new GameMapStylingSingleSceneConfigData(GameGLDStylingSceneType.Hair, TallenorSceneID.Hairsalon);

			m_StylingSceneDic.Add(hairData.SceneType, hairData);

			// stylist
			GameMapStylingSceneConfigData stylistData = null;

			stylistData = new GameMapStylingSingleSceneConfigData(GameGLDStylingSceneType.Stylist, TallenorSceneID.PersonalStylist);
			// Only the stylist entry sets these two flags; the other entries keep the false
			// defaults from the base constructor.
			stylistData.ShouldUpdateStateContinuously = true;
			stylistData.HideMessageWhenAvailable = true;

			m_StylingSceneDic.Add(stylistData.SceneType, stylistData);

			// dressup
			GameMapStylingSceneConfigData dressupData = null;

			// The popup positions form two rows of three, y 129 on top and -97 below, with x near
			// -275, 0 and 275. Three entries carry a store id and the rest use
			// TallenorStoreID.None.
			GameMapStylingMultiSceneItemConfigData[] dressupSceneItemDatas = new GameMapStylingMultiSceneItemConfigData[]
			{
				new GameMapStylingMultiSceneItemConfigData(TallenorSceneID.DressupParty, 
					"map/party_life", new Vector3(-274, 129, 0), TallenorStoreID.None),

				new GameMapStylingMultiSceneItemConfigData(TallenorSceneID.DressupMove, 
					"map/move_it", new Vector3(0, 129, 0), TallenorStoreID.MoveitDU),

				new GameMapStylingMultiSceneItemConfigData(TallenorSceneID.DressupUrban, 
					"map/urban_girlz", new Vector3(275, 129, 0), TallenorStoreID.None),

				new GameMapStylingMultiSceneItemConfigData(TallenorSceneID.DressupSwagger, 
					"map/swagger", new Vector3(-276, -97, 0), TallenorStoreID.SwaggersDU),

				new GameMapStylingMultiSceneItemConfigData(TallenorSceneID.DressupPetal, 
					"map/petals", new Vector3(-4, -97, 0), TallenorStoreID.None),

				new GameMapStylingMultiSceneItemConfigData(TallenorSceneID.DressupDivine, 
					"map/divine", new Vector3(274, -97, 0), TallenorStoreID.DivineDU)
			};

			dressupData = new GameMapStylingMultiSceneConfigData(GameGLDStylingSceneType.Dressup, 
				"map/ui_dressup_store_popup", "map/ui_dressup_store_item", dressupSceneItemDatas);

			m_StylingSceneDic.Add(dressupData.SceneType, dressupData);
		}

		// animation data
		private GameMapAnimationData m_AnimationData;
		public GameMapAnimationData AnimationData { get { return m_AnimationData; } }

		private void InitAnimationData()
		{
			// Two idle clips and four pose clips, all WrapMode.Once, feed the pose-then-idle cycle
			// of GetNextAnimData.
			m_AnimationData = new GameMapAnimationData();

			m_AnimationData.AddIdleAnimData(new CCAnimationData("standby", string.Empty, WrapMode.Once));
			m_AnimationData.AddIdleAnimData(new CCAnimationData("standby02", string.Empty, WrapMode.Once));

			m_AnimationData.AddPoseAnimData(new CCAnimationData("basic_pose02", string.Empty, WrapMode.Once));
			m_AnimationData.AddPoseAnimData(new CCAnimationData("love_pose01", string.Empty, WrapMode.Once));
			m_AnimationData.AddPoseAnimData(new CCAnimationData("love_pose02", string.Empty, WrapMode.Once));
			m_AnimationData.AddPoseAnimData(new CCAnimationData("movies_pose01", string.Empty, WrapMode.Once));
		}
	}
}
