/*
 * One wash spot with a foam image and a water image, fed pointer positions each frame by the water
 * control. Time spent inside a box around the spot adds up separately for three stages: showing
 * foam (0.3 s within 2 in x and 1 in y), clearing foam (0.3 s in the same box) and clearing water
 * (0.8 s within 3 in x and 2 in y). Each stage is latched by a flag so it happens once. While the
 * pointer is in the water box the water image shakes with a ping-pong tween, which pauses when the
 * pointer leaves and resumes when it returns; clearing cancels the shake and hides the water.
 */
using System;
using ZenmeNia;
using Game;
using UnityEngine;
using UnityEngine.UI;

public class HairsalonWaterItem : TabTale.GameView
{
	private RectTransform rect;
	public Image m_pao;
	public Image m_water;

	private RectTransform m_paoRect;
	private RectTransform m_waterRect;

	
	/// <summary>
	/// Thresholds are seconds of deltaTime added up over the calls made while inside the box.
	/// </summary>
	private const float showPaoNeedTime = 0.3f;
	private float clearWaterNeedTime = 0.8f;//清洗时长
	private const float clearPaoNeedTime = 0.3f;
	
	/// <summary>
	/// Reported back through ClearWaterHit so the water control can hide the matching part of the
	/// head water.
	/// </summary>
	public int index;

	 [HideInInspector]
	public bool hasShowPao;
	private bool hasShowWater;
	private bool hasClearWater;
	private float showPaotime;
	private float clearPaotime;
	private float clearWatertime;
	private bool waterInShake;
	private LTDescr m_Action;

	/// <summary>
	/// Starts at 0, so the first call with 1 or 2 always sets the sprite.
	/// </summary>
	private int m_ShampooID;
	protected override void Start()
	{
		base.Start();
		rect = GetComponent<RectTransform>();
		
		m_paoRect = m_pao.GetComponent<RectTransform>();
		m_waterRect = m_water.GetComponent<RectTransform>();
	}


	/// <summary>
	/// The loop runs one pass per call, so the time builds up over the calls (frames) in the zone;
	/// each break means no foam this frame.
	/// </summary>
	public bool ShowPaoHit(Vector3 position,int shampooID,Action onComplete)
	{
		while (true)
		{
			if(hasShowPao){break;}
			if(!IsInRect(position,2.0f,1.0f)){break;}

			SetShampooID(shampooID);

			showPaotime += Time.deltaTime;
			if (showPaotime >= showPaoNeedTime)
			{
				hasShowPao = true;
				
				// Scale drops to zero and then grows back to one over a second, so the foam pops
				// in.
				rect.localScale = Vector3.zero;
				CCAction.ScaleTo(gameObject,Vector3.one,1.0f,LeanTweenType.easeOutBack);
				// The caller's onComplete fires when the foam has finished fading in.
				LeanTween.alpha(m_paoRect,1.0f,1.0f).setOnComplete(onComplete);
				
				TallenorAudio.PlaySound(TallenorAudioID.Hair_Salon_Shampoo);
				return true;
			}
			break;
		}
		
		return false;
	}
	
	public void ClearPaoHit(Vector3 position,Action onComplete)
	{
		// hasShowWater latches foam clearing so it runs once.
		if (hasShowWater){return;}
		if(!IsInRect(position,2.0f,1.0f)){return;}
		
		clearPaotime += Time.deltaTime;
		if (clearPaotime >= clearPaoNeedTime)
		{
			hasShowWater = true;
			
			LeanTween.alpha(m_paoRect,0.0f,1.0f);
			// Foam and water fade out together; the foam object is deactivated before the optional
			// callback.
			LeanTween.alpha(m_waterRect,0.0f,1.0f).setOnComplete(()=>
			                                                     {
				m_pao.gameObject.SetActive(false);
				if (onComplete != null)
				{
					onComplete();
				}
			});
		}
	}
	
	public void ClearWaterHit(Vector3 position,out int remove_index,Action onClear)
	{
		// -1 means nothing was cleared on this call; only the call that crosses the threshold
		// reports the index.
		remove_index = -1;
		if(hasClearWater){return;}
		if (IsInRect(position,3.0f,2.0f))
		{
			clearWatertime += Time.deltaTime;
			if (!waterInShake)
			{
				waterInShake = true;
				// The shake tween is created once and later resumed by its id.
				if(m_Action == null)
				{
					// Moves the water to local X 24 over 0.5 s and back again, looping.
					m_Action = LeanTween.moveLocalX(m_water.gameObject,  24f , 0.5f).setLoopPingPong();
				}
				else
				{
					LeanTween.resume(m_Action.uniqueId);
				}
			}


			if (clearWatertime >= clearWaterNeedTime)
			{
				hasClearWater = true;
				LeanTween.alpha(m_waterRect,0,1.0f).onComplete = ()=>
				                                     {
					                                     clearWaterComplete();
					                                     if(onClear != null){onClear();}
				                                     };

				remove_index = index;
			}
		}else if (waterInShake)
		{
			waterInShake = false;
			LeanTween.pause(m_Action.uniqueId);
		}
	}


	public void StopWaterShake()
	{
		if (waterInShake)
		{
			waterInShake = false;
			if (m_Action != null)
			{
				LeanTween.pause(m_Action.uniqueId);
			}
		}
	}
	
	private void clearWaterComplete()
	{
		RemoveDropWater();
		// Cancels every tween on the water object, including the shake; clearing m_Action means a
		// later shake would create a new tween.
		LeanTween.cancel(m_water.gameObject);
		m_Action = null;
		waterInShake = false;
	}

	bool IsInRect(Vector3 trigger,float x, float y)
	{		
		// Compares world positions strictly: with the spot at (0,0) and a box of 2 by 1, (1.5,0.5)
		// is inside, while (1.5,1.2) and (2,0) are outside.
		if (Mathf.Abs(rect.position.x - trigger.x) < x)
		{
			if (Mathf.Abs(rect.position.y - trigger.y) < y)
			{
				return true;
			}
		}
		return false;
	}

	private void SetShampooID(int shampooID)
	{
		if(m_ShampooID == shampooID){return;}
		m_ShampooID = shampooID;
		// Ids other than 1 or 2 are recorded without changing the sprite.
		if (shampooID == 1)
		{
			TallenorSprite.SetSprite(m_pao,"water/foam_001");
		}else if (shampooID == 2)
		{
			TallenorSprite.SetSprite(m_pao,"water/foam_002");
		}
	}
	
	public void AddDropWater()
	{
		var drop = TallenorLoad.Instantiate<HairSalonDropWaterControl>("hair/drop_water",m_waterRect,TallenorLoad.TransStayOption.Non);
		// Each drop gets a random value from 1.5 to 3.0.
		drop.hzTime = UnityEngine.Random.Range(1.5f,3.0f);
	}
	
	public void RemoveDropWater()
	{
		m_water.gameObject.SetActive(false);
	}
}
