/*
 * Drives a draggable salon tool. While it is dragged, it is moved to a set offset and tilted, and
 * the role plays a looping salon_blow clip. Each move asks the water control for ShowPao at the
 * trigger, passing this view's shampoo id. Each successful show calls showPaoHandler, which counts
 * on the shared HairSalonData counter. When that counter reaches the water control's Count, the
 * view ends the drag and dispatches the complete and next-step signals for Shampoo.
 */
using UnityEngine;
using strange.extensions.injector.api;
using UnityEngine.EventSystems;
using ZenmeNia;
using Game;
public class HairSalonShampooView : HairSalonBaseItem
{
    [Inject]
    public HairSalonToNextStepSignal toNextStepSignal { get; set; }
    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }

    [SerializeField]
    private HairsalonWaterControl m_WaterControl;

    [SerializeField]
    private Transform m_MovePos;

    [SerializeField]
    private Transform m_MoveRoot;

    /// <summary>
    /// Identifies this tool to ShowPao; it defaults to 1.
    /// </summary>
    [SerializeField]
    private int m_ShampooId = 1;

    private bool m_worked;

    private void showPaoHandler()
    {
        if (m_Finished)
        {
            return;
        }
        HairSalonData.Instance.shampooCount++;
        // Because the counter is shared, progress from any shampoo view counts toward completion;
        // for example, with Count 10, six from one view and four from another finish the step.
        if (HairSalonData.Instance.shampooCount >= m_WaterControl.Count)
        {
            m_Finished = true;
            this.OnCCDragEnd(null);
            completePsSignal.Dispatch(HairsalonCategory.Shampoo);
            toNextStepSignal.Dispatch(HairsalonCategory.Shampoo);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    protected override void OnCCDragStart(PointerEventData eventData)
    {
        if (!enableDrag)
        {
            return;
        }
        base.OnCCDragStart(eventData);
        m_MoveRoot.localPosition = m_MovePos.localPosition;
        // Uses the inherited dragRoatationZ when it is positive, and 30 degrees around z
        // otherwise.
        this.transform.localEulerAngles = new Vector3(0f,0f, dragRoatationZ > 0 ? dragRoatationZ : 30);
        this.m_Role.Animation.Play(new CCAnimationData("salon_blow", string.Empty, WrapMode.Loop));
        m_GuideControl.StopGuide();
    }

    protected override void OnCCDragMove(PointerEventData eventData)
    {
        base.OnCCDragMove(eventData);

        bool work = m_WaterControl.ShowPao(Trigger.position,m_ShampooId, showPaoHandler);
        if (!m_worked && work)
        {
            m_worked = work;
        }

        // The sound is requested, without looping, on every move where ShowPao reported work.
        if (work)
        {
            TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Hair_Salon_Shampoo, false);
        }
    }

    protected override void OnCCDragEnd(PointerEventData eventData)
    {
        base.OnCCDragEnd(eventData);

        // Resets the offset and tilt applied at drag start.
        m_MoveRoot.localPosition = Vector3.zero;
        this.transform.localEulerAngles = Vector3.zero;
        TallenorAudio.StopOnTarget(gameObject);

        if (!m_Finished)
        {
            m_GuideControl.PlayGuide(HairsalonCategory.Shampoo,true);
        }
    }
}
