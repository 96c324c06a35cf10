/*
 * Button that calls OnClickAction on click, and does nothing while it is null.
 */
using UnityEngine;
using ZenmeNia;
using System;

public class RankProfileButton : TallenorUINormalButton
{
	public Action OnClickAction;


	protected override void OnClick()
	{
		if(OnClickAction != null)
		{
			OnClickAction();
		}
	}
}
