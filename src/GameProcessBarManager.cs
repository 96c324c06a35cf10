/*
 * Drives a progress-bar display for the current scene. When the add signal fires, a coroutine
 * spawns move-star objects that together carry the configured target score. When a star finishes
 * moving, its value is added to StatusValue, capped at 100, and the bar, its overlay and a
 * particle are tweened to the new fill. The move that first reaches 100 bumps the scene finish
 * count, opens a popup and logs an event. Touches and drags over stars send them to their end
 * early and toggle the shared canRotate flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using UnityEngine.UI;
using Game;

public class GameProcessBarManager : TabTale.GameView
{
	[SerializeField]
	GameObject Title_Star;
	[SerializeField]
	Image slider;

	[SerializeField]
	GameObject StarTempRoot;
	[SerializeField]
	bool autoShowSkillPopup = true;

	[SerializeField]
	ParticleSystem processPar;
	[SerializeField]
	Image effectSlider;


	/// <summary>
	/// Local Y of the particle at empty and at full fill; Start sets parDistance to their span,
	/// 252.
	/// </summary>
	float parStartY = -126;
	float parEndY = 126;
	float parDistance;
	/// <summary>
	/// Each batch's total is added here in StartPlayStar and nothing in this class subtracts it;
	/// GetUnusedStar reports it together with the values of stars not yet added.
	/// </summary>
	int NeedAddStatusValue = 0;
	/// <summary>
	/// Five spawn slots 100 units apart along x; GetRandomIndex prefers a slot no tracked star
	/// holds.
	/// </summary>
	Vector3[] mStatusValueObjsPos = new Vector3[]{new Vector3(-200f,-5,0),new Vector3(-100f,-5,0),new Vector3(0f,-5,0),new Vector3(100f,-5,0),new Vector3(200f,-5,0)};
    /// <summary>
    /// Stars spawned but not yet removed through their StartMoveEvent.
    /// </summary>
    List<GameMoveStar> mListStars = new List<GameMoveStar>();
	Vector3 m_TitleStarScale;
	int m_TargetScore;
	int m_IconCount;
	string mStarParticleName = "Particle_Star_ProcessBar";
	Coroutine mStarCoroutine;
	bool IsPlayStar;

	Game.GameGLDSceneType m_SceneType = GameGLDSceneType.Dressup;

	[Inject]
	public ProcessBarAddSignal m_AddSignal { get;set;}
	[Inject]
	public GameGlobalData m_GameData {get;set;}
	[Inject]
	public DragGestureSignal dragGestureSignal { get; set; }
	[Inject]
	public DownEventSignal downGestureSignal { get; set; }
	[Inject]
	public GameGLDControl gldControl{ get; set; }
	[Inject]
	public TallenorSceneModuleBase sceneModule { get; set; }

	public int StatusValue {get;set;}


    protected override void Start()
	{
		base.Start();

		m_TitleStarScale = Title_Star.transform.localScale;
		parDistance = parEndY - parStartY;

		// PlayStar reads the target score and icon count set here, so it relies on Start having
		// run first.
		var data = gldControl.MiniGameUnit.GetSceneProgressConfigData(sceneModule.Data.sceneId);
		var index = gldControl.MiniGameUnit.GetSceneFinishCount(data.SceneType);
		m_SceneType = data.SceneType;
		m_TargetScore = data.GetTargetScore(index);
		m_IconCount = data.GetIconCount(index);
	}

	protected override void AddListeners()
    {
		base.AddListeners();

		m_AddSignal.AddListener(PlayStar);
		dragGestureSignal.AddListener(OnSceneDrag);
		downGestureSignal.AddListener(OnSceneDown);
	}

	protected override void RemoveListeners()
    {
		base.RemoveListeners();

		m_AddSignal.RemoveListener(PlayStar);
		dragGestureSignal.RemoveListener(OnSceneDrag);
		downGestureSignal.RemoveListener(OnSceneDown);
	}

	protected void SetStatusValue()
	{
		if (StatusValue >= 100)
		{
			StatusValue = 100;
		}
		// Maps 0–100 onto fillAmount, for example 45 gives 0.45.
		slider.fillAmount = StatusValue / 100f;
	}

	void PlaySliderAnim(int beforeValue)
	{
		processPar.Play();
		LeanTween.cancel(slider.gameObject);
		LeanTween.cancel(processPar.gameObject);
		LeanTween.cancel(effectSlider.gameObject);
		// Duration grows with the remaining fill: going from 0.2 to 0.3 gives 0.5s, while a 0.02
		// step gives 0.1s and is raised to the 0.15s minimum.
		var delta = StatusValue / 100f - slider.fillAmount;
		var time = 5f * delta;
		time = Mathf.Clamp(time,0.15f,0.8f);
		var targetPercent = StatusValue / 100f;

		// At full, the target overshoots by 0.05 so the particle passes the top (posY = 1.05 * 252
		// - 126 = 138.6), while the fill lambdas cap the bars at 1.
		if (StatusValue >= 100) {
			targetPercent += 0.05f;
		}
		var posY = targetPercent * parDistance + parStartY;

		//slider
		LeanTween.value(effectSlider.gameObject, (percent) => {
            if (percent > 1) percent = 1;
			effectSlider.fillAmount = percent;
			}, effectSlider.fillAmount, targetPercent, time);
		//alpha
		LeanTween.value(effectSlider.gameObject, (percent) => {
			if(percent > 0.55f) percent = 0.55f;
			effectSlider.color = new Color(1,1,1,percent);
			}, effectSlider.color.a, 0.55f, 0.2f);
		//position
		LeanTween.moveLocalY(processPar.gameObject, posY, time);

		// When the main bar arrives, the particle stops and the overlay fades from its current
		// alpha to 0 over 0.3s.
		LeanTween.value(slider.gameObject, (percent) => {
            if (percent > 1) percent = 1;
			slider.fillAmount = percent;
		}, slider.fillAmount, targetPercent, time).setOnComplete(() => {
			processPar.Stop();
			LeanTween.value(effectSlider.gameObject, (percent) => {
                if (percent < 0) percent = 0;
				effectSlider.color = new Color(1,1,1,percent);
			}, effectSlider.color.a, 0f, 0.3f);
			// Completion fires only when the value went from below 100 to exactly 100, and
			// AddStatusValue skips this animation once full, so it runs once per fill.
			if (autoShowSkillPopup && beforeValue < 100 && StatusValue == 100) {
				gldControl.MiniGameUnit.IncreaseSceneFinishCount(m_SceneType);
				ShowSkillPopup();
				if(m_GameData.CurSceneID != TallenorSceneID.Contest)
				TallenorFlurry.LogEvent(String.Format("Scene_Completed_{0}", GameGlobalData.GetFlurrySceneName(m_GameData.CurSceneID)));
			}
		});
	}

	public void ShowSkillPopup ()
	{
		var parent = GameObject.FindWithTag("Canvas_UI").transform;
		TallenorLoad.Instantiate("SkillLevelPopup", parent, TallenorLoad.TransStayOption.Local);
	}

	public void AddStatusValue(int pAddValue)
	{
		// Called as each star's EndMoveEvent. Example: at 95, adding 10 caps at 100 and passes 95
		// as the before value.
		var curStatusValue = StatusValue;
		StatusValue += pAddValue;
		if (StatusValue >= 100)
		{
			StatusValue = 100;
		}
		//play anim
		if (curStatusValue < 100) {
			PlaySliderAnim(curStatusValue);
		}
		// The title star pulses on every add, even when the bar is already full.
		StarTweenScale();
	}

	void StarTweenScale()
	{
		TallenorLoad.InstantiateOrCreate(mStarParticleName, Title_Star.transform, TallenorLoad.TransStayOption.Non);
		// Scales to 1.3x over 0.08s, then back over 0.15s to the scale stored in Start, so
		// overlapping pulses return to the same size.
		LeanTween.scale(Title_Star, this.m_TitleStarScale * 1.3f, 0.08f).setOnComplete(()=>
			{
				LeanTween.scale(Title_Star, this.m_TitleStarScale, 0.15f);
			});
	}

	/// <summary>
	/// Returns 0 for non-positive input, the input itself up to 8, and 7 above that.
	/// </summary>
	protected int SingRoomRandomStarValue(int mAllValue)
	{
        if (mAllValue <= 0)
        {
            return 0;
        }
		if(mAllValue <= 8)
		{
			return mAllValue;
		}
		return 7;
	}

	protected int RandomStarValue(int mAllValue)
	{
		if(mAllValue <= 0)
		{
			return 0;
		}
		if(mAllValue <= 4)
		{
			return mAllValue;
		}
		if(mAllValue <= 8)
		{
			// Integer Range excludes its upper bound, so 6 yields 4 or 5, and values above 8 yield
			// 4 to 7.
			return UnityEngine.Random.Range(4, mAllValue);
		}
		return UnityEngine.Random.Range(4, 8);
	}

	public void PlayStar(int value)
	{
		// The signal's value is ignored. Each call starts another coroutine, and mStarCoroutine
		// keeps only the newest.
		mStarCoroutine = StartCoroutine(StartPlayStar(m_IconCount, m_TargetScore));
	}

	IEnumerator StartPlayStar(int starCount, int starTotalValue)
	{
		NeedAddStatusValue += starTotalValue;
		if (NeedAddStatusValue <= 0)
		{
			yield break;
		}

		IsPlayStar = true;

        // Integer split with the remainder on the last star: 100 over 3 stars gives 33, 33, 34, so
        // the values sum to the total.
        var starValue = starTotalValue / starCount;
		while (starCount > 0)
		{
			if (starCount == 1)
			{
				starValue = starTotalValue;
			}
			starCount--;
			CreatDropStar(starValue);
			starTotalValue = starTotalValue - starValue;
			// Stars spawn 0.4s apart.
			yield return new WaitForSeconds(0.4f);
		}

		IsPlayStar = false;
	}

	string GetStarPath(){
		
		// Matches on the lowercased scene ID name. Dressup is tested first, and Contest is reached
		// only if its name contains neither substring.
		var name = m_GameData.CurSceneID.ToString().ToLower();
		if(name.Contains("dressup"))
			return "processbar_movestar_dressup";
		if (name.Contains ("makeup") || m_GameData.CurSceneID == TallenorSceneID.Hairsalon)
			return "processbar_movestar_makeup";

		if(m_GameData.CurSceneID == TallenorSceneID.Contest)
			return "vote_particle";

		return "processbar_movestar_dressup";
	}

	protected void CreatDropStar(int starValue)
	{
		var index = GetRandomIndex();
		var pos = mStatusValueObjsPos[index];
		// Adds up to 20 units of horizontal jitter so stars from the same slot don't stack
		// exactly.
		var deltaValue = UnityEngine.Random.Range(-20f,20f);
		pos += new Vector3(deltaValue, 0, 0);

        var star = TallenorLoad.InstantiateOrCreate(GetStarPath(), StarTempRoot.transform, TallenorLoad.TransStayOption.Non);
        star.SetActive(true);
        star.transform.localScale = Vector3.one;
        star.transform.localPosition = pos;
        // Draws the new star above earlier ones under StarTempRoot.
        star.transform.SetAsLastSibling();

        var moveStar = star.GetComponentInChildren<GameMoveStar>();
        moveStar.init(pos, Title_Star.transform, starValue, index);
        // Leaving the list when movement starts frees the star's slot; arriving adds its value to
        // the bar.
        moveStar.StartMoveEvent = RemoveStar;
        moveStar.EndMoveEvent = AddStatusValue;
        mListStars.Add(moveStar);
    }
    
    private int GetRandomIndex()
	{
        var index = 0;
		// Drops every slot held by a tracked star; if all five are held, CCRandom.Range(0, 5) is
		// used regardless of occupancy.
		var curRndIndexs = new List<int>() { 0, 1, 2, 3, 4 };
        foreach (var item in mListStars)
		{
			if (curRndIndexs.Contains(item.KeyIndex))
            {
                curRndIndexs.Remove(item.KeyIndex);
            }
		}
        var count = curRndIndexs.Count;
		if (count == 0)
		{
			return CCRandom.Range(0, 5);
		}
		index = curRndIndexs[UnityEngine.Random.Range(0, count)];

		return index;
	}

	public void RemoveStar(GameMoveStar pStar)
	{
		if (mListStars.Contains(pStar))
			mListStars.Remove(pStar);
	}

	int GetUnusedStar()
	{
		// Pending batch totals plus the m_StatusValue of each GameMoveStar under the UI camera
		// whose isAdded is false.
		int value = NeedAddStatusValue;
		GameMoveStar[] stars = TallenorMainController.UICamera.GetComponentsInChildren<GameMoveStar>();
		foreach (GameMoveStar s in stars)
		{
			if(!s.isAdded)
			{
				value += s.m_StatusValue;
			}
		}
		return value;
	}

	public void InitState()
	{
		// Resets the value and empties the bar directly, without tweening.
		this.StatusValue = 0;
		SetStatusValue();
	}

	void OnSceneDown(FingerDownEvent pDownEvent)
	{
		// Stars under the pointer jump to their end; rotation is re-enabled only once StarTempRoot
		// has no children left.
		var gameMoveStars = CCCollider.GetComponents<GameMoveStar>(TallenorMainController.UICamera, Input.mousePosition);
        foreach (var star in gameMoveStars)
        {
            star.MoveToEnd();
        }
        CheckRotateEnable();
	}

	void OnSceneDrag(DragGesture pDragGesture)
	{
		switch (pDragGesture.Phase)
		{
			case ContinuousGesturePhase.Started:
			case ContinuousGesturePhase.Updated:
				var gameMoveStars = CCCollider.GetComponents<GameMoveStar>(TallenorMainController.UICamera, Input.mousePosition);
				foreach (var star in gameMoveStars)
				{
					star.MoveToEnd();
					// Rotation is blocked only while a star is under the dragging pointer, and it
					// is restored at Ended whether or not one was hit.
					m_GameData.canRotate = false;
				}
				break;
			case ContinuousGesturePhase.Ended:
				this.m_GameData.canRotate = true;
				break;
		}
	}

	void CheckRotateEnable()
	{
        if (StarTempRoot.transform.childCount == 0)
        {
            m_GameData.canRotate = true;
        }
    }

}
