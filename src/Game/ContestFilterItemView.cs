/*
 * Shows one photo filter as a selectable thumbnail in the contest filter step. SetData must run
 * before Start, since OnSetData reads the index at once to set up the lock state, then waits a few
 * frames before sizing the thumbnail and applying the filter material. A click either asks the
 * lock control to unlock the item or toggles selection and broadcasts the index, or -1, through
 * signalChangeFilter, which every item listens to so that only one stays selected. Item 0 also
 * shows a repeating hand hint until it is used.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine;
using TabTale;
using UnityEngine.UI;

namespace Game
{
	public class ContestFilterItemView : TallenorUISelectableButton 
	{
		#region inspector
		[SerializeField]
		private Image m_ContentImage;
		#endregion

		public GameInstaFilterData data;
		int m_Index;
		readonly int MAX_W = 160;
		readonly int MAX_H = 180;
		Coroutine guideCoroutine;
		Sprite m_CurSprite;
		CCGuideManager guideManager;
		bool isHideGuide;
		protected GameButtonStateControl m_StateControl;

		[Inject]
		public ContestData contestData{ get; set; }

		protected override void Start()
		{
			base.Start();

			StartCoroutine(OnSetData());

			
		}

		protected override void AddListeners()
		{
			base.AddListeners();
			contestData.signalChangeFilter.AddListener(ChangeFilterHandler);
		}

		protected override void RemoveListeners()
		{
			base.RemoveListeners();
			contestData.signalChangeFilter.RemoveListener(ChangeFilterHandler);
		}

		public void SetData(int index,Sprite sprite)
		{
			m_Index = index;
			m_CurSprite = sprite;
			GameInstaFilterType filterType = (GameInstaFilterType)index;
			// The index doubles as the GameInstaFilterType value used to look up the filter data.
			data = contestData.FilterDataDic[filterType];
		}

		IEnumerator OnSetData()
		{
            if (m_Index == 0)
            {
                guideCoroutine = StartCoroutine(ShowHandGuide());
            }

            InitStore();
            // Staggers loading: items 0 to 4 wait one frame, later ones index × 2 frames, e.g.
            // item 7 waits 14.
            if (m_Index < 5)
				yield return TallenorWait.WaitForFrame(1, null);
			else
				yield return TallenorWait.WaitForFrame(m_Index * 2, null);
			
			m_ContentImage.sprite = m_CurSprite;
			// Fits the sprite in a 160×180 box keeping its aspect ratio: a 400×300 sprite first
			// gets width 240, too wide, so it becomes 160×120; a 200×400 sprite gets 90×180.
			float tmpW = MAX_H * m_CurSprite.rect.width / m_CurSprite.rect.height;
			float tmpH;
			if (tmpW > MAX_W)
			{
				tmpH = MAX_W * m_CurSprite.rect.height / m_CurSprite.rect.width;
				tmpW = MAX_W;
			}
			else
			{
				tmpH = MAX_H;
			}

			RectTransform imgRtf = m_ContentImage.GetComponent<RectTransform>();
			imgRtf.SetSize(new Vector2(tmpW, tmpH));

			m_ContentImage.material = data.GenerateFilterMaterial();
			m_ContentImage.SetMaterialDirty();
		}

		public void SetSprite(Sprite sprite)
		{
			m_CurSprite = sprite;
			m_ContentImage.sprite = m_CurSprite;
		}

		protected override void OnClick()
		{
			if (m_Index == 0)
			{
				HideHandGuide();
			}
			// A locked item only asks its state control to unlock and is not selected.
			if (m_StateControl != null && !m_StateControl.IsPurchased)
			{
				m_StateControl.Work();
				return;
			}
			
			// A second click on the selected item clears the filter by sending -1.
			if( IsSelected ) {
				IsSelected = false;
				contestData.signalChangeFilter.Dispatch (-1);
			}else {
				IsSelected = true;
				contestData.signalChangeFilter.Dispatch (m_Index);
			}

		}

		void ChangeFilterHandler(int index)
		{
			// Every item, the sender included, syncs its selection to the broadcast index.
			IsSelected = (index == m_Index);

			if(m_Index == 0)
			{
				HideHandGuide();
			}
		}

		[Inject]
		public TallenorGlobalRecordModel globalRecordModel { get; set; }

		void InitStore()
		{
			TallenorLockableItemData tempData = new TallenorLockableItemData();

			// In Test_A and the default case even indices are unlocked and odd ones use the RV
			// lock; Test_B leaves all unlocked. OnReleased routes the control's release back to
			// OnClick.
			int line = m_Index % 2;
			GamePersonalStylistUIDressLever.LeverStateModel lever = new GamePersonalStylistUIDressLever.LeverStateModel();
			lever.ClearTempUnlockFlags();

			switch (globalRecordModel.CurGPType)
			{
				case GPType.Test_A:
					tempData.itemId = string.Format("Contest_PostProcessing_{0}", m_Index.ToString());
					tempData.storeProductId = TallenorStoreID.AllItems_A;

					tempData.price = 0;

					if (line == 0)
					{
						tempData.lockType = TallenorLockType.Non;
					}
					else if (line == 1)
					{
						tempData.lockType = TallenorLockType.RV;
					}

					m_StateControl = GetComponentInChildren<GameButtonStateControl>();
					m_StateControl.InitState(tempData, lever);

					m_StateControl.OnReleased = OnClick;
					break;
				case GPType.Test_B:
					tempData.itemId = string.Format("Contest_PostProcessing_{0}", m_Index.ToString());
					tempData.storeProductId = TallenorStoreID.FullVersion_B;

					tempData.price = 0;
					tempData.lockType = TallenorLockType.Non;

					m_StateControl = GetComponentInChildren<GameButtonStateControl>();
					m_StateControl.InitState(tempData, lever);

					m_StateControl.OnReleased = OnClick;
					break;
				default:
					tempData.itemId = string.Format("Contest_PostProcessing_{0}", m_Index.ToString());
					tempData.storeProductId = TallenorStoreID.AllItems;

					tempData.price = 0;

					if (line == 0)
					{
						tempData.lockType = TallenorLockType.Non;
					}
					else if (line == 1)
					{
						tempData.lockType = TallenorLockType.RV;
					}

					m_StateControl = GetComponentInChildren<GameButtonStateControl>();
					m_StateControl.InitState(tempData, lever);

					m_StateControl.OnReleased = OnClick;
					break;
			}
		}

        IEnumerator ShowHandGuide()
        {
            // Outside the first guide the hint waits 3 s first; it then shows for 2.5 s and hides
            // for 5 s, repeating until HideHandGuide sets isHideGuide.
            if (!contestData.InFirstGuide)
            {
                yield return new WaitForSeconds(3f);
            }

            if (isHideGuide)
            {
                yield break;
            }

            guideManager = CCGuideManager.Create(transform);
            while(true)
            {
                if (!isHideGuide)
                {
                    guideManager.ShowHandClick(transform.position);
                }
                else
                {
                    yield break;
                }

                yield return new WaitForSeconds(2.5f);
                guideManager.HideHandClick();
                yield return new WaitForSeconds(5f);
            }
        }

        public void HideHandGuide()
        {
            isHideGuide = true;
            if (guideCoroutine != null)
            {
                StopCoroutine(guideCoroutine);
            }
            
            if(guideManager != null)
            {
                guideManager.HideHandClick();
            }
        }

        protected override void OnDestroy()
		{
			m_CurSprite = null;
			base.OnDestroy();
		}
	}
}
