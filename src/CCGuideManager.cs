using UnityEngine;
using ZenmeNia;

/// <summary>
/// Hand hints of the guide: a hand tapping a spot, a finger sliding from one spot to another,
/// and a dragging hand. The hands are the prefabs under guide/ (an empty object stands in for a
/// missing one) and live under this object.
/// </summary>
public class CCGuideManager : MonoBehaviour
{
    private const string HandClickPath = "guide/hand_click";
    private const string FingerPath = "guide/hand_finger";
    internal const string DragPath = "guide/hand_drag";

    private GameObject m_HandClick;
    private GameObject m_Finger;
    private CCGuideDrag m_Drag;

    public static CCGuideManager Create(Transform parent)
    {
        var go = new GameObject("GuideManager", typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<CCGuideManager>();
    }

    public CCGuideDrag Drag
    {
        get { return m_Drag ?? (m_Drag = new CCGuideDrag(this)); }
    }

    /// <summary>
    /// A hand tapping at the world position until it is hidden.
    /// </summary>
    public void ShowHandClick(Vector3 worldPos)
    {
        var hand = GetHand(ref m_HandClick, HandClickPath);
        hand.transform.position = worldPos;
        hand.transform.localScale = Vector3.one;
        LeanTween.scale(hand, Vector3.one * 0.8f, 0.4f).setLoopPingPong();
    }

    public void HideHandClick()
    {
        HideHand(m_HandClick);
    }

    /// <summary>
    /// A finger sliding from one world position to the other, once or again and again.
    /// </summary>
    public void ShowFinger(Vector3 from, Vector3 to, bool loop)
    {
        Slide(GetHand(ref m_Finger, FingerPath), from, to, loop);
    }

    /// <summary>
    /// Hides every hint.
    /// </summary>
    public void Stop()
    {
        HideHand(m_HandClick);
        HideHand(m_Finger);
        Drag.Stop();
    }

    internal GameObject GetHand(ref GameObject hand, string path)
    {
        if (hand == null)
        {
            hand = TallenorLoad.InstantiateOrCreate(path, transform);
        }
        LeanTween.cancel(hand);
        hand.SetActive(true);
        return hand;
    }

    internal static void HideHand(GameObject hand)
    {
        if (hand != null)
        {
            LeanTween.cancel(hand);
            hand.SetActive(false);
        }
    }

    internal static void Slide(GameObject hand, Vector3 from, Vector3 to, bool loop)
    {
        hand.transform.position = from;
        var tween = LeanTween.move(hand, to, 1f).setEase(LeanTweenType.easeInOutQuad);
        if (loop)
        {
            tween.setRepeat(-1);
        }
        else
        {
            tween.setOnComplete(() => hand.SetActive(false));
        }
    }
}

/// <summary>
/// The dragging hand of a CCGuideManager.
/// </summary>
public class CCGuideDrag
{
    private readonly CCGuideManager m_Manager;
    private GameObject m_Hand;

    public CCGuideDrag(CCGuideManager manager)
    {
        m_Manager = manager;
    }

    public void Play(Vector3 from, Vector3 to, bool loop)
    {
        CCGuideManager.Slide(m_Manager.GetHand(ref m_Hand, CCGuideManager.DragPath), from, to, loop);
    }

    public void Stop()
    {
        CCGuideManager.HideHand(m_Hand);
    }
}
