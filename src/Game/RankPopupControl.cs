/*
 * Shows the ranking list popup and, when the player's rank has changed, animates their row sliding
 * from the old rank to the new one while the rows in between shift by one. Init reads the layout
 * sizes and consumes the ShouldShowRanking flag to record the current and previous ranks, and
 * InitRankItemList in Start depends on those values. ShowPopup scales the panel in, then OnShow
 * scrolls to the old rank, then ShowRankAndGift plays ShowRankAnim and the gift opening. Touch
 * input stays disabled from the start of the show until the rank animation is over, and again
 * while closing.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using Game;
using TabTale;
using UnityEngine.UI;
using System.Linq;


public class RankPopupControl : TallenorGenericPopupBase
{

	[SerializeField]
	GameObject startPos;
	Vector3 startLocalPosition;
	[SerializeField]
	Transform grid;

	[SerializeField]
	ScrollRect mRankScroll;

	[SerializeField]
	ParticleSystem rankUpEffect;

	[SerializeField]
	TallenorTweenBase closeCloseAnim;

	[SerializeField]
	TallenorUINormalButton m_MaskButton;

	bool rankWentUp;

	bool rankIsChange;
	int curRank;
	int lastRank;

	Vector2 showItemPanelSize;
	Vector2 mScrollContentSize;

	GameObject mContent;
	Vector2 cellSize;

	[Inject]
	public GameGLDControl gldControl { get; set; }

	[SerializeField]
	bool StartFromOther;
	float minY;
	float maxY;
	TallenorDressItemLoader m_ItemLoader;
	[Inject]
	public RoleNameSetSignal m_NameSingal{get;set;}

	RankGiftControl m_GiftControl;

	RankItemControl m_MainRankItem;

	[Inject]
	public GameGlobalData GlobalData { get; set; }

	bool m_FromMapClick;

	public void SetFromMapClick()
	{
		m_FromMapClick = true;
	}

	public static RankPopupControl Create()
	{
		return TallenorMainController.ShowPopup<RankPopupControl>("RankPopup",TabTale.IModalMaskType.NonMasked,TallenorAudioID.None);
	}

	protected override void Init()
	{
		base.Init();
		startLocalPosition = m_ScaleParent.transform.localPosition;
		showItemPanelSize = mRankScroll.GetComponent<RectTransform>().GetSize();
		mContent=mRankScroll.content.gameObject;
		mScrollContentSize = mContent.GetComponent<RectTransform>().GetSize();
		minY = 0;
		// The scroll range is content height minus viewport height, so the content's local Y is
		// clamped to [0, maxY].
		maxY = mScrollContentSize.y - showItemPanelSize.y;
		cellSize = mContent.GetComponent<GridLayoutGroup>().cellSize;
		mContent.transform.SetLocal_Y(minY);
		// Dragging stays off until OnShow's scroll tween completes, so the user can't fight the
		// automatic scroll.
		mRankScroll.enabled = false;
		closeCloseAnim.enabled = false;

		
		if (gldControl.RoleProfileUnit.ShouldShowRanking)
		{
			// A positive RankingChange means the rank went up: Ranking 3 with RankingChange 2
			// gives lastRank 5, a move from 5 to 3.
			rankWentUp = gldControl.RoleProfileUnit.MainRoleProfile.RankingChange > 0;
			rankIsChange = true;
			curRank = gldControl.RoleProfileUnit.MainRoleProfile.Ranking;
			lastRank = curRank + gldControl.RoleProfileUnit.MainRoleProfile.RankingChange;
			// The flag is cleared so the change animation plays only on the first popup after it
			// is set.
			gldControl.RoleProfileUnit.ShouldShowRanking = false;

			string tag = rankWentUp ? "Up" : "Down";
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters.Add(tag,gldControl.RoleProfileUnit.MainRoleProfile.Ranking);
			TallenorFlurry.LogEvent("Ranking_Reached",parameters);
		}
		
		m_ItemLoader = TallenorLoad.GetOrAddComponent<TallenorDressItemLoader>(gameObject);
		m_GiftControl = this.GetComponentInChildren<RankGiftControl>();
		m_GiftControl.Init();
		m_MaskButton.enabled = false;

		if(m_FromMapClick)
		{
			TallenorFlurry.LogEvent("TopCharts_Button_Clicked","Day",m_GiftControl.GiftData.DayIndex);
		}

		if(m_GiftControl.m_InGuide)
		{
			TallenorFlurry.LogEvent("FirstTimeFlow_19_TopCharts");
		}
	}

	protected override void ShowPopup ()
	{
		m_MainController.TouchEnable = false;
		m_ScaleParent.transform.localScale = Vector3.zero;
		gameObject.SetActive(true);
		if (StartFromOther)
		{
			m_ScaleParent.transform.position = startPos.transform.position;
			LeanTween.moveLocal(m_ScaleParent, startLocalPosition, mNormalAniTime).setIgnoreTimeScale(true);
		}

		if (GlobalData.CurSceneID == TallenorSceneID.Contest)
		{
			// A tween from 0 to 0 acts only as a 0.5 s timer before the scale-in in the Contest
			// scene.
			LeanTween.value(gameObject, 0, 0, 0.5f).setOnComplete(()=> 
			{
				LeanTween.scale(m_ScaleParent, Vector3.one, mNormalAniTime).setIgnoreTimeScale(true).setOnComplete(()=> 
				{
					OnShowFinished();
					OnShow();
				});
			});
		}
		else
		{
			LeanTween.scale(m_ScaleParent, Vector3.one, mNormalAniTime).setIgnoreTimeScale(true).setOnComplete(()=> 
			{
				OnShowFinished();
				OnShow();
			});
		}
	}

	void OnShow()
	{
		int rank = rankIsChange ? lastRank : gldControl.RoleProfileUnit.MainRoleProfile.Ranking;
		// Centres the row in the viewport: with cell height 100, rank 5 and viewport 400 this
		// gives 400 + 50 - 200 = 250, then 250 / 2500 = 0.1 s.
		float endPos = cellSize.y * (rank - 1) + cellSize.y / 2 - showItemPanelSize.y / 2;
		endPos = Mathf.Clamp(endPos, minY, maxY);
		// Scrolls at 2500 units per second, with 0.1 s used when the target is the top.
		float animTime = endPos <= 0? 0.1f : endPos / 2500f;
		LeanTween.moveLocalY(mContent, endPos, animTime).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=> 
		{
			mRankScroll.enabled = true;
			// The close control is enabled here only when the rank changed.
			if(gldControl.RoleProfileUnit.MainRoleProfile.RankingChange != 0)
			{
				closeCloseAnim.enabled = true;
			}

			StartCoroutine(ShowRankAndGift());
		});
	}

	IEnumerator ShowRankAndGift()
	{
		yield return ShowRankAnim();
		yield return new WaitForSeconds(0.5f);
		// Touch comes back after the rank animation and a 0.5 s pause, before the gift opens.
		m_MainController.TouchEnable = true;
		yield return m_GiftControl.PlayOpenGift();
		if(ContestData.Instance.InFirstGuide)
		{
			var guideManager = CCGuideManager.Create(closeCloseAnim.transform);
			guideManager.ShowHandClick(closeCloseAnim.transform.position);
		}
	}

	protected override void OnUIButtonClick(TallenorUINormalButton button)
	{
		base.OnUIButtonClick(button);
		if(button.ButtonKey == "rank_set_name")
		{
			m_MainRankItem.SetNameEdit();
		}
		else if(button.ButtonKey == "popup_close_rank")
		{
			CloseBtnClick();
		}
	}

	protected override void CloseBtnClick()
	{
		m_MainController.TouchEnable = false;
		if (StartFromOther)
		{
			LeanTween.move(m_ScaleParent, startPos.transform.position, mNormalAniTime).setEase(LeanTweenType.easeInOutSine);
		}
		LeanTween.scale(m_ScaleParent, Vector3.zero, mNormalAniTime).setEase(LeanTweenType.easeInOutSine).setIgnoreTimeScale(true).setOnComplete(()=> 
		{
			ClosePopup();
			m_MainController.TouchEnable = true;
		});
	}

	protected override void Start()
	{
		base.Start();
		InitRankItemList();

	}

	/// <summary>
	/// Fills the rows in the order before the change, so ShowRankAnim can move them into the new
	/// order. idList must hold at least grid.childCount ids.
	/// </summary>
	void InitRankItemList()
	{
		var idList = gldControl.RoleProfileUnit.RankingRoleIds;
		int needShowItemCount = grid.childCount;
		if (rankIsChange == false)
		{
			for (int i = 0; i < needShowItemCount; i++)
			{
				var rankItem = grid.GetChild(i).GetComponent<RankItemControl>();
				rankItem.SetData(gldControl.RoleProfileUnit.GetRoleProfile(idList[i]), i + 1);
				if (rankItem.isMainData)
				{
					m_MainRankItem = rankItem;
				}
			}
		} 
		else
		{
			for (int i = 0; i < needShowItemCount; i++)
			{
				var rankItem = grid.GetChild(i).GetComponent<RankItemControl>();
				int index = i + 1;
				// From 5 to 3, row 5 shows the player (idList[2]); rows 3 and 4 show idList[3] and
				// idList[4], the roles now ranked one lower.
				if (index == lastRank)
				{
					rankItem.SetData(gldControl.RoleProfileUnit.GetRoleProfile(idList[curRank - 1]), index);
				}
				else if (RankInRange(index))
				{
					int shift = rankWentUp ? 1 : -1;
					rankItem.SetData(gldControl.RoleProfileUnit.GetRoleProfile(idList[i + shift]), index);
				}
				else
				{
					rankItem.SetData(gldControl.RoleProfileUnit.GetRoleProfile(idList[i]), index);
				}

				if (rankItem.isMainData)
				{
					m_MainRankItem = rankItem;
				}

			}

		}


	}

	/// <summary>
	/// Inclusive range between the two ranks without the old rank: for 5→3 it is ranks 3 and 4.
	/// </summary>
	bool RankInRange(int rank)
	{
		int max = Mathf.Max(curRank, lastRank);
		int min = Mathf.Min(curRank, lastRank);
		return rank != lastRank && rank <= max && rank >= min;
	}

	protected override void OnShowFinished()
	{
		base.OnShowFinished();
		if (rankWentUp)
		{
			TallenorAudio.PlaySound(TallenorAudioID.Fireworks, false);
			rankUpEffect.Play();
		}

		if(GlobalData.CurSceneID == TallenorSceneID.Contest)
		{
			m_MaskButton.enabled = true;
		}


	}

	/// <summary>
	/// Moves the player's row by the rank difference in cells while rows in range move one cell the
	/// other way. It scrolls the content to the new rank over the same time and then gives each
	/// moved row its new index. The child order in the grid does not change.
	/// </summary>
	IEnumerator ShowRankAnim()
	{
		if (rankIsChange == false)
		{
			yield break;
		}
		yield return new WaitForSeconds(0.2f);
		var roleIds = gldControl.RoleProfileUnit.RankingRoleIds;
		int childCount = grid.childCount;
		// The keys are new ranks, so they are unique. For 5→3 the player's row gets key 3 and rows
		// 3 and 4 get keys 4 and 5.
		Dictionary<int,RankItemControl> needUpdateIndexItems = new Dictionary<int,RankItemControl>();
		var myRankItem = grid.GetChild(lastRank - 1).GetComponent<RankItemControl>();
		// For 5→3 the row rises 2 cells, over |3 - 5| * 0.1 = 0.2 s.
		float myRankEndY = myRankItem.transform.localPosition.y + (lastRank - curRank) * cellSize.y;
		needUpdateIndexItems.Add(curRank, myRankItem);
		float animtime = Mathf.Abs(curRank - lastRank) * 0.1f;
		LeanTween.scale(myRankItem.gameObject, Vector3.one * 1.05f, 0.3f);
		yield return new WaitForSeconds(0.3f);
		LeanTween.moveLocalY(myRankItem.gameObject, myRankEndY, animtime).setEase(LeanTweenType.easeInOutQuart).setOnComplete(()=> 
		{
			LeanTween.scale(myRankItem.gameObject, Vector3.one, 0.06f);
		});
		for (int i = 0; i < childCount; i++)
		{
			var showIndex = i + 1; //because i start from 0;
			if (RankInRange(showIndex))
			{
				var item = grid.GetChild(i).GetComponent<RankItemControl>();
				int shift = rankWentUp ? 1 : -1;
				var posy = item.transform.localPosition.y - shift * cellSize.y;
				int index = showIndex + shift;
				needUpdateIndexItems.Add(index, item);
				LeanTween.moveLocalY(item.gameObject, posy, animtime);
            }
		}

		float needMoveY = cellSize.y * (gldControl.RoleProfileUnit.MainRoleProfile.Ranking - 1) + cellSize.y / 2 - showItemPanelSize.y / 2;
		needMoveY = Mathf.Clamp(needMoveY, minY, maxY);
		LeanTween.moveLocalY(mContent, needMoveY, animtime).setEase(LeanTweenType.easeInOutQuart);
		yield return new WaitForSeconds(animtime);
		foreach (var index in needUpdateIndexItems.Keys)
		{
			needUpdateIndexItems[index].UpdateIndex(index);
		}
	}

	protected override void OnRegister ()
	{
		base.OnRegister();
		// Starts a timed event that OnUnRegister ends.
		TallenorFlurry.TimeStart("Rank_duration_unlocked");
		SceneEntryEvent();
	}

	protected override void OnUnRegister ()
	{
		base.OnUnRegister();
		TallenorFlurry.TimeEnd("Rank_duration_unlocked");
	}
	
	[Inject]
	public TallenorGlobalRecordModel GlobalRecordModel {get;set;}

	void SceneEntryEvent()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("Game_Duration", GlobalRecordModel.GameDuration);
		parameters.Add("Session_Number", GlobalRecordModel.SessionNumber);
		parameters.Add("Coins_Ballance", GlobalData.GetCurCoinBallance());

		TallenorFlurry.LogEvent("Rank_entry_unlocked", parameters);
	}


}

namespace Game
{
	public class RoleNameSetSignal : Signal<string>	{}
	/// <summary>
	/// Binds RoleNameSetSignal while the module is active and unbinds it before base cleanup.
	/// </summary>
	public class RankPopupModule : TallenorModuleBase 
	{
		protected override void InitSignals()
		{
			base.InitSignals();
			Bind<RoleNameSetSignal>();
		}

		protected override void CleanSignals()
		{
			Unbind<RoleNameSetSignal>();
			base.CleanSignals();
		}
	}
}
