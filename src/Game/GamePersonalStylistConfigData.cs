/*
 * Builds a fixed lookup from scene element ID to the animation setup of each element in the
 * personal stylist scene, and serves idle, pose and special animations from it. The config
 * constructor fills the table once. The two characters, the bag and the curtain are built inline,
 * while the five prop entries are fetched from a prop config object that the config also keeps and
 * exposes through PropData. Each element object keeps its own idle countdown, so repeated
 * GetNextAnimData calls on one element cycle between random idle clips and an occasional random
 * pose. Special animations are looked up by animation ID and are never picked at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
	public class GamePersonalStylistConfigData
	{
		public const string Effect_LikeDress = "effect/effect_personal_dress_like";

		/// <summary>
		/// Static, so the flag is shared by all instances and is not reset by the constructor.
		/// </summary>
		public static bool EnterFromFirstFlow = false;

		/// <summary>
		/// Filled only in InitElementDatas; Dictionary.Add throws on a repeated key, so every
		/// element ID, props included, may appear only once.
		/// </summary>
		private Dictionary<GamePersonalStylistSceneElementID, GamePersonalStylistSceneElementData> m_ElementDataDic;
		
		private GamePersonalStylistPropConfigData m_PropConfigData;
		public GamePersonalStylistPropConfigData PropData
		{
			get { return m_PropConfigData; }
		}

		/// <summary>
		/// Everything is built eagerly here, so GetElementData and PropData are ready as soon as
		/// the object exists.
		/// </summary>
		public GamePersonalStylistConfigData()
		{
			InitElementDatas();
		}

		private void InitElementDatas()
		{
			m_ElementDataDic = new Dictionary<GamePersonalStylistSceneElementID, GamePersonalStylistSceneElementData>();

			GamePersonalStylistSceneElementData elementData = null;

			//小乐
			elementData = new GamePersonalStylistSceneElementData(GamePersonalStylistSceneElementID.Tallenor, "tallenor");
			
			// A single idle clip, so every idle pick for this element is standby; the three poses
			// below are what break up the idle run.
			elementData.AddIdleAnimData(new CCAnimationData("standby"));
			
			elementData.AddPoseAnimData(new CCAnimationData("basic_pose01", GameAudioData.player_pose_01));
			elementData.AddPoseAnimData(new CCAnimationData("basic_pose02", GameAudioData.player_pose_02));
			elementData.AddPoseAnimData(new CCAnimationData("basic_pose03", GameAudioData.player_pose_03));

			// Walk is the only entry given WrapMode.Loop, so it repeats rather than stopping at
			// its end.
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_Walk, new CCAnimationData("walk2", string.Empty, WrapMode.Loop));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_TryingIn, new CCAnimationData("trying_in", GameAudioData.player_trying01));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_Trying, new CCAnimationData("trying"));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_TryingYes, new CCAnimationData("trying_yes", GameAudioData.player_trying02));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_TryingNo, new CCAnimationData("trying_on"));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_TryingDislike, new CCAnimationData("trying_dislike"));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_Like, new CCAnimationData("congratulate01", GameAudioData.player_congratulate01));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_Dislike, new CCAnimationData("dress_nolike", GameAudioData.player_dress_nolike));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_Think, new CCAnimationData("think"));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Tallenor_ShowClothes, new CCAnimationData("dress_clothes", GameAudioData.player_dress_clothes));

			m_ElementDataDic.Add(elementData.ElementID, elementData);
			
			//Stylist
			elementData = new GamePersonalStylistSceneElementData(GamePersonalStylistSceneElementID.Stylist, "stylist");

			// Two idle clips and no poses: the idle countdown still resets when it runs out, but
			// GetNextAnimData then falls through to another random idle.
			elementData.AddIdleAnimData(new CCAnimationData("standby"));
			elementData.AddIdleAnimData(new CCAnimationData("standby1"));

			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Stylist_Pose, new CCAnimationData("pose", GameAudioData.player02_pose));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Stylist_Give, new CCAnimationData("give"));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Stylist_Praise, new CCAnimationData("praise"));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Stylist_Look, new CCAnimationData("look"));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Stylist_No, new CCAnimationData("no"));

			m_ElementDataDic.Add(elementData.ElementID, elementData);

			//Bag
			elementData = new GamePersonalStylistSceneElementData(GamePersonalStylistSceneElementID.Bag, "bag");
			
			// Bag and curtain get no idle or pose clips, so GetNextAnimData on them returns null
			// and they only play special animations.
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Bag_Give, new CCAnimationData("shoppingbag"));
			
			m_ElementDataDic.Add(elementData.ElementID, elementData);

			//Curtain
			elementData = new GamePersonalStylistSceneElementData(GamePersonalStylistSceneElementID.Curtain, "cutain");
			
			// Both curtain moves use the same lever sound.
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Curtain_Close, new CCAnimationData("close", TallenorAudioID.Stylist_Lever));
			elementData.AddSpecialAnimData(GamePersonalStylistElementAnimID.Curtain_Open, new CCAnimationData("open", TallenorAudioID.Stylist_Lever));

			m_ElementDataDic.Add(elementData.ElementID, elementData);

			//Prop
			m_PropConfigData = new GamePersonalStylistPropConfigData();

			// Each of the five prop IDs is added by hand, so a new prop needs both a prop config
			// entry and a pair of lines here.
			elementData = m_PropConfigData.GetPropData(GamePersonalStylistSceneElementID.Prop_01);
			m_ElementDataDic.Add(elementData.ElementID, elementData);

			elementData = m_PropConfigData.GetPropData(GamePersonalStylistSceneElementID.Prop_02);
			m_ElementDataDic.Add(elementData.ElementID, elementData);

			elementData = m_PropConfigData.GetPropData(GamePersonalStylistSceneElementID.Prop_03);
			m_ElementDataDic.Add(elementData.ElementID, elementData);
			
			elementData = m_PropConfigData.GetPropData(GamePersonalStylistSceneElementID.Prop_04);
			m_ElementDataDic.Add(elementData.ElementID, elementData);

			elementData = m_PropConfigData.GetPropData(GamePersonalStylistSceneElementID.Prop_05);
			m_ElementDataDic.Add(elementData.ElementID, elementData);
		}

		public GamePersonalStylistSceneElementData GetElementData(GamePersonalStylistSceneElementID elementID)
		{
			return m_ElementDataDic.GetValue(elementID);
		}
	}

	/// <summary>
	/// Holds one element's animations in three groups: idle clips picked at random, poses picked at
	/// random after an idle run, and special clips fetched by ID.
	/// </summary>
	public class GamePersonalStylistSceneElementData : ISceneAnimationData
	{
		public string ElementName { get; private set; }
		public GamePersonalStylistSceneElementID ElementID { get; private set; }

		private List<CCAnimationData> m_IdleAnimDatas = new List<CCAnimationData>();
		/// <summary>
		/// Idle clips still to play before a pose is due; set by ResetIdleAnimRepeatCount and
		/// lowered by one per idle pick.
		/// </summary>
		private int m_IdleAnimRepeatCount = 0;
		/// <summary>
		/// The integer Random.Range excludes its upper bound, so the defaults 2 and 5 give a count
		/// of 2, 3 or 4.
		/// </summary>
		private const int IDLE_ANIM_DEFAULT_REPEAT_COUNT_MIN = 2;
		private const int IDLE_ANIM_DEFAULT_REPEAT_COUNT_MAX = 5;
		private int m_IdleAnimRepeatCountMin = IDLE_ANIM_DEFAULT_REPEAT_COUNT_MIN;
		private int m_IdleAnimRepeatCountMax = IDLE_ANIM_DEFAULT_REPEAT_COUNT_MAX;
		private List<CCAnimationData> m_PoseAnimDatas = new List<CCAnimationData>();
		private Dictionary<GamePersonalStylistElementAnimID, CCAnimationData> m_SpecialAnimDatas = new Dictionary<GamePersonalStylistElementAnimID, CCAnimationData>();

		public GamePersonalStylistSceneElementData(GamePersonalStylistSceneElementID id, string name)
		{
			ElementID = id;
			ElementName = name;

			// Field initializers have already run, so this first count uses the default range.
			ResetIdleAnimRepeatCount();
		}

		public void AddIdleAnimData(CCAnimationData animData)
		{
			m_IdleAnimDatas.Add(animData);
		}

		/// <summary>
		/// Changes only the range; the running count keeps its value and the new range applies at
		/// the next reset. Max stays exclusive, and equal min and max give exactly min.
		/// </summary>
		public void SetIdleAnimRepeatCountRange(int min, int max)
		{
			m_IdleAnimRepeatCountMin = min;
			m_IdleAnimRepeatCountMax = max;
		}

		private void ResetIdleAnimRepeatCount()
		{
			m_IdleAnimRepeatCount = UnityEngine.Random.Range(m_IdleAnimRepeatCountMin, m_IdleAnimRepeatCountMax);
		}

		public void AddPoseAnimData(CCAnimationData animData)
		{
			m_PoseAnimDatas.Add(animData);
		}
		
		/// <summary>
		/// A repeated animation ID is ignored, so the first registration wins and Dictionary.Add
		/// never throws here.
		/// </summary>
		public void AddSpecialAnimData(GamePersonalStylistElementAnimID animId, CCAnimationData animData)
		{
			if (m_SpecialAnimDatas.ContainsKey(animId))
			{
				return;
			}

			m_SpecialAnimDatas.Add(animId, animData);
		}
		
		public CCAnimationData GetSpecialAnimData(GamePersonalStylistElementAnimID animId)
		{
			return m_SpecialAnimDatas.GetValue(animId);
		}

		/// <summary>
		/// Trace with a count of 3 and poses present: three calls return random idles and bring the
		/// count to 0; the fourth resets the count and returns a random pose without decrementing.
		/// With no poses, the reset happens and the idle branch runs in the same call.
		/// </summary>
		public CCAnimationData GetNextAnimData()
		{
			if (m_IdleAnimRepeatCount <= 0)
			{
				// reset IdleAnimRepeatCount
				ResetIdleAnimRepeatCount();

				if (m_PoseAnimDatas.Count > 0)
				{
					// get Idle Pose AnimateData randomly
					int randomIndex = UnityEngine.Random.Range(0, m_PoseAnimDatas.Count);
					
					return m_PoseAnimDatas[randomIndex];
				}
			}

			if (m_IdleAnimDatas.Count > 0)
			{
				m_IdleAnimRepeatCount --;
				
				// get Idle AnimateData randomly
				int randomIndex = UnityEngine.Random.Range(0, m_IdleAnimDatas.Count);
				
				return m_IdleAnimDatas[randomIndex];
			}

			// Reached only when there are no idle clips and no pose was returned, as for the bag
			// and the curtain.
			return null;
		}
	}

	/// <summary>
	/// Prop element that adds placement and display settings on top of the base animation lists;
	/// these are public settable properties, assigned after construction.
	/// </summary>
	public class GamePersonalStylistPropData : GamePersonalStylistSceneElementData
	{
		public GamePersonalStylistPropData(GamePersonalStylistSceneElementID id, string name)
			: base(id, name)
		{

		}

		public string AnimatorAssetPath { get; set; }
		public string BindBoneName { get; set; }

		public CCAnimationData RoleAnimData { get; set; }

		public TallenorDressItemHolder ItemHolder { get; set; }

		public string ShadowFollowTarget { get; set; }
		public Vector3 ShadowSize { get; set; }
		public bool HideInContest { get; set; }
	}
}
