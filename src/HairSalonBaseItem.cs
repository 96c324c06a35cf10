/*
 * Base for draggable salon items: it adds an injected role control whose current role is cached at
 * Start, a drag-enable flag, and a guide reference.
 */
using ZenmeNia;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HairSalonBaseItem : TallenorUIDragButton
{
    [Inject]
    public TallenorRoleControl roleControl { get; set; }

	public RectTransform Trigger;
	[SerializeField]
	protected bool m_EnableDrag = true;
	protected float dragRoatationZ;
	protected bool m_Finished = false;
	protected TallenorRoleEntity m_Role;
	protected HairsalonGuideControl m_GuideControl;

	protected override void Start()
	{
		base.Start();
		m_Role = roleControl.CurRole;
    }
	public bool enableDrag
	{
		get {return m_EnableDrag;}
		set {m_EnableDrag = value;}
	}

	/// <summary>
	/// Called from the all-item view's Start for each child item, including inactive ones.
	/// </summary>
	public void SetGuide(HairsalonGuideControl guide)
	{
		m_GuideControl = guide;
	}
}
