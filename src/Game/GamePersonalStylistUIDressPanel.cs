/*
 * Shows a grid of dress or prop items for the personal stylist panel, paged in groups of
 * itemDisplayCount. InitItemList or InitPropItemList creates the item instances. Then InitGrid
 * sizes the grid and parks it one page before the first item, and InitItemPosDatas collects the
 * unlocked items. m_FirstItemIndex is a float index of the top visible item. Button paging
 * (SwitchItemGroup) and free scrolling (OnPanelScrolled) both update it. m_IsGroupSwitching blocks
 * clicks and scroll updates while a page tween runs.
 */
namespace Game
{
	using ZenmeNia;
	using System;
	using System.Collections.Generic;
	using TabTale;
	using UnityEngine;
	using UnityEngine.UI;

	public class GamePersonalStylistUIDressPanel : GameView
	{
		public int itemTotalCount = 20;
		public int itemDisplayCount = 5;

		[Header("Item")]
		[SerializeField]
		GridLayoutGroup m_Grid;
		RectTransform m_GridRectTrans;
		float m_GridStartPosY;
		float m_DisplayHeight;

		[SerializeField]
		GamePersonalStylistUIDressItem m_ItemPrefab = null;
		GamePersonalStylistUIDressItem[] m_Items;
		float m_FirstItemIndex;

		[SerializeField]
		GamePersonalStylistUIPropItem m_PropItemPrefab = null;

		[Header("Button")]
		public TallenorUISelectableButton prevButton;
		public TallenorUISelectableButton nextButton;
		bool m_IsGroupSwitching;


		protected override void AddListeners()
		{
			base.AddListeners();
			uiButtonClickSignal.AddListener(OnSwitchButtonClick);
		}

		protected override void RemoveListeners()
		{
			uiButtonClickSignal.RemoveListener(OnSwitchButtonClick);
			base.RemoveListeners();
		}


		public void Show(Action endAction = null)
		{
			// Tweens from the parked index (-itemDisplayCount) to 0. With 5 per page that takes 5
			// * 0.5 / 5 = 0.5 s.
			SwitchItemGroup(0.0f, endAction);
		}

		public void Hide(Action endAction = null)
		{
			ShowSwitchButtons(false);
			// Slides the whole panel down by 768 units over 0.5 s. The switch buttons are turned
			// off first.
			LeanTween.moveLocalY(this.gameObject, -768.0f, 0.5f)
				.setEase(LeanTweenType.easeInOutQuad)
				.onComplete = endAction;
		}


		public void InitItemList(Dictionary<TallenorRandomIdGenerator, List<TallenorRoleDressItemHolder>> categoryItemIdGenerators)
		{
			// With no categories, the item array is empty and grid setup is skipped entirely.
			if (categoryItemIdGenerators.Count <= 0)
			{
				m_Items = new GamePersonalStylistUIDressItem[0];
				return;
			}

			int generatedCount = 0;
			// Ceiling division spreads itemTotalCount across the categories. For example, 20 items
			// over 3 categories gives (20 + 2) / 3 = 7 each: 7 + 7 + 6, stopping at 20.
			int categoryItemCount = (itemTotalCount + categoryItemIdGenerators.Count - 1) / categoryItemIdGenerators.Count;
			var itemHolders = new TallenorRoleDressItemHolder[itemTotalCount];

			categoryItemIdGenerators.ForEach((idGenerator, categoryItemHolders) =>
			{
				// Categories with an empty generator are skipped, so generatedCount can end below
				// itemTotalCount. Only the first generatedCount slots of itemHolders are then
				// used.
				if (idGenerator.Count <= 0 || generatedCount >= itemTotalCount)
				{
					return;
				}

				for (int i = 0; i < categoryItemCount; i++)
				{
					itemHolders[generatedCount++] = categoryItemHolders[idGenerator.RandomId];
					if (generatedCount >= itemTotalCount)
					{
						break;
					}
				}
			});

			m_Items = new GamePersonalStylistUIDressItem[generatedCount];
			// Reorders the picked holders by drawing their indices from a generator sized to the
			// generated count, so items from different categories are mixed.
			var shuffleIdGenerator = new TallenorRandomIdGenerator(m_Items.Length);
			for (int i = 0; i < m_Items.Length; i++)
			{
				m_Items[i] = GenerateItem(itemHolders[shuffleIdGenerator.RandomId]);
			}

			InitGrid();
			InitItemPosDatas();
		}

