/*
 * Displays the styling-state heart count and bonus percentage on the map and animates changes to
 * them. On register both values are filled from the state unit without animation. Each fly signal
 * spawns a heart that tweens from a world position into the heart icon. On arrival the values are
 * re-read, counted up and pulsed, an explosion effect plays, and signals report the new heart
 * count and, from three hearts on, move the role. m_CurrHeartCount and m_CurrBonusPercent hold the
 * last shown values, which the count-up tweens start from.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using Game;
using TabTale;

namespace Game
{
    public class GameMapUIStateBonusBar : GameView
    {
        #region - Public Attributes -
        [SerializeField]
        private Image m_HeartImage;
        [SerializeField]
        private Text m_HeartText;
        [SerializeField]
        private Text m_StateText;
        [SerializeField]
        private GameObject m_HeartFlyPrefab;
        [SerializeField]
        private ParticleSystem m_HeartExplosionEffect;
        #endregion

        #region - Private Attributes -
        private int m_CurrHeartCount;
        private float m_CurrBonusPercent;
        #endregion

        #region - Init & Release -
        protected override void OnRegister()
        {
            base.OnRegister();
            InitStateBonus();
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            uiStylingSceneStateBonusFlySignal.AddListener(OnStylingSceneStateBonusFly);
        }

        protected override void RemoveListeners()
        {
            uiStylingSceneStateBonusFlySignal.RemoveListener(OnStylingSceneStateBonusFly);
            base.RemoveListeners();
        }
        #endregion

        #region - Event Handlers -

        #region - Binding Injections -
        [Inject]
        public GameMapUIStylingSceneStateBonusFlySignal uiStylingSceneStateBonusFlySignal { get; set; }
        #endregion

        #region - Binding Injections -
        [Inject]
        public GameMapUIStylingSceneStateBonusFlyEndSignal uiStylingSceneStateBonusFlyEndSignal { get; set; }
        #endregion

        #region - Binding Injections -
        [Inject]
        public GameMapRoleMoveToFrontOrBackSignal roleMoveToFrontOrBackSignal { get; set; }
        #endregion

        #endregion	

        #region - Binding Injections -
        [Inject]
        public GameGLDControl gldControl { get; set; } 
        #endregion

        #region - Private Methods -
        private void InitStateBonus()
        {
            // The pair holds the heart count first and the bonus as a fraction second, so 0.4
            // becomes 40. Any decimals are dropped by the format in UpdateBonusText.
            var pair = gldControl.StateUnit.GetStylingStateTotalBonusData(false);
            UpdateHeartText(pair.First);
            UpdateBonusText(pair.Second * 100);
        }

        private void OnStylingSceneStateBonusFly(Vector3 startPos)
        {
            // The heart is parented to the heart image, so tweening its local position to zero
            // lands it on the icon. Setting its world position afterwards places it at the source.
            var flyHeartGo = TallenorLoad.Instantiate(m_HeartFlyPrefab, m_HeartImage.transform, TallenorLoad.TransStayOption.Non);
            flyHeartGo.transform.position = startPos;
            LeanTween.moveLocal(flyHeartGo, Vector3.zero, 1f).setEase(LeanTweenType.easeInQuart).onComplete = () =>
            {
                TallenorAudio.PlaySound(TallenorAudioID.Box_Open, false);
                UpdateStateBonus();
                StartCoroutine(TallenorWait.WaitForTime(0.75f, () => {
                    Destroy(flyHeartGo);
                }));
            };
        }

        private void UpdateStateBonus()
        {
            var pair = gldControl.StateUnit.GetStylingStateTotalBonusData(false);
            var heartCount = pair.First;
            var bonusPercent = Mathf.RoundToInt(pair.Second * 100);
            UpdateHeart(heartCount);
            UpdateBonus(bonusPercent);

            m_HeartExplosionEffect.Play();
            // This is dispatched after UpdateHeart, so listeners receive the new count.
            uiStylingSceneStateBonusFlyEndSignal.Dispatch(m_CurrHeartCount);
            if (heartCount >= 3)
            {
                roleMoveToFrontOrBackSignal.Dispatch(false);
            }
        }

        private void UpdateBonus(float bonusPercent)
        {
            // Cancelling every tween on the text object stops an earlier count-up and pulse. The
            // new count-up starts from m_CurrBonusPercent, which each step writes. The scale is
            // reset because a cancelled pulse may leave the text enlarged.
            LeanTween.cancel(m_StateText.gameObject);
            LeanTween.value(m_StateText.gameObject, (percent) =>
            {
                UpdateBonusText(percent);
            }, m_CurrBonusPercent, bonusPercent, 1f).onComplete = () =>
            {
                UpdateBonusText(bonusPercent);
            };
            m_StateText.transform.localScale = Vector3.one;
            LeanTween.scale(m_StateText.gameObject, Vector3.one * 1.3f, 0.5f).setRepeat(2).setLoopPingPong();
        }

        private void UpdateBonusText(float bonusPercent)
        {
            m_CurrBonusPercent = bonusPercent;
            // N0 prints no decimals, so a tween value of 37.6 shows "Bonus 38%".
            m_StateText.text = string.Format("Bonus {0:N0}%", m_CurrBonusPercent);
        }

        private void UpdateHeart(int heartCount)
        {
            // Both objects are cancelled and reset to unit scale before a fresh 0.15 s pulse, so
            // arrivals in quick succession do not stack their scaling.
            LeanTween.cancel(m_HeartText.gameObject);
            LeanTween.cancel(m_HeartImage.gameObject);
            UpdateHeartText(heartCount);

            m_HeartText.transform.localScale = Vector3.one;
            m_HeartImage.transform.localScale = Vector3.one;
            LeanTween.scale(m_HeartText.gameObject, Vector3.one * 1.3f, 0.15f).setRepeat(2).setLoopPingPong();
            LeanTween.scale(m_HeartImage.gameObject, Vector3.one * 1.3f, 0.15f).setRepeat(2).setLoopPingPong();
        }

        private void UpdateHeartText(int heartCount)
        {
            m_CurrHeartCount = heartCount;
            m_HeartText.text = m_CurrHeartCount.ToString();
        }
        #endregion
    }
}
