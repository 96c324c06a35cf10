/*
 * Debug confirm popup with yes and no buttons. A click hides the tween entity and, once the hide
 * finishes, calls onButtonClicked with the choice and closes the AppModalView on the same object,
 * if there is one.
 */
using ZenmeNia;
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class GameDebugSkipRVPopup : GameView
    {
        [SerializeField]
        private TallenorTweenShowOrHide m_Entity;

        [SerializeField]
        private Button m_YesButton;

        [SerializeField]
        private Button m_NoButton;

        [Inject]
        public GameGlobalData gameGlobalData { get; set; }

        public Action<bool> onButtonClicked;

        protected override void Start()
        {
            base.Start();

            m_YesButton.onClick.AddListener(() =>
            {
                OnButtonClicked(true);
            });

            m_NoButton.onClick.AddListener(() =>
            {
                OnButtonClicked(false);
            });
        }

        private void OnButtonClicked(bool yes)
        {
            // A click while the entity is not shown is ignored, so only a shown popup can report a
            // choice.
            if (!m_Entity.IsShowed)
            {
                return;
            }

            m_Entity.Hide(() =>
            {
                if (onButtonClicked != null)
                {
                    onButtonClicked(yes);
                }

                var modalView = GetComponent<AppModalView>();
                if (modalView != null)
                {
                    modalView.Close();
                }
            });
        }
    }
}