		void InitGrid()
		{
			if (m_Grid == null)
			{
				m_Grid = GetComponentInChildren<GridLayoutGroup>(true);
			}
			m_GridRectTrans = m_Grid.transform as RectTransform;

			m_GridStartPosY = 0.0f;
			float gridHeight = 0.0f;
			if (m_Items.Length > 0)
			{
				// For example, with cell height 100, spacing 10, vertical padding 20 and 12 items,
				// gridHeight = 1200 + 110 + 20 = 1330. With 5 visible, the display height is 500 +
				// 40 = 540, and the start Y is -(1330 - 540) / 2 = -395.
				gridHeight = m_Grid.cellSize.y * m_Items.Length + m_Grid.spacing.y * (m_Items.Length - 1) + m_Grid.padding.vertical;
				m_DisplayHeight = m_Grid.cellSize.y * itemDisplayCount + m_Grid.spacing.y * (itemDisplayCount - 1);
				m_GridStartPosY = -(gridHeight - m_DisplayHeight) / 2;
			}
			m_GridRectTrans.SetHeight(gridHeight);

			// Parks the grid one page before index 0, so Show always animates in from there.
			m_FirstItemIndex = -itemDisplayCount;
			var posY = GetGridPosY(m_FirstItemIndex);
			m_GridRectTrans.SetLocal_Y(posY);

			ShowSwitchButtons(false);
		}

		float GetGridPosY(float firstItemIndex)
		{
			// Each index step moves by one cell plus one spacing. With 100/10, index 5 is start +
			// 550. Fractional indices from scrolling fall between cells.
			var posY = m_Grid.cellSize.y * firstItemIndex + m_Grid.spacing.y * firstItemIndex;
			posY = m_GridStartPosY + posY;
			return posY;
		}

		GamePersonalStylistUIDressItem GenerateItem(TallenorRoleDressItemHolder itemHolder)
		{
			var item = TallenorLoad.Instantiate<GamePersonalStylistUIDressItem>(m_ItemPrefab.gameObject, m_Grid.transform, TallenorLoad.TransStayOption.Non);
			item.Init(itemHolder);
			return item;
		}


		public void InitPropItemList(List<TallenorRoleDressHolder> propHolders)
		{
			// The same ceiling division as for dress items: 20 items over 3 props gives 7 rounds.
			var categoryItemCount = (itemTotalCount + propHolders.Count - 1) / propHolders.Count;
			var propDressItemHolders = new Dictionary<string, List<TallenorRoleDressItemHolder>>();

			propHolders.ForEach((propHolder) =>
			{
				// Each prop contributes the items of its "stylist" scene holder. Add throws if two
				// props share an id.
				var sceneHolder = propHolder.SceneHolderDic.GetValue("stylist");
				propDressItemHolders.Add(propHolder.id, sceneHolder.itemHolders);
			});

			var propItems = new List<GamePersonalStylistUIPropItem>(itemTotalCount);
			// Round-robin: takes the i-th item of each prop in turn, so props alternate in the
			// list. A prop with fewer items just drops out of later rounds; the list stops at
			// itemTotalCount.
			for (int i = 0; i < categoryItemCount; i++)
			{
				propDressItemHolders.ForEach((propId, itemHolders) =>
				{
					if (i < itemHolders.Count && propItems.Count < itemTotalCount)
					{
						propItems.Add(GeneratePropItem(propId, itemHolders[i]));
					}
				});
			}

			m_Items = propItems.ToArray();
			InitGrid();
			InitItemPosDatas();
		}

		GamePersonalStylistUIPropItem GeneratePropItem(string propId, TallenorRoleDressItemHolder itemHolder)
		{
			var item = TallenorLoad.Instantiate<GamePersonalStylistUIPropItem>(m_PropItemPrefab.gameObject, m_Grid.transform, TallenorLoad.TransStayOption.Non);
			item.propId = propId;
			item.Init(itemHolder);
			return item;
		}


		[Inject]
		public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }


