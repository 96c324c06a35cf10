/*
 * Plays a three-phase blow animation on this object's Animation component: a one-shot start clip,
 * then a looping clip, then a one-shot end clip. beginStart and beginEnd are the public entry
 * points. Each one stops the running coroutine and starts CoroutinePlay for its phase, and the
 * start phase chains into the loop by itself. m_CurrAnimData records the phase in progress so that
 * a repeated request for the same phase is ignored.
 */
using UnityEngine;
using System.Collections;
using TabTale;
public class HairMoveAnimationControl : GameView
{
    [HideInInspector]
    public Animation m_animation;

    private Coroutine m_Coroutine;

    /// <summary>
    /// Holds one of the three instances created in Awake and is compared by reference; it becomes
    /// null once the end clip has finished.
    /// </summary>
    private CCAnimationData m_CurrAnimData;

    private CCAnimationData startA;
    private CCAnimationData loopA;
    private CCAnimationData endA;
    
    void Awake()
    {
        m_animation = GetComponent<Animation>();
        startA = new CCAnimationData("blow_start", string.Empty, WrapMode.Once);
        loopA = new CCAnimationData("blow_loop", string.Empty, WrapMode.Loop);
        endA = new CCAnimationData("blow_end", string.Empty, WrapMode.Once);
    }

    public void beginStart()
    {
        // Unity cannot start a coroutine on an inactive object, so requests made while inactive
        // are dropped.
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (m_CurrAnimData == startA)
        {
            return;
        }
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
        m_Coroutine = StartCoroutine(CoroutinePlay(startA));
    }

    private void beginLoop()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (m_CurrAnimData == loopA)
        {
            return;
        }
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }
        m_Coroutine = StartCoroutine(CoroutinePlay(loopA));
    }

    public void beginEnd()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (m_CurrAnimData == endA)
        {
            return;
        }
        if (m_Coroutine != null)
        {
            StopCoroutine(m_Coroutine);
            m_Coroutine = null;
        }

        m_Coroutine = StartCoroutine(CoroutinePlay(endA));
    }

    public IEnumerator CoroutinePlay(CCAnimationData pAnimData)
    {
        AnimationClip animClip = m_animation.GetClip(pAnimData.AnimName);
        // A missing clip leaves m_CurrAnimData unchanged, so the same phase can be requested
        // again.
        if (animClip == null)
        {
            Debug.LogError("Animation lost : " + pAnimData.AnimName);
            yield break;
        }
        

        m_CurrAnimData = pAnimData;
        m_animation.Stop();
        m_animation.wrapMode = pAnimData.mWrapMode;
        m_animation.CrossFade(pAnimData.AnimName, 0.1f);

        float AniLength = animClip.length;
        if (pAnimData.mWrapMode == WrapMode.Loop)
        {
            // The loop phase never ends on its own; it waits one clip length at a time until
            // beginStart or beginEnd stops this coroutine.
            while (true)
            {
                yield return new WaitForSeconds(AniLength);
            }
        }
        else
        {
            yield return new WaitForSeconds(AniLength);
            if (pAnimData == startA)
            {
                // After one clip length the start phase chains into the loop, and beginLoop
                // replaces m_Coroutine with the loop's coroutine.
                beginLoop();
               
            }
            else if (pAnimData == endA)
            {
                // Clearing the phase lets a later beginEnd or beginStart replay from scratch.
                m_CurrAnimData = null;
            }
        }
        
    }

}
