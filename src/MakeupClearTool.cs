/*
 * MakeupClearColliderTag marks an object with a region tag. MakeupClearTool searches the
 * components CCCollider.GetComponents returns for Camera.main at a screen point, looking for one
 * with a given tag.
 */
using UnityEngine;
using System.Collections.Generic;

public class MakeupClearColliderTag : MonoBehaviour
{
	public MakeupClearTag tag;
}

public class MakeupClearTool : MonoBehaviour
{
	public static bool IsTouchCollider(MakeupClearTag tag)
	{
        // Uses the raw mouse position, so the test follows the pointer, not the dragged button.
        // The first match ends the search.
        List<MakeupClearColliderTag> datas = CCCollider.GetComponents<MakeupClearColliderTag>(Camera.main, Input.mousePosition);
        foreach(MakeupClearColliderTag colliderTag in datas)
        {
            if(colliderTag.tag==tag)
            {
                return true;
            }
        }
        return false;
	}
    /// <summary>
    /// 你需要自己转化正确的屏幕坐标系的位置
    /// </summary>
    public static MakeupClearColliderTag GetTouchClearTag(MakeupClearTag tag,Vector3 pos)
    {            
        // Returns the first matching component in list order, or null when none at pos carries the
        // tag.
        List<MakeupClearColliderTag> datas = CCCollider.GetComponents<MakeupClearColliderTag>(Camera.main, pos);
        foreach (MakeupClearColliderTag colliderTag in datas)
        {
            if (colliderTag.tag == tag)
            {
                return colliderTag;
            }
        }
        return null;
    }

}
