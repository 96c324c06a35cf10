/*
 * Drives the personal stylist dress UI: a lever that switches item panels, and a panel container
 * that shows one item panel at a time. Signals show or hide the lever and the container, and a
 * switch-prop signal moves the container into prop mode; button clicks either select an item or
 * pull the lever. A panel switch hides and destroys the current panel, then instantiates a new one
 * from the prefab. Once the new panel has shown, its idle positions go to the scene and scene idle
 * restarts. Item lists come from the current role's dress holders grouped by category, while prop
 * lists come from the global role config IDs.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;

namespace Game
{
	public class GamePersonalStylistUIDressControl : GameView
	{
		#region Lever
		[Header("Lever")]
		[SerializeField]
		private TallenorTweenShowOrHide m_LeverShowOrHide;
		/// <summary>
		/// Falls back to the child lever's TallenorTweenShowOrHide when the field is not set in the
		/// Inspector, and caches it; if no such child or component exists it stays null and is
		/// searched for again on each access.
		/// </summary>
		public TallenorTweenShowOrHide LeverShowOrHide
		{
			get
			{
				if (m_LeverShowOrHide == null)
				{
					GamePersonalStylistUIDressLever lever = GetComponentInChildren<GamePersonalStylistUIDressLever>();

					if (lever != null)
					{
						m_LeverShowOrHide = lever.GetComponent<TallenorTweenShowOrHide>();
					}
				}

				return m_LeverShowOrHide;
			}
		}

		/// <summary>
		/// Makes the finger prompt appear only on the first completed lever show of this control.
		/// </summary>
		private bool m_IsLeverPromptShowed = false;

		/// <summary>
		/// Both prompt points are in the lever's local space and converted with TransformPoint when
		/// shown, so they follow the lever wherever it sits.
		/// </summary>
		[SerializeField]
		private Vector3 m_LeverPromptStartPos = new Vector3(2f, -194f, 0f);
		[SerializeField]
		private Vector3 m_LeverPromptEndPos = new Vector3(2f, -324f, 0f);

		/// <summary>
		/// Created in OnRegister; every button click stops it, including clicks that are otherwise
		/// ignored.
		/// </summary>
		private CCGuideManager m_Guide;
		#endregion
	
		#region Panel
		[Header("Panel")]
		[SerializeField]
		private TallenorTweenShowOrHide m_PanelShowOrHide;
		[SerializeField]
		private RectTransform m_PanelListParent;
		[SerializeField]
		private GamePersonalStylistUIDressPanel m_PanelPrefab;
		
		/// <summary>
		/// A switch hides and destroys the current panel before the next one is instantiated, so
		/// the next-panel field is set only while the new panel's show animation runs.
		/// </summary>
		private GamePersonalStylistUIDressPanel m_CurrPanel;
		private GamePersonalStylistUIDressPanel m_NextPanel;

		[SerializeField]
		private TallenorUISelectableButton m_PanelPrevButton;
		[SerializeField]
		private TallenorUISelectableButton m_PanelNextButton;

		/// <summary>
		/// Set by SwitchPanel and cleared only in the new panel's show callback, so lever pulls
		/// during a switch are dropped.
		/// </summary>
		private bool m_IsPanelSwitching;
		
		[Header("Item")]
		public string[] itemCategoryIds = new string[]
		{
			"dress",
			"top",
			"bottom",
			"shoes",
		};

		public GameRoleID[] propIds = new GameRoleID[]
		{
			GameRoleID.Prop_01,
			GameRoleID.Prop_02,
			GameRoleID.Prop_03,
			GameRoleID.Prop_04,
			GameRoleID.Prop_05,
		};

		/// <summary>
		/// One TallenorRandomIdGenerator per category, sized to that category's item count; null
		/// until InitDressConfigs has run.
		/// </summary>
		private Dictionary<TallenorRandomIdGenerator, List<TallenorRoleDressItemHolder>> m_CategoryItemIdGenerators;
		private GamePersonalStylistUIDressItem m_CurrSelectedItem;

		/// <summary>
		/// Set to true by the switch-prop signal and not cleared in this class, so from then on
		/// each new panel lists props and lever pulls no longer switch panels.
		/// </summary>
		private bool m_ShouldShowPropPanel = false;

		private List<TallenorRoleDressHolder> m_PropHolders;
		#endregion

		[Inject]
		public TallenorUIButtonClickSignal uIButtonClickSignal { get; set; }

		[Inject]
		public GamePersonalStylistUIShowDressLeverSignal uiShowDressLeverSignal { get; set; }

		[Inject]
		public GamePersonalStylistUIShowDressPanelSignal uiShowDressPanelSignal { get; set; }

		[Inject]
		public GamePersonalStylistRequestAddDressSignal requestAddDressSignal { get; set; }

		[Inject]
		public TallenorAssetControl assetControl { get; set; }

		[Inject]
		public TallenorRoleControl roleControl { get; set; }

		[Inject]
		public GamePersonalStylistUISwitchPropPanelSignal uiSwitchPropPanelSignal { get; set; }
		
		[Inject]
		public GameGlobalData gameGlobalData { get; set; }
		
		[Inject]
		public GameMapSceneIdleSignal sceneIdleSignal { get; set; }
		[Inject]
		public GameMapSceneIdleSetPosDataSignal sceneIdleSetPosDataSignal { get; set; }

		#region MonoBehaviour
		protected override void OnRegister()
		{
			base.OnRegister();

			// InitDressConfigs reads roleControl.CurRole.Dress, so it is deferred through
			// TallenorWait with a check on CurRole instead of being called here.
			StartCoroutine(TallenorWait.WaitForFunc
			               (
				()=>
					{
						return roleControl.CurRole == null;
					},
				()=>
					{
						InitDressConfigs();
					}
			));

			// Both paging buttons start disabled; each new panel gets references to them in
			// ShowNextPanel.
			m_PanelPrevButton.enabled = false;
			m_PanelPrevButton.IsSelected = true;
			m_PanelNextButton.enabled = false;
			m_PanelNextButton.IsSelected = true;

			m_Guide = CCGuideManager.Create(transform);
		}

		protected override void AddListeners()
		{
			base.AddListeners();

			uiShowDressPanelSignal.AddListener(OnShowDressPanel);
			uIButtonClickSignal.AddListener(OnButtonClick);
			uiSwitchPropPanelSignal.AddListener(OnSwitchPropPanelSignal);
			uiShowDressLeverSignal.AddListener(OnShowDressLever);
		}

		protected override void RemoveListeners()
		{
			uiShowDressPanelSignal.RemoveListener(OnShowDressPanel);
			uIButtonClickSignal.RemoveListener(OnButtonClick);
			uiSwitchPropPanelSignal.RemoveListener(OnSwitchPropPanelSignal);
			uiShowDressLeverSignal.RemoveListener(OnShowDressLever);
			
			base.RemoveListeners();
		}

		private void OnButtonClick(TallenorUINormalButton button)
		{
			m_Guide.Stop();

			// Clicks count only while the panel container is shown.
			if (!m_PanelShowOrHide.IsShowed)
			{
				return;
			}
			if (button is GamePersonalStylistUIDressItem)
			{
				SelectDressItem(button as GamePersonalStylistUIDressItem);
			}
			else
			{
				switch (button.ButtonID)
				{
					case TallenorUIButtonID.PersonalStylist_DressLever:
					{
						if (!m_ShouldShowPropPanel)
						{
							TallenorFlurry.LogEvent("PersonalStylist_Lever_Used");
							SwitchPanel();
						}
						break;
					}
				}
			}
		}
		
		private void OnShowDressLever(bool show)
		{
			if (show)
			{
				// The prompt is placed once the show tween completes, reading the lever's
				// transform at that point.
				LeverShowOrHide.Show(()=>
				                              {
					if (!m_IsLeverPromptShowed)
					{
						m_IsLeverPromptShowed = true;

						Vector3 promptStartPos = LeverShowOrHide.transform.TransformPoint(m_LeverPromptStartPos);
						Vector3 promptEndPos = LeverShowOrHide.transform.TransformPoint(m_LeverPromptEndPos);
						m_Guide.ShowFinger(promptStartPos, promptEndPos, false);
					}
				});
			}
			else
			{
				LeverShowOrHide.Hide(null);
			}
		}

		private void OnShowDressPanel(bool show)
		{
			if (show)
			{
				m_PanelShowOrHide.Show(()=>
                {
					// The first show builds a panel through SwitchPanel, which restarts idle
					// itself once the panel has shown; a kept panel only needs idle resumed.
					if (m_CurrPanel == null)
					{
						SwitchPanel();
					}
					else
					{
						sceneIdleSignal.Dispatch(true);
					}
				});
			}
			else
			{
				// Idle stops before the hide tween starts.
				sceneIdleSignal.Dispatch(false);

				m_PanelShowOrHide.Hide(null);
			}
		}
		
		private void ShowNextPanel()
		{
			m_NextPanel = TallenorLoad.Instantiate<GamePersonalStylistUIDressPanel>(m_PanelPrefab.gameObject, m_PanelListParent, TallenorLoad.TransStayOption.Non);
			m_NextPanel.prevButton = m_PanelPrevButton;
			m_NextPanel.nextButton = m_PanelNextButton;

			// The mode flag is read at creation time, so a panel keeps its item or prop content
			// until it is replaced.
			if (!m_ShouldShowPropPanel)
			{
				m_NextPanel.InitItemList(m_CategoryItemIdGenerators);
			}
			else
			{
				m_NextPanel.InitPropItemList(PropHolders);
			}

			m_NextPanel.Show(()=>
			{
				m_CurrPanel = m_NextPanel;
				m_NextPanel = null;
				
				m_IsPanelSwitching = false;

				// Idle positions are set before idle is turned on; SwitchPanel cleared them with
				// null at the start of the switch.
				sceneIdleSetPosDataSignal.Dispatch(m_CurrPanel.IdlePosDatas);
				sceneIdleSignal.Dispatch(true);
			});
		}

		private void SwitchPanel()
		{
			if (m_IsPanelSwitching)
				return;

			m_IsPanelSwitching = true;

			sceneIdleSignal.Dispatch(false);
			sceneIdleSetPosDataSignal.Dispatch(null);
			
			if (m_CurrPanel != null)
			{
				// The panel is destroyed only after its hide tween finishes, and the next one is
				// built from that callback.
				m_CurrPanel.Hide(()=>
				{
					Destroy(m_CurrPanel.gameObject);
					m_CurrPanel = null;
					
					ShowNextPanel();
				});
			}
			else
			{
				ShowNextPanel();
			}
		}

		/// <summary>
		/// Merges item holders from every scene holder by category. Example: two scene holders with
		/// 3 and 2 tops give one top list of 5, and a generator created with 5.
		/// </summary>
		private void InitDressConfigs()
		{
			TallenorRoleDressHolder dressHolder = roleControl.CurRole.Dress.DressHolder;

			//按CategoryID以ItemHolder为类型构建Dictionary
			Dictionary<string, List<TallenorRoleDressItemHolder>> categoryItemHolders
			= new Dictionary<string, List<TallenorRoleDressItemHolder>>(itemCategoryIds.Length);

			dressHolder.sceneHolders.ForEach((sceneHolder)=>
			{
				for (int i = 0; i < itemCategoryIds.Length; i++)
				{
					string categoryId = itemCategoryIds[i];

					List<TallenorRoleDressItemHolder> itemHolders = sceneHolder.GetItemHolders(categoryId);

					if (itemHolders == null || itemHolders.Count <= 0)
						continue;
					
					if (categoryItemHolders.ContainsKey(categoryId))
					{
						categoryItemHolders[categoryId].AddRange(itemHolders);
					}
					else
					{
						// The first list found is copied, so AddRange for later scene holders
						// extends this copy and not the scene holder's own list.
						categoryItemHolders.Add(categoryId, new List<TallenorRoleDressItemHolder>(itemHolders));
					}
				}
			});

			m_CategoryItemIdGenerators
			= new Dictionary<TallenorRandomIdGenerator, List<TallenorRoleDressItemHolder>>(categoryItemHolders.Count);
			
			//为每个CategoryId对应的所有DressItemHolder都建立一个对应的IDGenerator
			categoryItemHolders.ForEach((categoryId,itemHolders)=>
			{
				m_CategoryItemIdGenerators.Add(new TallenorRandomIdGenerator(itemHolders.Count), itemHolders);
			});
		}

		private void SelectDressItem(GamePersonalStylistUIDressItem item)
		{
			// Re-clicking the selected item neither toggles it nor dispatches again.
			if (item == m_CurrSelectedItem)
			{
				return;
			}

			if (m_CurrSelectedItem != null)
			{
				m_CurrSelectedItem.IsSelected = false;
			}

			m_CurrSelectedItem = item;
	
			if (m_CurrSelectedItem != null)
			{
				m_CurrSelectedItem.IsSelected = true;
			}
			
			requestAddDressSignal.Dispatch(m_CurrSelectedItem);
		}

		/// <summary>
		/// Built once on first use and cached. Props with an empty config ID or no dress holder are
		/// skipped, so the list can be shorter than propIds, and an empty result is cached too.
		/// </summary>
		private List<TallenorRoleDressHolder> PropHolders
		{
			get
			{
				if (m_PropHolders == null)
				{
					TallenorAssetConfigHolder configHolder = assetControl.ConfigHolder;
					m_PropHolders = new List<TallenorRoleDressHolder>(propIds.Length);
					propIds.ForEach((propId)=>
					{
						string configId = gameGlobalData.GetRoleConfigID(propId);
						
						if (!string.IsNullOrEmpty(configId))
						{
							TallenorRoleDressHolder dressHolder = configHolder.GetRoleDressHolder(configId);
							
							if (dressHolder != null)
							{
								m_PropHolders.Add(dressHolder);
							}
						}
					});
				}

				return m_PropHolders;
			}
		}

		private void OnSwitchPropPanelSignal()
		{
			// The container is hidden first. The current panel is then destroyed without its own
			// hide tween, and with no current panel left OnShowDressPanel calls SwitchPanel, which
			// builds a prop panel.
			m_PanelShowOrHide.Hide(()=>
			{
				if (m_CurrPanel != null)
				{
					Destroy(m_CurrPanel.gameObject);
					m_CurrPanel = null;
				}
				m_ShouldShowPropPanel = true;

				OnShowDressPanel(true);
			});
		}
		#endregion
	}
}
