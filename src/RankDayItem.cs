/*
 * Shows one day slot of a daily gift row. Start writes its localized label using m_DayIndex, and
 * each SetState method swaps the slot image to one of three sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

public class RankDayItem : MonoBehaviour
{

	[SerializeField]
	Image m_Day;
	[SerializeField]
	int m_DayIndex;

	void Start()
	{
		GetComponentInChildren<Text>().text = string.Format(ZenmeNia.GameLocalization.Get("txt_dailybonus_day"), m_DayIndex);
	}

	public int index
	{
		get
		{
			return m_DayIndex;
		}
	}

	public void SetStateFinished()
	{
		TallenorSprite.SetSprite(m_Day, "gift/day1", false);
	}

	public void SetStateToday()
	{
		TallenorSprite.SetSprite(m_Day, "gift/day2", false);
	}

	public void SetStateDisable()
	{
		TallenorSprite.SetSprite(m_Day, "gift/day3", false);
	}


}
