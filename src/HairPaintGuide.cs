using System.Collections;
using UnityEngine;

/// <summary>
/// 머리 염색 설명 클래스
/// </summary>
public class HairPaintGuide : MonoBehaviour
{
    //움직일 손
    [SerializeField]
    private GameObject m_MoveHand;
    //움직이는 시간
    [SerializeField]
    private float time;
    //움직이는 경로 지정
    [SerializeField]
    private Transform[] m_PathTrans;
    //움직이는 코루틴
    private Coroutine m_GuideCoroutine;

    /// <summary>
    /// 움직이는 설명 실행 (움직이는 손)
    /// </summary>
    public void PlayGuide()
    {
        //움직일 손 활성화
        m_MoveHand.SetActive(true);
        //해당 객체의 LeanTween 정보 정지
        LeanTween.cancel(m_MoveHand);
        //손의 움직이는 경로 초기화
        Vector3[] path =
        {
            m_PathTrans[0].position,
            m_PathTrans[1].position,
            m_PathTrans[2].position,
            m_PathTrans[3].position
        };

        //코루틴이 있으면 정지 하고
        if (m_GuideCoroutine != null)
        {
            // Stopping the previous run keeps two coroutines from driving the hand at once.
            // Without it, the old run's second pass or final SetActive(false) would fire in the
            // middle of the new hint. Cancelling the tween above does the same for the motion
            // already in flight, so each call restarts cleanly from the first point of the path,
            // which needs at least four entries.
            StopCoroutine(m_GuideCoroutine);
        }
        //다시 실행
        m_GuideCoroutine = StartCoroutine(Guide(path));
    }

    /// <summary>
    /// 움직이는 설명 코루틴
    /// </summary>
    /// <param name="path">손 이동 경로</param>
    private IEnumerator Guide(Vector3[] path)
    {
        //손의 위치를 경로 첫 부분으로 이동
        m_MoveHand.transform.position = path[0];
        //이동할 손 활성화
        m_MoveHand.gameObject.SetActive(true);
        //손을 이동시킴
        LeanTween.move(m_MoveHand, path, time);
        //이동 시간 만큼 기다림
        yield return new WaitForSeconds(time);
        //0.3초 기다림
        yield return new WaitForSeconds(0.3f);
        //손을 경로의 초기 위치로 이동
        m_MoveHand.transform.position = path[0];

        //손을 다시 이동시킴
        LeanTween.move(m_MoveHand, path, time);
        //이동 시간 만큼 기다림
        yield return new WaitForSeconds(time);
        //0.3초 기다림
        yield return new WaitForSeconds(0.3f);

        //손 비활성화
        m_MoveHand.gameObject.SetActive(false);
    }
}
