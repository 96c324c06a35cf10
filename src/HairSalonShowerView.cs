/*
 * Drives a draggable salon tool. Dragging it hides its idle image, shows the moving target and
 * plays the shower head sound. Each move calls RemovePao under the trigger and checks whether to
 * play the splash effect inside a fixed area. When the count of cleared spots reaches the water
 * control's Count, the view ends the drag, adds drops through the water control, and dispatches
 * the complete and next-step signals for Shower.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.injector.api;
using ZenmeNia;
using Game;

public class HairSalonShowerView : HairSalonBaseItem
{
    [Inject]
    public HairSalonToNextStepSignal toNextStepSignal { get; set; }
    [Inject]
    public HairSalonPlayCompletePSSignal completePsSignal { get; set; }
    [SerializeField]
    private Image m_BaseImg;

    [SerializeField]
    private ParticleSystem m_SplashPar;

    [SerializeField]
    private HairsalonWaterControl m_WaterControl;

    public RectTransform paoWaterParent;

    public RectTransform moveTarget;

    private int hasClearPaoCount = 0;

    private bool isPlayPar = false;

    private void clearPaoHandler()
    {
        if (m_Finished)
        {
            return;
        }
        hasClearPaoCount++;
        // The count belongs to this view; the m_Finished guard above keeps later callbacks from
        // repeating the finish.
        if (hasClearPaoCount >= m_WaterControl.Count)
        {
            m_Finished = true;
            this.OnCCDragEnd(null);
            // Drops are added only after the last spot is cleared and the drag has ended.
            m_WaterControl.AddDropWater();
            completePsSignal.Dispatch(HairsalonCategory.Shower);
            toNextStepSignal.Dispatch(HairsalonCategory.Shower);
        }
    }

    protected override void OnCCDragStart(PointerEventData eventData)
    {
        if (!enableDrag)
        {
            return;
        }
        base.OnCCDragStart(eventData);

        m_BaseImg.enabled = false;
        moveTarget.gameObject.SetActive(true);

        TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Hair_Salon_Shower_Head, true);
        m_GuideControl.StopGuide();
    }

    protected override void OnCCDragMove(PointerEventData eventData)
    {
        base.OnCCDragMove(eventData);

        CheckSplash();

        m_WaterControl.RemovePao(Trigger.position, clearPaoHandler);

    }

    protected override void OnCCDragEnd(PointerEventData eventData)
    {
        base.OnCCDragEnd(eventData);
        m_BaseImg.enabled = true;
        moveTarget.gameObject.SetActive(false);

        TallenorAudio.StopOnTarget(gameObject);

        if (!m_Finished)
        {
            m_GuideControl.PlayGuide(HairsalonCategory.Shower,true);
        }
    }

    protected override void OnMoveBackFinish()
    {
        base.OnMoveBackFinish();
        // Clears any rotation left once the tool has moved back.
        this.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
    }

    private void CheckSplash()
    {
        // The splash area is an open box in local coordinates, with x between 374 and 581 and y
        // between 400 and 700. For example, (450, 500) plays the splash and (600, 500) stops it.
        if (this.transform.localPosition.y > 400 && this.transform.localPosition.y < 700 && this.transform.localPosition.x > 374 && this.transform.localPosition.x < 581)
        {
            PlaySplashPar();
        }
        else
        {
            m_SplashPar.Stop();
            isPlayPar = false;
        }
    }

    private void PlaySplashPar()
    {
        // The flag keeps the particle system from restarting on every move inside the area;
        // leaving the area clears it, so re-entering plays the splash again.
        if (!isPlayPar)
        {
            m_SplashPar.Play();
            isPlayPar = true;
        }
    }
}