		void SwitchItemGroup(float firstItemIndex, Action endAction = null)
		{
			// Keeps the target page inside 0 to (items - itemDisplayCount).
			firstItemIndex = Mathf.Clamp(firstItemIndex, 0.0f, m_Items.Length - itemDisplayCount);

			m_IsGroupSwitching = true;
			// The scroll rect is disabled during the tween, so the user cannot drag while the grid
			// moves.
			ScrollRect.enabled = false;
			var gridPosY = GetGridPosY(firstItemIndex);
			// Duration is 0.5 s per full page of distance. For example, from index 2.3 a Next
			// click targets Round(7.3) = 7, which takes 4.7 * 0.5 / 5 = 0.47 s.
			var moveTime = Mathf.Abs(firstItemIndex - m_FirstItemIndex) * 0.5f / itemDisplayCount;
			LeanTween.moveLocalY(m_Grid.gameObject, gridPosY, moveTime)
				.setEase(LeanTweenType.easeInOutQuad)
				.onComplete = () =>
				{
					m_FirstItemIndex = firstItemIndex;
					UpdateSwitchButtonsStatus();
					m_IsGroupSwitching = false;
					ScrollRect.enabled = true;

					if (endAction != null)
					{
						endAction.Invoke();
					}
				};
		}

		void UpdateSwitchButtonsStatus()
		{
			// Rounds the scroll-driven float index before comparing against the item count.
			int firstItemIndex = Mathf.RoundToInt(m_FirstItemIndex);
			EnableSwitchButton(nextButton, (firstItemIndex + itemDisplayCount) < m_Items.Length);
			EnableSwitchButton(prevButton, (firstItemIndex > 0));
		}

		void ShowSwitchButtons(bool show)
		{
			EnableSwitchButton(prevButton, show);
			EnableSwitchButton(nextButton, show);
		}

		void EnableSwitchButton(TallenorUISelectableButton button, bool enabled)
		{
			button.enabled = enabled;
			// Disabled buttons are marked selected, and enabled ones unselected.
			button.IsSelected = !enabled;
		}

		void OnSwitchButtonClick(TallenorUINormalButton button)
		{
			if (!button.UseButtonID || m_IsGroupSwitching)
			{
				return;
			}

			switch (button.ButtonID)
			{
				case TallenorUIButtonID.PersonalStylist_DressPrev:
					// Rounding snaps a fractional, scrolled position to a whole item index before
					// paging.
					SwitchItemGroup(Mathf.Round(m_FirstItemIndex - itemDisplayCount));
					break;
				case TallenorUIButtonID.PersonalStylist_DressNext:
					SwitchItemGroup(Mathf.Round(m_FirstItemIndex + itemDisplayCount));
					break;
			}
		}


		ScrollRect m_ScrollRect;
		ScrollRect ScrollRect
		{
			get
			{
				if (m_ScrollRect == null)
				{
					// Looked up lazily on first use, so the scroll listener is attached only once.
					m_ScrollRect = GetComponentInChildren<ScrollRect>(true);
					m_ScrollRect.onValueChanged.AddListener(OnPanelScrolled);
				}
				return m_ScrollRect;
			}
		}

		void OnPanelScrolled(Vector2 pos)
		{
			if (m_IsGroupSwitching)
			{
				return;
			}

			int totalMoveRange = m_Items.Length - itemDisplayCount;
			// In the scroll rect, pos.y of 1 is the top and 0 is the bottom. For example, with 12
			// items and 5 visible the range is 7, and pos.y = 0.5 gives index 3.5.
			float firstItemIndex = Mathf.Clamp(totalMoveRange * (1.0f - pos.y), 0.0f, totalMoveRange);
			// Changes below 0.0001 are ignored, which avoids redundant button updates.
			if (TallenorMath.Approximately(firstItemIndex, m_FirstItemIndex, 0.0001f))
			{
				return;
			}

			m_FirstItemIndex = firstItemIndex;
			UpdateSwitchButtonsStatus();
		}


		GameInCameraPosData[] m_IdlePosDatas;
		public GameInCameraPosData[] IdlePosDatas
		{
			get
			{
				return m_IdlePosDatas;
			}
		}

		void InitItemPosDatas()
		{
			var posDatas = new List<GameInCameraPosData>();
			for (int i = 0; i < m_Items.Length; i++)
			{
				var item = m_Items[i];
				// Locked items are left out of IdlePosDatas. Each unlocked item is recorded with a
				// zero offset, its UI camera and its transform.
				if (item.IsLocked)
				{
					continue;
				}

				var posData = new GameInCameraPosData(
					Vector3.zero,
					item.uiCamera,
					item.transform);
				
				posDatas.Add(posData);
			}
			m_IdlePosDatas = posDatas.ToArray();
		}
	}
}
