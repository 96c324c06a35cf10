/*
 * Adds item-button handling on top of TallenorMakeupControl. A click paints the item straight onto
 * the role, and a drag start caches the dragged button and its data for the base painting flow.
 * Which items are on the role is read from and written to the shared MakeupRoleData.Instance. That
 * record is checked so an item already applied does not trigger effects, selection or sound again.
 * The end-of-paint effect records a "Category_index" key in MakeupHistory and pays out gold when
 * the achievement call reports money. Button selection is kept to one button at a time, and
 * OnClear resets a category to index 0.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using ZenmeNia;
using Game;

public class MakeupNewControl : TallenorMakeupControl
{
	    MakeupItemButton m_SelectedButton;

    
	    MakeupItemButton m_CurDragButton;       


        #region 组件引用

        [SerializeField]
        MakeupEffectControl m_EffectControl;

        [SerializeField]
		GameMakeupUIControl m_UIControl;

        #endregion

        [Inject]
        public MakeupItemClickSignal makeupItemClickSignal { get; set; }

        [Inject]
        public MakeupItemDragStartSignal itemDragStartSignal { get; set; }

        [Inject]
        public GoldUpdateSignal goldUpdateSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();

            makeupItemClickSignal.AddListener(OnMakeupItemClick);
            itemDragStartSignal.AddListener(OnItemDragStart);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            makeupItemClickSignal.RemoveListener(OnMakeupItemClick);
            itemDragStartSignal.RemoveListener(OnItemDragStart);
        }

        protected List<string> MakeupHistory = new List<string>();


		public bool one = true;
	
        public void OnMakeupItemClick(MakeupItemButton button)
        {
                        //按下按钮
                        SetItemData(button.MakeupItemData);

                        if (m_CurrControlExecutor == null)
                            return;

                        //判断是否已经画在角色身上，已经画在角色身上不做反应
                        if (MakeupRoleData.Instance.ContainsData(button.MakeupItemData))
                            return;

                        // Order: paint, then the end effect (history and gold), then
                        // OnItemButtonWork, which records the item in MakeupRoleData.
                        m_CurrControlExecutor.PaintDirectly();

                        PlayPaintEndEffect();

                        OnItemButtonWork(button);

        }

        void OnItemDragStart(MakeupItemButton button)
        {
        
			m_CurDragButton = button;
                        SetItemData(button.MakeupItemData);

        }

        public override void PlayPaintEffect()
        {
                        base.PlayPaintEffect();
                        // Once painting starts, the finger hint in the child guide control is
                        // stopped.
                        GetComponentInChildren<MakeupGuideControl>().StopFinger();

                        // For colour painting the item is recorded during the drag, using the
                        // button cached by OnItemDragStart or SetCurDragButton.
                        if (m_CurrCategoryData.PaintData.paintType == TallenorMakeupPaintType.PaintColor)
                        {
                            //判断是否已经画在角色身上，已经画在角色身上不做反应
                            OnItemButtonWork(m_CurDragButton);
                        }

        }

        public override void PlayPaintEndEffect()
        {
                        base.PlayPaintEndEffect();
                        if (m_CurrCategoryData.PaintData.paintType == TallenorMakeupPaintType.PaintTexture)
                        {
                            TallenorAudio.PlaySound(TallenorAudioID.Open_Coins, false);
                        }
                        // Example: category Lipstick with index 3 gives the key "Lipstick_3". Gold
                        // is dispatched only when SetMakeUpAchievements returns true.
                        string lookKey = m_CurrItemData.Category.ToString() + "_" + m_CurrItemData.m_Index.ToString();
                        
                        int money  = 0;
                        if (GameCenterData.Instance.SetMakeUpAchievements(lookKey, out money))
                        {
                            goldUpdateSignal.Dispatch(money, false);
                        }

                        // Keys are stored once, so IsRoleMakeuped turns true after the first key
                        // is recorded.
                        if(!MakeupHistory.Contains(lookKey))
                        {
                            MakeupHistory.Add(lookKey);
                        }
        }

        protected override void PlayFaceEffect()
        {
                        // 改变角色表情
			base.PlayFaceEffect();
			//只在第一次化妆的时候播放声音
			if(one)
				{
					one = false;
					TallenorAudio.PlaySound(TallenorAudioID.Open_Coins, false);
				}
                        
        }

		public static void SetRandomEye(TallenorRoleEntity role)
			{
				Material eyeColorMat = role.Body.GetRenderer(TallenorRoleRendererID.EyeBall).material;

				// Random.Range on ints leaves out the upper bound, so the number is 1 to 10. With
				// "d3" this gives paths "texture/eye/eyecolor_001" to "eyecolor_010".
				string sPath = string.Format("texture/eye/eyecolor_{0:d3}", Random.Range(0, 10) + 1);

				eyeColorMat.mainTexture = UnityEngine.Resources.Load<Texture2D>(sPath);
			}




        #region 其他方法

        public bool IsRoleMakeuped()
        {
            if (MakeupHistory.Count == 0)
                return false;
            else
                return true;
        }

        public void SetCurDragButton(MakeupItemButton button)
        {
	            m_CurDragButton = button;
	            //缓存当前交换画笔数据
	            SetItemData(button.MakeupItemData);

        }

        /// <summary>
        /// Data already on the role is skipped. Otherwise the item is recorded, its button
        /// selected, and the category effect and sound played.
        /// </summary>
        private void OnItemButtonWork(MakeupItemButton button)
        {
            //判断是否已经画在角色身上，已经画在角色身上不做反应
            if (MakeupRoleData.Instance.ContainsData(button.MakeupItemData))
                return;

            MakeupRoleData.Instance.SetData(button.MakeupItemData);
            SetSelectButton(button);
            m_EffectControl.Play(button.MakeupItemData.Category);
            TallenorAudio.PlaySound(TallenorAudioID.Open_Coins, false);
        }

        public void SetSelectButton(MakeupItemButton button)
        {
            // The new button is selected before the old one is deselected. Clicking the same
            // button again leaves it selected.
            button.SetSelected();
            if (m_SelectedButton != null && m_SelectedButton != button)
            {
                m_SelectedButton.SetUnselected();
            }

            m_SelectedButton = button;
        }
        #endregion

        protected override void OnClear(TallenorMakeupCategory _category)
        {
                //是否已经清除了，防止连续两次点击清除处理
                if (MakeupRoleData.Instance.ContainsData(_category, 0))
                    return;

                base.OnClear(_category);
                MakeupRoleData.Instance.SetData(_category, 0);




                // After clearing, the category's index-0 button becomes the selected one.
                MakeupItemButton button = m_UIControl.GetItemButton(_category, 0);
                SetSelectButton(button);
                m_EffectControl.Play(_category);
        }
}
