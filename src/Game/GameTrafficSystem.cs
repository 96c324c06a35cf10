/*
 * Decides which traffic direction may pass, based on the latest light change, and answers through
 * the pass-state signal. A light change is stored and immediately broadcast as verdicts for both
 * directions. A car's request gets a verdict for its own direction alone.
 */
using UnityEngine;
using TabTale;
using ZenmeNia;

namespace Game
{
    public class GameTrafficSystem : GameView
    {
        #region - Private Attributes -
        /// <summary>
        /// Only the last light change is kept; a later change from any light replaces both values.
        /// </summary>
        private GameTrafficLightType m_CurrLightType;
        private GameTrafficDirection m_CurrLightDirection; 
        #endregion

        #region - Init & Release -
        protected override void AddListeners()
        {
            base.AddListeners();
            lightChangeSignal.AddListener(OnLightChange);
            requestPassSignal.AddListener(OnRequestPass);
        }

        protected override void RemoveListeners()
        {
            lightChangeSignal.RemoveListener(OnLightChange);
            requestPassSignal.RemoveListener(OnRequestPass);
            base.RemoveListeners();
        }
        #endregion

        #region - Event Handlers -

        #region - Binding Injections -
        [Inject]
		public GameTrafficLightChangeSignal lightChangeSignal { get; set; }
        #endregion

        #region - Binding Injections -
        [Inject]
        public GameTrafficPassStateSendSignal passStateSendSignal { get; set; }
        private void OnLightChange(GameTrafficLightType lightType, GameTrafficDirection direction)
        {
            m_CurrLightType = lightType;
            m_CurrLightDirection = direction;
            // Both directions are answered, so cars already waiting react to the change without
            // requesting again.
            SendPassState(GameTrafficDirection.South_North);
            SendPassState(GameTrafficDirection.Ease_West);
        }
        #endregion

        #region - Binding Injections -
        [Inject]
        public GameTrafficRequestPassSignal requestPassSignal { get; set; }
        #endregion

        private void OnRequestPass(GameTrafficDirection direction)
        {
            SendPassState(direction);
        } 
        #endregion

        #region - Private Methods -
        private void SendPassState(GameTrafficDirection direction)
        {
            passStateSendSignal.Dispatch(direction, IsDirectionAllowPassed(direction));
        }

        private bool IsDirectionAllowPassed(GameTrafficDirection direction)
        {
            // Green lets the light's own direction pass and red lets the crossing direction pass.
            // Yellow, or any other combination, refuses, so red for Ease_West allows only
            // South_North.
            if (direction == m_CurrLightDirection && m_CurrLightType == GameTrafficLightType.Green)
            {
                return true;
            }
            if (direction != m_CurrLightDirection && m_CurrLightType == GameTrafficLightType.Red)
            {
                return true;
            }
            return false;
        } 
        #endregion
    } 
}
