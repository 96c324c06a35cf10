/*
 * Passes pointer positions to the water items found among its children at Start. Foam is shown on
 * at most the first item that accepts it, while foam clearing, drop adding, shake stopping and
 * water clearing go to every item. When an item reports its water cleared, the same index is
 * hidden on the role control's head water.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class HairsalonWaterControl : MonoBehaviour
{
	private List<HairsalonWaterItem>	m_ItemList;

	private HairSalonRoleControl m_RoleControl;

	


	public int Count
	{
		get { return m_ItemList.Count;}
	}
	
	void Start()
	{
		m_ItemList = new List<HairsalonWaterItem>();
		m_ItemList.AddRange(GetComponentsInChildren<HairsalonWaterItem>());
		// HeadWater on this parent is set only after AddMoveWater, which must have run before
		// water is cleared.
		m_RoleControl = GetComponentInParent<HairSalonRoleControl>();
	}
	
	

	public bool ShowPao(Vector3 positon,int shampooId,Action onShow)
	{
		foreach (var item in m_ItemList)
		{
			var hit = item.ShowPaoHit(positon,shampooId,onShow);
			if (hit)
			{
				// Stopping at the first hit puts foam on one item per call.
				return true;
			}
		}
		return false;
	}

	public void RemovePao(Vector3 positon,Action onClear)
	{
		foreach (var item in m_ItemList)
		{
			item.ClearPaoHit(positon,onClear);
		}
	}

	public void AddDropWater()
	{
		foreach (var item in m_ItemList)
		{
			item.AddDropWater();
		}
	}
	
	public void StopWaterShake()
	{
		foreach (var item in m_ItemList)
		{
			item.StopWaterShake();
		}
	}
	
	public void RemoveDropWater(Vector3 positon,Action onClear)
	{
		foreach (var item in m_ItemList)
		{
			int remove_index;
			item.ClearWaterHit(positon,out remove_index,onClear);
			// -1 means this item cleared nothing on this call.
			if (remove_index != -1)
			{
				m_RoleControl.HeadWater.HideByIndex(remove_index);
			}
		}
	}
	
}
