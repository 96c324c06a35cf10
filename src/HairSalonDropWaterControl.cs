/*
 * Animates one falling drop image. The image stays transparent until hzTime seconds pass, then it
 * is shown, moves from anchored (0, 0) to (0, -300) over 0.3 seconds, and turns transparent again.
 * This repeats for as long as the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class HairSalonDropWaterControl :MonoBehaviour
{
    public Image img;
    public RectTransform imgRect;
    public float hzTime;

    private float hasTime;
    private bool running;

    void Awake()
    {
        Color c = Color.white;
        c.a = 0f;
        img.color = c;
    }

    void Update()
    {
        if (!running)
        {
            // Time accumulates only while idle, so hzTime is the pause between falls rather than
            // their period.
            hasTime += Time.deltaTime;
            if (hasTime >= hzTime)
            {
                beginRun();
            }
        }
        
    }

    void OnDisable()
    {
        LeanTween.cancel(gameObject);
        // Disabling the drop cancels its tween and destroys the object, so it is never reused.
        DestroyObject(gameObject);
    }

    public void beginRun()
    {
        imgRect.anchoredPosition = Vector2.zero;
        img.color = Color.white;
        LeanTween.move(imgRect, new Vector3(0, -300, 0), 0.3f).setOnComplete(runEnd);  
        running = true; 
    }

    private void runEnd()
    {
        Color c = Color.white;
        c.a = 0;
        img.color = c;
        running = false;
        hasTime = 0;
    }
}
