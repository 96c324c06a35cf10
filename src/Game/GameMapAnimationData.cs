/*
 * Chooses the next clip for a character idling on the map: a random pose clip opens each cycle,
 * then a random number of random idle clips follow before the next pose. Setting IsPoseAnimEnabled
 * to false leaves only idle clips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZenmeNia;

namespace Game
{
	public class GameMapAnimationData : ISceneAnimationData
	{
		private const int IDLE_ANIM_DEFAULT_REPEAT_COUNT_MIN = 2;
		private const int IDLE_ANIM_DEFAULT_REPEAT_COUNT_MAX = 5;

		private List<CCAnimationData> m_IdleAnimDatas = new List<CCAnimationData>();
		private int m_IdleAnimRepeatCountMin = IDLE_ANIM_DEFAULT_REPEAT_COUNT_MIN;
		private int m_IdleAnimRepeatCountMax = IDLE_ANIM_DEFAULT_REPEAT_COUNT_MAX;
		/// <summary>
		/// Idle clips left before the next pose. It starts at 0, so the first call begins a new
		/// cycle.
		/// </summary>
		private int m_IdleAnimRepeatCount;
		private List<CCAnimationData> m_PoseAnimDatas = new List<CCAnimationData>();

		public GameMapAnimationData()
		{
			IsPoseAnimEnabled = true;
		}

		public void AddIdleAnimData(CCAnimationData animData)
		{
			m_IdleAnimDatas.Add(animData);
		}

		public void SetIdleAnimRepeatCountRange(int min, int max)
		{
			m_IdleAnimRepeatCountMin = min;
			m_IdleAnimRepeatCountMax = max;
		}

		private void ResetIdleAnimRepeatCount()
		{
			// Random.Range with ints excludes the max, so the defaults 2 and 5 give 2, 3 or 4 idle
			// clips per cycle.
			m_IdleAnimRepeatCount = UnityEngine.Random.Range(m_IdleAnimRepeatCountMin, m_IdleAnimRepeatCountMax);
		}

		public void AddPoseAnimData(CCAnimationData animData)
		{
			m_PoseAnimDatas.Add(animData);
		}

		public bool IsPoseAnimEnabled { get; set; }

		public CCAnimationData GetNextAnimData()
		{
			if (m_IdleAnimRepeatCount <= 0)
			{
				ResetIdleAnimRepeatCount();
				
				if (IsPoseAnimEnabled && m_PoseAnimDatas.Count > 0)
				{
					int poseAnimIndex = UnityEngine.Random.Range(0, m_PoseAnimDatas.Count);
					
					return m_PoseAnimDatas[poseAnimIndex];
				}
			}
			
			if (m_IdleAnimDatas.Count > 0)
			{
				// The pose branch above returns without decrementing, so a cycle with a count of 3
				// plays pose, idle, idle, idle.
				m_IdleAnimRepeatCount--;
				
				int idleAnimIndex = UnityEngine.Random.Range(0, m_IdleAnimDatas.Count);
				
				return m_IdleAnimDatas[idleAnimIndex];
			}
			
			return null;
		}
	}
}
