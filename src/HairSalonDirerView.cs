/*
 * Drives a draggable salon tool. Dragging it shows a moving target, plays the blower sound and the
 * role's blow animation, and removes water drops under its trigger through the water control. Each
 * removed drop calls clearWaterHandler. Once the count reaches the water control's Count, the view
 * ends the drag itself. Half a second later it plays salon_mirror, dispatches the complete and
 * next-step signals for Direr, and disables further dragging. Ending a drag before that restores
 * the idle image and restarts the guide.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.injector.api;
using ZenmeNia;
using Game;

public class HairSalonDirerView : HairSalonBaseItem
{
    [Inject]
    public HairSalonToNextStepSignal toNextStepSignal { get; set; }

    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }

    [SerializeField]
    private Image baseImg;

    public RectTransform paoWaterParent;

    public RectTransform moveTarget;

    private Camera m_UICamera;

    /// <summary>
    /// Drops removed so far, compared against m_WaterControl.Count to detect completion.
    /// </summary>
    private int hasClearWaterCount = 0;

    [SerializeField]
    private Collider m_Collider;

    [SerializeField]
    private GameObject m_MoveObj;

    [SerializeField]
    private HairsalonWaterControl m_WaterControl;

    private HairSalonRoleControl m_RoleControl;

    protected override void Awake()
    {
        base.Awake();
        dragRoatationZ = 20;
        // The scene needs an object tagged UICamera that carries a Camera component.
        m_UICamera = GameObject.FindWithTag("UICamera").GetComponent<Camera>();
        m_RoleControl = GetComponentInParent<HairSalonRoleControl>();
    }

    private void clearWaterHandler()
    {
        // After completion, later callbacks from the water control are ignored, so the finish
        // sequence runs only once.
        if (m_Finished)
        {
            return;
        }
        hasClearWaterCount++;
        if (hasClearWaterCount >= m_WaterControl.Count)
        {
            m_Finished = true;
            // Ends the drag without a pointer event, which stops the blower sound, the water shake
            // and the blow animation before the finish sequence runs.
            this.OnCCDragEnd(null);

            StartCoroutine(delayPlayZhaojingziAnmation());
        }
    }

    private IEnumerator delayPlayZhaojingziAnmation()
    {
        yield return new WaitForSeconds(0.5f);
        m_RoleControl.SetPoseEnable(true);
        this.m_Role.Animation.Play("salon_mirror");
        TallenorAudio.PlaySound(GameAudioData.player_salon_zhaojingzi, false);
        // The complete signal is dispatched before the next-step signal.
        completePsSignal.Dispatch(HairsalonCategory.Direr);
        toNextStepSignal.Dispatch(HairsalonCategory.Direr);
        baseImg.color = Color.white;
        // Finishing blocks further drags, because OnCCDragStart checks enableDrag first.
        enableDrag = false;
        if (this.m_MoveObj != null)
        {
            this.m_MoveObj.SetActive(false);
        }
    }

    protected override void OnCCDragStart(PointerEventData eventData)
    {
        if (!enableDrag)
        {
            return;
        }
        base.OnCCDragStart(eventData);

        TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Hair_Salon_Blower, true);
        AudioSource blowerSource = this.moveTarget.GetComponentInChildren<AudioSource>();
        // When game audio is off, the AudioSource under moveTarget is stopped so it stays silent.
        if (blowerSource != null && !TallenorAudio.IsOn)
        {
            blowerSource.Stop();
        }

        baseImg.enabled = false;
        moveTarget.gameObject.SetActive(true);
        moveTarget.transform.position = transform.position; 

        // Starts the blow sequence; OnCCDragEnd plays the matching End.
        this.m_RoleControl.PlayBlowAnimation(HailsalonAnimationType.Start);

        TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Hair_Salon_Blower,true);
        m_GuideControl.StopGuide();
    }

    protected override void OnCCDragMove(PointerEventData eventData)
    {
        base.OnCCDragMove(eventData);
        // The base move runs even when dragging is disabled; only drop removal and target tracking
        // are skipped.
        if (!enableDrag)
        {
            return;
        }
        // clearWaterHandler runs once for each drop removed at the trigger position.
        m_WaterControl.RemoveDropWater(Trigger.position, clearWaterHandler);
        moveTarget.transform.position = transform.position;
    }

    protected override void OnCCDragEnd(PointerEventData eventData)
    {
        base.OnCCDragEnd(eventData);
        m_WaterControl.StopWaterShake();
        this.m_RoleControl.PlayBlowAnimation(HailsalonAnimationType.End);

        moveTarget.transform.position = transform.position;
        moveTarget.gameObject.SetActive(false);
        baseImg.enabled = true;
        if (this.m_MoveObj != null)
        {
            this.m_MoveObj.SetActive(false);
        }

        TallenorAudio.StopOnTarget(gameObject);

        // If the step is not finished, the guide restarts to prompt the player again.
        if (!m_Finished)
        {
            m_GuideControl.PlayGuide(HairsalonCategory.Direr,true);
        }
    }

    protected override void OnMoveBackFinish()
    {
        base.OnMoveBackFinish();
        // The sound is stopped again once the tool has finished moving back.
        TallenorAudio.StopOnTarget(gameObject);
    }

    private bool IsInFrame()
    {
        return CCCollider.GetHitEnable(m_Collider, Input.mousePosition, this.m_UICamera);
    }

    private void MoveTransform(PointerEventData eventData)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        float dis = (-0.23f - ray.origin.z) / ray.direction.z;
        Vector3 toPosition = ray.GetPoint(dis);
        if(toPosition.y < 0.15f)
        {
            toPosition.y = 0.15f;
        }
        m_MoveObj.transform.position = toPosition;
    }
}
