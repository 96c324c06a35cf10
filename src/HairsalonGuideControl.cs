/*
 * Shows a looping finger hint for the current step. PlayGuide picks the start point for Shampoo,
 * Shower or Direr, and a coroutine then shows the finger from there to GuideEnd every 8 seconds,
 * optionally after a 5 second wait. Only one guide coroutine runs at a time, and StopGuide also
 * clears the shown finger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HairsalonGuideControl : MonoBehaviour
{
	[SerializeField]
	private CCGuideManager m_Guide;
	[SerializeField]
	private Transform ShampooStart;
	[SerializeField]
	private Transform ShowerStart;
	[SerializeField]
	private Transform DirerEnd;
	
	[SerializeField]
	private Transform GuideEnd;
	
	
	public void PlayGuide(HairsalonCategory category,bool wait = false)
	{
		if(m_GuideCoroutine != null){StopCoroutine(m_GuideCoroutine);}
		
		if (category == HairsalonCategory.Shampoo)
		{
			m_GuideCoroutine = StartCoroutine(CoroutineGuide(ShampooStart,wait));
		}else if (category == HairsalonCategory.Shower)
		{
			m_GuideCoroutine = StartCoroutine(CoroutineGuide(ShowerStart,wait));
		}else if (category == HairsalonCategory.Direr)
		{
			// Any other category stops the running hint and starts none.
			m_GuideCoroutine = StartCoroutine(CoroutineGuide(DirerEnd,wait));
		}
	}
	
	public void StopGuide()
	{
		if(m_GuideCoroutine != null){StopCoroutine(m_GuideCoroutine);}
		m_Guide.Stop();
	}
	
	private Coroutine m_GuideCoroutine;
	private IEnumerator CoroutineGuide(Transform start,bool wait)
	{
		if (wait)
		{
			yield return new WaitForSeconds(5);
		}
		
		// Runs until StopCoroutine ends it.
		while (true)
		{
			m_Guide.ShowFinger(start.position,GuideEnd.position,false);
			yield return new WaitForSeconds(8);
		}
		
	}
}
