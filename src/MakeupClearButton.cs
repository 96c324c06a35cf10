/*
 * Clear button in the makeup list that, when dragged over the character, clears one makeup
 * category. SetData fixes the category and maps it to a region tag. Drag start finds the scene
 * manager and starts the camera and character animation. Each default-type drag move tests whether
 * the pointer touches a collider with that tag and dispatches a clear signal, and drag end stops
 * the guide and the animation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using ZenmeNia;

public class MakeupClearButton : ZenmeNia.TallenorScrollDragButton
{

	MakeupClearTag m_ClearTag;
    TallenorMakeupCategory CurCategory;
    Game.GameMakeupFaceAndEyeSceneManage manager = null;
    public static MakeupClearButton CreateClearButton(Transform parent)
	{
		return TallenorLoad.InstantiateOrCreate<MakeupClearButton>("prefabs/makeup_item_clear",parent,TallenorLoad.TransStayOption.Non);
	}

    public void SetData(TallenorMakeupCategory category)
    {
        CurCategory = category;
        InitTag(category);
    }

	protected void InitTag(TallenorMakeupCategory category)
	{
		// Eyebrow, Eyecolor, Eyelash, Eyeline and Eyeshadow share the Eye tag, Lipgloss and
		// Lipstick share Mouth, and any category not listed falls to face.
		switch (category) {
		case TallenorMakeupCategory.Cheek:
			m_ClearTag = MakeupClearTag.Cheek;
			break;
		case TallenorMakeupCategory.Eyebrow:
		case TallenorMakeupCategory.Eyecolor:
		case TallenorMakeupCategory.Eyelash:
		case TallenorMakeupCategory.Eyeline:
		case TallenorMakeupCategory.Eyeshadow:
			m_ClearTag = MakeupClearTag.Eye;
			break;
		case TallenorMakeupCategory.Lipgloss:
		case TallenorMakeupCategory.Lipstick:
			m_ClearTag = MakeupClearTag.Mouth;
			break;
		default:
			m_ClearTag = MakeupClearTag.face;
			break;
			
		}
	}
	[Inject]
	public MakeupClearSignal makeupClearSignal { get; set; }
    protected override void OnStartDarg()
    {
        base.OnStartDarg();
        // Found once per button and cached. The calls after it assume such a manager exists in the
        // scene.
        if(manager==null)
        {
            manager = FindObjectOfType<Game.GameMakeupFaceAndEyeSceneManage>();
        }
        manager.CameraCharacter(true);
        manager.PlayCharacterAnimation(CurCategory, true);
    }
    protected override void OnCCDragMove(PointerEventData eventData)
    {
        base.OnCCDragMove(eventData);
        if (CurMoveType != m_DefaultDragType) return;
        // Fires on every move event while the pointer is over a matching collider, so one drag can
        // dispatch many clear signals.
        if(MakeupClearTool.IsTouchCollider(m_ClearTag)) makeupClearSignal.Dispatch(CurCategory);
        
    }

    protected override void OnCCDragEnd(PointerEventData eventData)
    {
        base.OnCCDragEnd(eventData);
        // Guarded because the manager is only looked up in OnStartDarg.
        if (manager != null)
        {
            manager.StopGuide();
            manager.PlayCharacterAnimation(CurCategory, false);
        }
        // Assumes a MakeupNewControl on this object or a parent, and sets its one field at each
        // drag end.
        GetComponentInParent<MakeupNewControl>().one = true;
        
    }
}
