using UnityEngine;

/// <summary>
/// The round timer's frame: turns while the round runs.
/// </summary>
public class TimerFrameRotate : MonoBehaviour
{
    [SerializeField]
    private float m_Speed = 180f;

    private bool m_IsRotating;

    public void StartRotate()
    {
        m_IsRotating = true;
    }

    public void StopRotate()
    {
        m_IsRotating = false;
    }

    void Update()
    {
        if (m_IsRotating)
        {
            transform.Rotate(0f, 0f, -m_Speed * Time.deltaTime);
        }
    }
}
