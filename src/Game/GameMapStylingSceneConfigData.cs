/*
 * Describes what a styling-scene button on the map opens. A shared base holds the scene type and
 * two flags that default to false. The single-scene form adds one scene id. The multi-scene form
 * adds popup and item asset paths with a list of item entries, each giving a scene id, icon path,
 * popup position and optional store id.
 */
using ZenmeNia;
using UnityEngine;

namespace Game
{
	// base data
	public abstract class GameMapStylingSceneConfigData
	{
		public GameMapStylingSceneConfigData(GameGLDStylingSceneType sceneType)
		{
			SceneType = sceneType;
			ShouldUpdateStateContinuously = false;
			HideMessageWhenAvailable = false;
		}

		/// <summary>
		/// Set only in the constructor; GameMapConfigData uses it as the dictionary key.
		/// </summary>
		public GameGLDStylingSceneType SceneType { get; private set; }

		public bool ShouldUpdateStateContinuously { get; set; }

		public bool HideMessageWhenAvailable { get; set; }
	}

	// single scene data
	public class GameMapStylingSingleSceneConfigData : GameMapStylingSceneConfigData
	{
		public GameMapStylingSingleSceneConfigData(GameGLDStylingSceneType sceneType, 
			TallenorSceneID sceneId) : base(sceneType)
		{
			SceneId = sceneId;
		}

		public TallenorSceneID SceneId { get; private set; }
	}

	// multi scene data
	public class GameMapStylingMultiSceneConfigData : GameMapStylingSceneConfigData
	{
		public GameMapStylingMultiSceneConfigData(GameGLDStylingSceneType sceneType, 
			string popupPath, string itemPath, GameMapStylingMultiSceneItemConfigData[] itemDatas) : base(sceneType)
		{
			PopupAssetPath = popupPath;
			ItemAssetPath = itemPath;
			// The array is stored as passed, not copied, so later writes to that array show
			// through this property.
			ItemConfigDatas = itemDatas;
		}

		public string PopupAssetPath { get; private set; }
		public string ItemAssetPath { get; private set; }
		public GameMapStylingMultiSceneItemConfigData[] ItemConfigDatas { get; private set; }
	}

	// multi scene item data
	public class GameMapStylingMultiSceneItemConfigData
	{
		public GameMapStylingMultiSceneItemConfigData(TallenorSceneID sceneId, 
			string iconPath, Vector3 pos, TallenorStoreID storeId = TallenorStoreID.None)
		{
			SceneId = sceneId;
			IconAssetPath = iconPath;
			PositionInPopup = pos;
			StoreId = storeId;
		}

		public TallenorSceneID SceneId { get; private set; }
		public string IconAssetPath { get; private set; }
		public Vector3 PositionInPopup { get; private set; }
		public TallenorStoreID StoreId { get; private set; }
	}
}
