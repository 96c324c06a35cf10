/*
 * Comb item driven by drag events. Starting a drag moves the icon into its drag pose and ending
 * one restores the normal pose. Each drag move whose pointer hits the target collider, tested
 * through the UI camera, adds frame time to a progress value; when progress reaches the target,
 * the comb stops counting for good. A flag records whether the hit sound state has changed.
 */
using ZenmeNia;
using UnityEngine;
using UnityEngine.EventSystems;

public class HairSalonCombView : HairSalonBaseItem
{
    [SerializeField]
    private Collider m_Collider;
    [SerializeField]
    private Transform m_IconTrans;
    [SerializeField]
    private Transform m_NormalStateTrans;
    [SerializeField]
    private Transform m_DragStateTrans;

    private Camera UICamera;
    private float value;
    private bool isCanDrag = true;
    private int targetValue = 1;
    private float speed = 1;
    private bool m_SoundInPlay;

    protected override void Awake()
    {
        base.Awake();
        // Finds the UI camera by object name once; if no object named Camera_UI exists, the
        // GetComponent call throws NullReferenceException.
        UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
    }


    protected override void OnCCDragStart(PointerEventData eventData)
    {
        base.OnCCDragStart(eventData);
        m_IconTrans.transform.localPosition = m_DragStateTrans.localPosition;
        m_IconTrans.transform.localEulerAngles = m_DragStateTrans.localEulerAngles;
    }

    protected override void OnCCDragMove(PointerEventData eventData)
    {
        base.OnCCDragMove(eventData);
        // The base drag handling still runs after finishing; only progress counting stops.
        if (!isCanDrag) return;
        var isInHit = CCCollider.GetHitEnable(m_Collider, eventData.position, UICamera);
        PlaySound(isInHit);
        if (isInHit)
        {
            CombProgress();
        }
    }

    protected override void OnCCDragEnd(PointerEventData eventData)
    {
        base.OnCCDragEnd(eventData);
        m_IconTrans.transform.localPosition = m_NormalStateTrans.localPosition;
        m_IconTrans.transform.localEulerAngles = m_NormalStateTrans.localEulerAngles;
        PlaySound(false);
    }

    private void CombProgress()
    {
        // With speed 1 and target 1, about one second of summed deltaTime across hit moves
        // completes the comb.
        value += speed * Time.deltaTime;
        // The clamp makes the exact equality test below reachable.
        value = Mathf.Clamp(value, 0, targetValue);
        if (value == targetValue)
        {
            FinishComb();
        }
    }

    private void FinishComb()
    {
        value = 0;
        // Nothing here sets this back to true, so a finished comb stays finished.
        isCanDrag = false;
        PlaySound(false);
    }

    private void PlaySound(bool enable)
    {
        // Only a change of state is recorded; repeated calls with the same value return early.
        if (m_SoundInPlay == enable) return;

        m_SoundInPlay = enable;
    }
}
