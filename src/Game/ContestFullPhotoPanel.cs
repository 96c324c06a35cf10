/*
 * A popup shown while contest photos are generated. It fills its photo slots from playerPhotoDict
 * keys 1 and up, or falls back to m_AskSprite. Its progress bar creeps to 0.3 over 3 s on its own,
 * then follows values from signalCreateFactoryPhotoProgress, and the popup closes 1.5 s after a
 * value of 1 or more arrives. Two images scroll right in an endless loop meanwhile.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class ContestFullPhotoPanel : TallenorGenericPopupBase
    {
        [Inject]
        public ContestData contestData { get; set; }

        [SerializeField]
        Image m_ProgressMask;

        [SerializeField]
        Image m_ProImg1;
        [SerializeField]
        Image m_ProImg2;

        [SerializeField]
        Image[] m_ContentImages;

        private readonly int PRO_IMG_W = 600;
        [SerializeField]
        Sprite m_AskSprite;

        protected override void Start()
        {
            base.Start();

            m_ProgressMask.fillAmount = 0;
            m_ProImg1.transform.SetLocal_X(0);
            // The second strip sits one width (600) to the left of the first, so the pair covers
            // 1200 units.
            m_ProImg2.transform.SetLocal_X(m_ProImg1.transform.localPosition.x - PRO_IMG_W);
            for (int i = 0; i < m_ContentImages.Length; i++)
            {
                // Slot i shows photo key i+1; key 0 is not shown here.
                if (contestData.playerPhotoDict.ContainsKey(i + 1))
                {
                    m_ContentImages[i].sprite = CCTool.TextureToSprite(contestData.playerPhotoDict[i + 1]);
                }
                else
                {
                    m_ContentImages[i].sprite = m_AskSprite;
                    m_ContentImages[i].SetNativeSize();
                }
            }

            // Initial creep from 0 to 0.3 over 3 s, so the bar moves before any real progress
            // arrives.
            LeanTween.value(m_ProgressMask.gameObject, updateProgress, 0, 0.3f, 3f);
        }

        void updateProgress(float val)
        {
            m_ProgressMask.fillAmount = val;
        }

        /// <summary>
        /// Moves both strips 1 unit per frame, so speed depends on frame rate. A strip past 600
        /// jumps one width left of the other: a strip at 601 with the other at 1 moves to -599.
        /// </summary>
        void Update()
        {
            int movespeed = 1;
            m_ProImg1.transform.AddLocal_X(movespeed);
            m_ProImg2.transform.AddLocal_X(movespeed);

            if (m_ProImg1.transform.localPosition.x > PRO_IMG_W)
            {
                m_ProImg1.transform.SetLocal_X(m_ProImg2.transform.localPosition.x - PRO_IMG_W);
            }

            if (m_ProImg2.transform.localPosition.x > PRO_IMG_W)
            {
                m_ProImg2.transform.SetLocal_X(m_ProImg1.transform.localPosition.x - PRO_IMG_W);
            }
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            contestData.signalCreateFactoryPhotoProgress.AddListener(createPhotoHandler);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            contestData.signalCreateFactoryPhotoProgress.RemoveListener(createPhotoHandler);
        }

        void createPhotoHandler(float val)
        {
            // Cancels any running bar tween, including the initial creep, then tweens from the
            // current fill to the new value over 1 s.
            LeanTween.cancel(m_ProgressMask.gameObject);
            LeanTween.value(m_ProgressMask.gameObject, updateProgress, m_ProgressMask.fillAmount, val, 1);

            if (val >= 1)
            {
                LeanTween.delayedCall(1.5f, Finish);
            }
        }

        void Finish()
        {
            // Stops any tweens on the panel itself before closing.
            LeanTween.cancel(this.gameObject);
            this.ClosePopup();
        }
    }
}
