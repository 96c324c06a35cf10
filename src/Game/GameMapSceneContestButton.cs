/*
 * Map button that reports whether a touch hit its collider, plays a press effect, and shows glow
 * effects based on the styling-state heart count. On register it hides both effects and replays
 * the heart-count handler with the current total from gldControl. Each later bonus-fly-end signal
 * may then switch more effects on.
 */
using ZenmeNia;
using TabTale;
using UnityEngine;

namespace Game
{
    public class GameMapSceneContestButton : GameView
    {
        [SerializeField]
        private Collider m_TouchCollider;
        [SerializeField]
        private TallenorTweenScale m_BreatheEffect;
        [SerializeField]
        private GameObject m_HighlightEffectGo;


        protected override void OnRegister()
        {
            base.OnRegister();
            InitEffects();
        }

        [Inject]
        public GameMapUIStylingSceneStateBonusFlyEndSignal uiStylingSceneStateBonusFlyEndSignal {get;set;}

        [Inject]
        public GameGLDControl gldControl {get;set;}

        #region Api
        public bool Click(Collider collider)
        {
            // Falls back to the first child collider when none was assigned in the inspector. If
            // none is found, no touch counts as a hit.
            if (m_TouchCollider == null)
            {
                m_TouchCollider = GetComponentInChildren<Collider>();
            }
            if (m_TouchCollider == null)
            {
                return false;
            }

            if (collider == m_TouchCollider)
            {
                return true;
            }
            
            return false;
        }

        public void PlayClickEffect()
        {
            TallenorAudio.PlaySound(TallenorAudioID.Open_Fans, false);
            // Cancelling first keeps quick repeated clicks from stacking tweens: scale goes to 1.1
            // over 0.1s, then back to 1 over 0.1s.
            LeanTween.cancel(gameObject);
            LeanTween.scale(gameObject, Vector3.one * 1.1f, 0.1f).onComplete = () =>
            {
                LeanTween.scale(gameObject, Vector3.one, 0.1f);
            };
            // Needs m_TouchCollider to be set, either serialized or found by an earlier Click.
            TallenorLoad.Instantiate("map_entereffect", m_TouchCollider.transform.parent.transform, TallenorLoad.TransStayOption.Non);
        }
        #endregion

        #region  Event

        protected override void AddListeners()
        {
            base.AddListeners();
            uiStylingSceneStateBonusFlyEndSignal.AddListener(OnStylingSceneStateBonusFlyEnd);
        }

        protected override void RemoveListeners()
        {
            uiStylingSceneStateBonusFlyEndSignal.RemoveListener(OnStylingSceneStateBonusFlyEnd);
            base.RemoveListeners();
        }

        private void OnStylingSceneStateBonusFlyEnd(int heartCount)
        {
            // Thresholds stack: 3 or more hearts show both effects, exactly 2 shows only the
            // breathe effect, and fewer shows neither. Effects are only switched on here;
            // InitEffects is what turns them off.
            if (heartCount >= 3)
            {
                ShowHighlightEffect();
            }
            if (heartCount >= 2)
            {
                ShowBreatheEffect();
            }
        }
        #endregion

        #region  Effect

        private void InitEffects()
        {
            m_BreatheEffect.enabled = false;
            m_HighlightEffectGo.SetActive(false);

            Pair<int, float> totalBonusData = gldControl.StateUnit.GetStylingStateTotalBonusData(false);
            OnStylingSceneStateBonusFlyEnd(totalBonusData.First);
        }

        private void ShowBreatheEffect()
        {
            m_BreatheEffect.enabled = true;
        }

        private void ShowHighlightEffect()
        {
            m_HighlightEffectGo.SetActive(true);
        }
        #endregion
    }
}
