/*
 * Drag handle for a placed sticker. Pressing it selects the owning item. Moving it either follows
 * the pointer with an upward offset scaled by the handle's width, or, when isLimitRect is set,
 * moves this handle itself inside a circle of radius MAX_DIS around its parent's origin.
 */
using ZenmeNia;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game
{
	public class ContestStickerOperateDragButton : TallenorUIDragButton
	{
		public ContestStickerOperateItemView item;
		public bool isLimitRect;
		private readonly int MAX_DIS = 100;
		private readonly float OFF_DIS = 50f;
		private readonly float MIN_OFF_DIS = 35f;
		private readonly float ORIGIN_WH = 70f;

		protected override void OnButtonPress(bool press){
			base.OnButtonPress (press);
			if (press) {
				if (item != null) {
					item.isSelected = true;
				}
			}
		}

		protected override void OnCCDragMove(PointerEventData eventData) {
			if (!this.m_InDrag) {
				return;
			}
			if (!isLimitRect) {
				m_DragTrans.position = CCTool.GetScreenToUIWorldPos(eventData.position);
				// The offset scales with width: a width of 70 gives 50 and 140 gives 100. The
				// clamp keeps it at least 35, so a width of 35 gives 25, which is raised to 35.
				float offset_Y = OFF_DIS * GetComponent<RectTransform> ().sizeDelta.x / ORIGIN_WH;
				offset_Y = Mathf.Clamp (offset_Y, MIN_OFF_DIS, offset_Y);
				m_DragTrans.transform.AddLocal_Y (offset_Y);
			} else {
				Vector3 pos = CCTool.GetScreenToUIWorldPos (eventData.position);
				Vector3 localPos = transform.parent.InverseTransformPoint (pos);
				// Squared lengths are compared; a point at (120,160), length 200, is pulled back
				// to (60,80).
				if (localPos.sqrMagnitude > MAX_DIS * MAX_DIS) {
					localPos = localPos.normalized * MAX_DIS;
				}
				transform.localPosition = localPos;
			}
        }

		protected override void OnCCDragEnd(PointerEventData eventData) {
            // Ending the drag only clears the flag, so the handle stays where it was dropped.
            m_InDrag = false;
        }
    }
}
