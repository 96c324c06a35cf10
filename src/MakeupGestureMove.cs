using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the hand hint: plays the sprite frames, slides to m_ToPos, and loops three times with a 5
/// s pause between rounds.
/// </summary>
public class MakeupGestureMove : MonoBehaviour
{
    [SerializeField]
    Sprite[] m_Sprites;

    public Vector3 m_ToPos;

    [SerializeField]
    private float m_Time = 0.2f;

    private UnityEngine.UI.Image m_Image;
    private Coroutine hand;

    private Vector3 oriPos;
    // Use this for initialization
    void Start()
    {
        m_Image = GetComponent<UnityEngine.UI.Image>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator PlayAnimation(bool _yield = false)
    {
        if (_yield)
        {
            // With _yield set, the first round waits 5 s so the hint does not appear right away.
            yield return new WaitForSeconds(5f);
        }
        // Taken after the wait, so each round returns to where the hand was when it started.
        oriPos = transform.position;
        while (true)
        {
            
            int count = 3;
        
            while (count > 0)
            {
                m_Image.enabled = true;

                for (int i = 0; i < m_Sprites.Length; i++)
                {
                    m_Image.sprite = m_Sprites[i];
                    yield return new WaitForSeconds(m_Time);
                }
                LeanTween.move(gameObject, m_ToPos, 0.5f);
                // The extra 0.2 s after the 0.5 s move lets the tween finish before the image
                // hides and the hand jumps back.
                yield return new WaitForSeconds(0.7f);
                m_Image.enabled = false;
                transform.position = oriPos;
                yield return new WaitForSeconds(0.2f);
                count--;
            }
            yield return new WaitForSeconds(5f);
        }

    }


    public void StartGesture(bool _yield = false)
    {
        
        // Any running loop is stopped first so only one hint coroutine runs at a time; a round
        // still showing has its slide cancelled and the hand put back at that round's origin.
        if (hand != null)
        {
            StopCoroutine(hand);
            LeanTween.cancel(gameObject);
            if (m_Image.enabled)
                transform.position = oriPos;
        }
        hand = StartCoroutine(PlayAnimation(_yield));
    }


    public void stop()
    {
        // Before a loop has started, oriPos is still the zero vector.
        transform.position = oriPos;
        m_Image.enabled = false;
        StopCoroutine(hand);
        LeanTween.cancel(this.gameObject);
    }
}
