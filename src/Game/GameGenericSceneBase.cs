using System;
using TabTale;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The manager of a scene. Start sets up the character, then play starts; the UI buttons' clicks
    /// come in by id or by name, and the keys of closed popups through OnPopupClose. Back returns to
    /// the scene the player came from. TallenorMainController ends the scene before the next one.
    /// </summary>
    public class GameGenericSceneBase : GameView
    {
        [Inject]
        public GameGLDControl gldControl { get; set; }

        [Inject]
        public GameGlobalData GlobalData { get; set; }

        [Inject]
        public TallenorGlobalRecordModel globalRecordModel { get; set; }

        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        [Inject]
        public TallenorMainController m_MainController { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        [Inject]
        public TallenorPopupClosedSignal popupClosedSignal { get; set; }

        protected TallenorRoleEntity m_CurRole;

        /// <summary>
        /// The scene is not bought: play waits until it is.
        /// </summary>
        protected bool m_SceneLock;

        public TallenorRoleEntity CurRole
        {
            get { return m_CurRole; }
        }

        /// <summary>
        /// The scene Back returns to: the one the player came from, else the map.
        /// </summary>
        public TallenorSceneID BackSceneID
        {
            get { return GlobalData.BackToSceneID == TallenorSceneID.None ? TallenorSceneID.Map : GlobalData.BackToSceneID; }
        }

        protected override void Start()
        {
            base.Start();
            initCharacter();
            AddSceneLock();
            if (!m_SceneLock)
            {
                PlayStart();
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            uiButtonClickSignal.AddListener(OnUIButtonClick);
            popupClosedSignal.AddListener(OnPopupClosed);
        }

        protected override void RemoveListeners()
        {
            uiButtonClickSignal.RemoveListener(OnUIButtonClick);
            popupClosedSignal.RemoveListener(OnPopupClosed);
            base.RemoveListeners();
        }

        /// <summary>
        /// Shows the player's character in the scene.
        /// </summary>
        protected virtual void initCharacter()
        {
            m_CurRole = roleControl.CurRole;
            m_CurRole.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hands the character back to the role control, which keeps it between scenes.
        /// </summary>
        protected virtual void cleanCharacter()
        {
            if (m_CurRole != null)
            {
                roleControl.KeepRole(m_CurRole);
            }
            m_CurRole = null;
        }

        protected virtual void PlayStart()
        {
        }

        protected void SendFlurry_EnterStylingScene(GameGLDStylingStateType type)
        {
            TallenorFlurry.LogEvent("Enter_Styling_Scene", "Scene", type.ToString());
        }

        /// <summary>
        /// A scene the player has not bought is locked: the lock popup offers its store product.
        /// </summary>
        protected virtual void AddSceneLock()
        {
            if (GlobalData.IsSceneLock(GlobalData.CurSceneID))
            {
                m_SceneLock = true;
                TallenorMainController.ShowSceneLockPopup(GlobalData.GetSceneStoreID(GlobalData.CurSceneID), DateTime.MinValue);
            }
        }

        /// <summary>
        /// The scene was bought while its lock popup was open: play starts.
        /// </summary>
        protected virtual void OnUnLock()
        {
            m_SceneLock = false;
            PlayStart();
        }

        /// <summary>
        /// When the lock popup closes, the scene unlocks if it was bought, else the player goes back.
        /// </summary>
        private void OnPopupClosed(string key)
        {
            if (key == TallenorMainController.SceneLockPopupKey && m_SceneLock)
            {
                if (GlobalData.IsSceneLock(GlobalData.CurSceneID))
                {
                    OnBackButtonClick();
                }
                else
                {
                    OnUnLock();
                }
                return;
            }
            OnPopupClose(key);
        }

        protected virtual void PlayEnd()
        {
        }

        /// <summary>
        /// Ends the scene before the next one is entered: play ends and the character is handed back
        /// before the scene's objects go.
        /// </summary>
        public void EndScene()
        {
            // A scene that ends no longer waits for its purchase, so closing its lock popup now
            // does nothing.
            m_SceneLock = false;
            PlayEnd();
            cleanCharacter();
        }

        private void OnUIButtonClick(TallenorUINormalButton button)
        {
            if (!button.handleClick)
            {
                return;
            }
            if (button.ButtonID != TallenorUIButtonID.None)
            {
                OnButtonClickWithButtonId(button, button.ButtonID);
            }
            else
            {
                OnButtonClickWithButtonName(button, button.ButtonKey);
            }
        }

        protected virtual void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
        {
            switch (buttonID)
            {
                case TallenorUIButtonID.Common_Back:
                    OnBackButtonClick();
                    break;
                case TallenorUIButtonID.Common_Complete:
                    EnterNextScene();
                    break;
            }
        }

        protected virtual void OnButtonClickWithButtonName(TallenorUINormalButton button, string pButtonName)
        {
        }

        protected virtual void OnPopupClose(string key)
        {
        }

        protected virtual void OnBackButtonClick()
        {
            TallenorMainController.EnterScene(BackSceneID);
        }

        /// <summary>
        /// Leaves a finished scene for the one the player came from.
        /// </summary>
        protected virtual void EnterNextScene()
        {
            TallenorMainController.EnterScene(BackSceneID);
        }
    }
}
