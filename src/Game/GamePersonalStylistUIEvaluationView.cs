/*
 * Shows or hides the like and dislike buttons as the show-evaluation signal asks. It turns a tap
 * on either button into the like signal's verdict, true for like. Both listeners are added and
 * removed together with the view's own listeners.
 */
using TabTale;
using UnityEngine;
using ZenmeNia;

namespace Game
{
    /// <summary>
    /// The like and dislike buttons, shown once the role has tried an outfit on; a tap sends the
    /// verdict and hides them.
    /// </summary>
    public class GamePersonalStylistUIEvaluationView : GameView
    {
        [SerializeField]
        private TallenorTweenShowOrHide m_ShowOrHide;

        [SerializeField]
        private TallenorUINormalButton m_LikeButton;

        [SerializeField]
        private TallenorUINormalButton m_DislikeButton;

        [Inject]
        public GamePersonalStylistUIShowEvaluationSignal uiShowEvaluationSignal { get; set; }

        [Inject]
        public GamePersonalStylistUIEvaluationLikeSignal uiEvaluationLikeSignal { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        protected override void AddListeners()
        {
            base.AddListeners();
            uiShowEvaluationSignal.AddListener(OnShow);
            uiButtonClickSignal.AddListener(OnButtonClick);
        }

        /// <summary>
        /// Removes the same two listeners that AddListeners adds, so the view stops answering
        /// either signal once it goes.
        /// </summary>
        protected override void RemoveListeners()
        {
            uiShowEvaluationSignal.RemoveListener(OnShow);
            uiButtonClickSignal.RemoveListener(OnButtonClick);
            base.RemoveListeners();
        }

        private void OnShow(bool show)
        {
            if (show)
            {
                m_ShowOrHide.Show();
            }
            else
            {
                m_ShowOrHide.Hide();
            }
        }

        private void OnButtonClick(TallenorUINormalButton button)
        {
            // Every UI button dispatches the shared click signal, so only this view's two buttons
            // are handled and any other click is ignored.
            if (button == m_LikeButton || button == m_DislikeButton)
            {
                m_ShowOrHide.Hide();
                uiEvaluationLikeSignal.Dispatch(button == m_LikeButton);
            }
        }
    }
}
