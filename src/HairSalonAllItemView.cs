/*
 * Drives the salon's sequence of steps. On Start it initialises the shared HairSalonData, indexes
 * the tagged child objects by category, starts the Shampoo step, and gives the guide control to
 * every child item. A next-step signal carries the category just finished; it is mapped to its
 * successor (Shampoo, then Shower, then Direr, then ShowRight), role changes for the finished step
 * are applied, and the new step is played. Playing a step masks input and slides this panel away,
 * swaps the active category object, then slides it back, unmasks and restarts the guide; ShowRight
 * instead opens the right UI and shifts the main camera. A complete-effect signal records the
 * category as finished and plays the role's particle.
 */
using System.Collections.Generic;
using UnityEngine;

public class HairSalonAllItemView : TabTale.GameView
{
	[SerializeField]
	private GameObject m_Mask;
	[SerializeField]
	private HairSalonRoleControl m_RoleControl;
	public HairSalonUIControl m_RightUIControl;
	[SerializeField]
	private HairsalonGuideControl m_GuideControl;
	/// <summary>
	/// Compared in toNextStepHandler so that a repeated signal for a step already reached is
	/// dropped.
	/// </summary>
	private HairsalonCategory m_CurStep;//当前的步骤
	public int stepCount;
	/// <summary>
	/// Holds the first tagged child found for each category; later objects with the same category
	/// are ignored.
	/// </summary>
	private Dictionary<HairsalonCategory,GameObject> m_CategoryDict;
	
	#region signal
	
	[Inject]
	public HairSalonToNextStepSignal toNextStepSignal{get;set;}

	[Inject]
	public HairSalonPlayCompletePSSignal completePsSignal{get;set;}

	#endregion
	
	#region
	
	protected override void AddListeners()
	{
		base.AddListeners();
		// The same handler delegates are removed in RemoveListeners, so the pair must stay
		// matched.
		toNextStepSignal.AddListener(toNextStepHandler);
		completePsSignal.AddListener(playCompletePSHandler);
	}
	
	protected override void RemoveListeners()
	{
		base.RemoveListeners ();
		toNextStepSignal.RemoveListener(toNextStepHandler);
		completePsSignal.RemoveListener(playCompletePSHandler);
	}
	
	#endregion
	
	protected override void Start()
	{
		base.Start();
		
		HairSalonData.Instance.Init();
		// Built before the first PlayCategory, because its tween callback reads this dictionary
		// through SetCategoryActive.
		InitCategoryDict();
		PlayCategory(HairsalonCategory.Shampoo);
		
		// Passing true includes inactive children, so items under categories not yet shown also
		// receive the guide.
		var items = GetComponentsInChildren<HairSalonBaseItem>(true);
		foreach (var item in items)
		{
			item.SetGuide(m_GuideControl);
		}
	}
	
	/// <summary>
	/// Seconds taken by each slide out and each slide back.
	/// </summary>
	private float exitTime = 0.5f;
	
	private void InitCategoryDict()
	{
		m_CategoryDict = new Dictionary<HairsalonCategory, GameObject>();
		var items = GetComponentsInChildren<HairsalonCategoryTag>(true);
		foreach (var item in items)
		{
			if(m_CategoryDict.ContainsKey(item.category)){continue;}
			m_CategoryDict.Add(item.category,item.gameObject);
		}
	}

	private void SetCategoryActive(HairsalonCategory category,bool active)
	{
		// A category with no tagged child does nothing instead of throwing KeyNotFoundException.
		if(!m_CategoryDict.ContainsKey(category)){return;}
		m_CategoryDict[category].SetActive(active);
	}

	private void playCompletePSHandler(HairsalonCategory category)
	{
		HairSalonData.Instance.AddFinishedCategory(category);
		m_RoleControl.PlayFinishedEffect();
	}

	/// <summary>
	/// Example: Direr gives ShowRight; ShowRight or any other value gives None, which PlayCategory
	/// ignores.
	/// </summary>
	private HairsalonCategory GetNextStep(HairsalonCategory category)
	{
		switch (category)
		{
			case HairsalonCategory.Shampoo:
				return HairsalonCategory.Shower;
			case HairsalonCategory.Shower:
				return HairsalonCategory.Direr;
			case HairsalonCategory.Direr:
				return HairsalonCategory.ShowRight;
			default:
			    return HairsalonCategory.None;
		}
	}


	void toNextStepHandler(HairsalonCategory category)
	{
		var step = GetNextStep(category);
		// If the same finish signal arrives twice, e.g. Shampoo again, its successor Shower
		// already equals m_CurStep, so finishing effects and the transition are not repeated.
		if(m_CurStep == step){return;}
		// Role changes run before the new step starts sliding in, so the moving hair is already in
		// place when that step appears.
		OnCategoryFinished(category);
		m_CurStep = step;
		PlayCategory(step);
	}

	private void OnCategoryFinished(HairsalonCategory category)
	{
		// After shampoo the blow-dry hair and water models are added; after the dryer the moving
		// hair is removed and the real hair shown again.
		if (category == HairsalonCategory.Shampoo)
		{
			m_RoleControl.AddMoveHair();
			m_RoleControl.AddMoveWater();
		}
		else if (category == HairsalonCategory.Direr)
		{
			m_RoleControl.RemoveMoveHair();
		}
	}

	private void PlayCategory(HairsalonCategory category)
	{
		if(category == HairsalonCategory.None){return;}

		// The guide stops and the mask stays on for the whole transition, so items cannot be used
		// while the panel moves.
		m_GuideControl.StopGuide();
		m_Mask.gameObject.SetActive(true);
		// Slides to local Y -300 with easeInBack; the category objects are swapped only once it is
		// out of view.
		LeanTween.moveLocalY(gameObject,-300,exitTime).
		          setEase(LeanTweenType.easeInBack).
		          onComplete = ()=>
		          {
			          // Each case hides the previous step's object and shows the next; ShowRight
			          // matches no case, so the Direr object stays active.
			          switch (category)
			          {
				          case HairsalonCategory.Shampoo:
					          SetCategoryActive(HairsalonCategory.Shampoo,true);
					          break;
				          case HairsalonCategory.Shower:
					          SetCategoryActive(HairsalonCategory.Shampoo,false);
					          SetCategoryActive(HairsalonCategory.Shower,true);
					          break;
				          case HairsalonCategory.Direr:
					          SetCategoryActive(HairsalonCategory.Shower,false);
					          SetCategoryActive(HairsalonCategory.Direr,true);
					          break;
			          }

			          // For ShowRight the panel stays at -300 and the mask stays on.
			          if (category == HairsalonCategory.ShowRight)
				          ShowMidRect();
			          else
			          {
				          // Slides back to local Y -6, then unmasks and starts the guide for the
				          // new category.
				          LeanTween.moveLocalY(gameObject,-6,exitTime).
				                    setEase(LeanTweenType.easeOutBack).
				                    onComplete = ()=>
				                    {
					                    m_Mask.gameObject.SetActive(false);
					                    m_GuideControl.PlayGuide(category);
				                    };
			          }
		          };
	}
	
	void ShowMidRect()
	{
		m_RightUIControl.Show();
		// Moves the main camera to local X 0.099 over half a second.
		LeanTween.moveLocalX(Camera.main.gameObject,0.099f,0.5f);
	}
}
