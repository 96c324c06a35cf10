/*
 * Drives one tap target in the contest catwalk minigame. The target rises from a fixed bottom
 * height to a target height, sinks back, and grades the player's tap. SetData has to run before
 * Start, because OnShow reads the target position, the positive flag and the photo flag when it
 * begins. A tap hides the main image, and OnShow checks that flag after the descent to tell an
 * untapped item from a tapped one. A positive tap is graded by height and pays coins through
 * PlayEffect, a negative tap dispatches the loser signal, and a photo item dispatches a photo
 * request. During the first guide, the first item can't be tapped until it reaches its peak, where
 * StartGuide pauses the game and shows a hand hint.
 */
namespace Game
{
    public class ContestCatwalkItemView : TabTale.GameView, UnityEngine.EventSystems.IEventSystemHandler, UnityEngine.EventSystems.IPointerDownHandler
    {
        UnityEngine.UI.Image m_MainImage;
        [UnityEngine.SerializeField]
        UnityEngine.Sprite[] PositiveImages;
        [UnityEngine.SerializeField]
        UnityEngine.Sprite[] PassiveImages;
        [UnityEngine.SerializeField]
        UnityEngine.Sprite[] EffectImages;
        [UnityEngine.SerializeField]
        UnityEngine.Sprite m_PhotoImage;

        [Inject]
        public GameGLDControl gldControl { get; set; }
        [Inject]
        public ContestData contestData { get; set; }
        [Inject]
        public GoldUpdateSignal goldSignal { get; set; }

        bool m_isPositive = false;
        /// <summary>
        /// Local position of the peak: x is used as the item's column and y as the height the item
        /// rises to.
        /// </summary>
        UnityEngine.Vector3 m_targetPos;
        /// <summary>
        /// World position of the gold icon, captured in SetData, which the flying coin tweens
        /// toward.
        /// </summary>
        UnityEngine.Vector3 m_GoldTargetPos;

        UnityEngine.GameObject m_GoldIcon;
        /// <summary>
        /// Set only by a positive tap (Perfect/Cool/Good) or by OnShow when a positive item goes
        /// untapped (Miss). PlayEffect picks its label sprite from this value.
        /// </summary>
        ContestCatwalkEffectType effectType;

        [UnityEngine.SerializeField]
        public UnityEngine.ParticleSystem m_Boom;
        [UnityEngine.SerializeField]
        public UnityEngine.ParticleSystem m_PhotoFly;
        [UnityEngine.SerializeField]
        public UnityEngine.ParticleSystem m_BadEffect;

        bool m_isPhoto = false;
        bool m_isFirst = false;

        /// <summary>
        /// Local Y where the item starts and where it ends its descent.
        /// </summary>
        readonly int POS_BTM_Y = -450;
        /// <summary>
        /// Grading distances below the peak: within 100 counts as Perfect and within 200 counts as
        /// Cool. Anything lower counts as Good.
        /// </summary>
        readonly int EFFECT_POS_PREFECT = 100;
        readonly int EFFECT_POS_COOL = 200;
        string m_PlayerPhotoPose = string.Empty;
        /// <summary>
        /// Cleared by SetData for the first guided item and set again by StartGuide, so the first
        /// tap can only land once the hand hint is showing.
        /// </summary>
        bool isCanClick = true;

        private CCGuideManager guideManager;

        void UnityEngine.EventSystems.IPointerDownHandler.OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // A hidden image means this item was already tapped, so repeat taps are ignored.
            if (!m_MainImage.enabled || !isCanClick) return;
            // OnShow's end-of-descent branches all require the image to be enabled, so hiding it
            // here keeps OnShow from dispatching or destroying a second time.
            m_MainImage.enabled = false;
            LeanTween.cancel(gameObject);
            StopCoroutine(OnShow());
            // guideManager is only set by StartGuide, so this runs only for the guided item and
            // resumes the game StartGuide paused.
            if(guideManager != null){
                guideManager.HideHandClick();
                guideManager = null;
                ZenmeNia.TallenorMainController.Instance.ResumeGame();
            }

            if (m_isPhoto)
            {
                m_PhotoFly.Stop();
                m_Boom.Play();
                UnityEngine.Object.Destroy(m_PhotoFly.gameObject);

                ContestAnimationData aniData = new ContestAnimationData(ContestAnimationData.AnimationType.Game);
                // GetPhoneIndex returning -1 sends the plain take-photo signal; otherwise the
                // factory builds one main-role photo in the pose captured in SetData.
                if (aniData.GetPhoneIndex(m_PlayerPhotoPose) == -1)
                {
                    contestData.signalTakePhoto.Dispatch();
                }
                else
                {
                    contestData.signalPhotoFactoryCreatePhoto.Dispatch(1, ContestPhotoFactoryType.MainRole, m_PlayerPhotoPose);   
                }
                // The one-second delay lets the boom particles play before the item is removed.
                UnityEngine.Object.Destroy(this.gameObject, 1);
            }
            else if(m_isPositive)
			{
                ZenmeNia.TallenorAudio.PlayOnTarget(this.gameObject, TallenorAudioID.Contest_Plosive, false);

                // Compares the tap height with the peak. Example with a peak at y 300: a tap at
                // 250 is above 200, giving Perfect. A tap at 150 is above 100, giving Cool. A tap
                // at 50 gives Good.
                if (transform.localPosition.y > m_targetPos.y - EFFECT_POS_PREFECT)
					effectType = ContestCatwalkEffectType.Perfect;
				else if(transform.localPosition.y > m_targetPos.y - EFFECT_POS_COOL)
					effectType = ContestCatwalkEffectType.Cool;
				else
					effectType = ContestCatwalkEffectType.Good;
				StartCoroutine(PlayEffect());
			}
            else
            {
                m_BadEffect.Play();
                contestData.signalRolePlayLoser.Dispatch();
                ZenmeNia.TallenorAudio.PlayOnTarget(this.gameObject, TallenorAudioID.Contest_Miss, false);
                // The delay keeps the item alive for a second so the bad-effect particles can
                // play.
                UnityEngine.Object.Destroy(this.gameObject, 1);
            }
        }

        void Start()
        {
            m_MainImage = GetComponent<UnityEngine.UI.Image>();
            StartCoroutine(OnShow());
        }

        /// <summary>
        /// Must be called before Start runs OnShow. goldIcon must be non-null, because its position
        /// is read right away.
        /// </summary>
        public void SetData(UnityEngine.Vector3 targetPos, bool isPositive, UnityEngine.GameObject goldIcon, bool isPhoto, bool isFirst)
        {
            m_targetPos = targetPos;
            m_isPositive = isPositive;

            m_GoldIcon = goldIcon;
            m_GoldTargetPos = m_GoldIcon.transform.position;
            m_isPhoto = isPhoto;
            m_isFirst = isFirst;

            if(contestData.InFirstGuide && m_isFirst){
                isCanClick = false;
            }

            if (isPhoto)
                m_PlayerPhotoPose = contestData.roleUsedPoseName;
        }

         System.Collections.IEnumerator OnShow()
        {
            UnityEngine.Sprite[] sourceSprites = m_isPositive? PositiveImages: PassiveImages;
            if (m_isPhoto)
            {
                m_MainImage.sprite = m_PhotoImage;
                m_PhotoFly.Play();
            }
            else
            {
                int index = UnityEngine.Random.Range(0, sourceSprites.Length);
                m_MainImage.sprite = sourceSprites[index];
            }

            // Hidden for one frame and only shown after being moved to the bottom of its column,
            // so it never appears at its spawn position.
            m_MainImage.enabled = false;
            yield return new UnityEngine.WaitForEndOfFrame();

            transform.SetLocal_X(m_targetPos.x);
            transform.SetLocal_Y(POS_BTM_Y);
            m_MainImage.enabled = true;

            // Photo items move more slowly: each leg takes 1.25 s instead of 1 s. The descent
            // reuses the same time.
            float time = m_isPhoto ? 1.25f: 1f;
            LeanTween.moveLocalY(this.gameObject, m_targetPos.y, time).setEase(LeanTweenType.easeOutQuad);
            yield return new UnityEngine.WaitForSeconds(time);

            // The hand hint appears exactly at the peak, which is where a Perfect tap is possible.
            if(contestData.InFirstGuide && m_isFirst){
                StartGuide();
            }

            LeanTween.moveLocalY(this.gameObject, POS_BTM_Y, time).setEase(LeanTweenType.easeInQuad);
            yield return new UnityEngine.WaitForSeconds(time);

            // An untapped photo still triggers its photo request, using the same choice as a tap,
            // but is destroyed at once with no effect.
            if (m_isPhoto && m_MainImage.enabled) {
                 ContestAnimationData aniData = new ContestAnimationData(ContestAnimationData.AnimationType.Game);
                if (aniData.GetPhoneIndex(m_PlayerPhotoPose) == -1)
                {
                    contestData.signalTakePhoto.Dispatch();
                }
                else
                {
                    contestData.signalPhotoFactoryCreatePhoto.Dispatch(1, ContestPhotoFactoryType.MainRole, m_PlayerPhotoPose);   
                }
                UnityEngine.Object.Destroy(this.gameObject);
            } else if (effectType == ContestCatwalkEffectType.Idle && m_MainImage.enabled && m_isPositive)
            {
                effectType = ContestCatwalkEffectType.Miss;
                StartCoroutine(PlayEffect());
            }
            else if (m_MainImage.enabled)
            {
                UnityEngine.Object.Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// Pauses the game, places the hand hint at this item's world position under the same
        /// parent, and unlocks tapping.
        /// </summary>
        void StartGuide(){
            ZenmeNia.TallenorMainController.Instance.PauseGame();
            guideManager = CCGuideManager.Create(transform.parent);
            guideManager.ShowHandClick(transform.position);
            isCanClick = true;
        }

        /// <summary>
        /// Shows the grade label and, unless the grade is Miss, flies a coin to the gold icon and
        /// pays the reward. It then destroys the item 1.2 s after starting in both cases.
        /// </summary>
        System.Collections.IEnumerator PlayEffect()
        {
            UnityEngine.GameObject effectGO = new UnityEngine.GameObject();
            ZenmeNia.TallenorLoad.SetParent(effectGO, transform, ZenmeNia.TallenorLoad.TransStayOption.Non);
            effectGO.transform.SetLocal_Y(40);

            UnityEngine.UI.Image imageComponent = effectGO.AddComponent<UnityEngine.UI.Image>();
			// The label does not block raycasts, so it can't swallow taps meant for the items
			// behind it.
			imageComponent.raycastTarget = false;

			// EffectImages is indexed 0 to 3 for Perfect, Cool, Good and Miss, so it needs at
			// least four sprites. The Miss label sits higher, at 100 instead of 40.
			switch(effectType)
			{
				case ContestCatwalkEffectType.Perfect:
				imageComponent.sprite = EffectImages[0];
				break;
				case ContestCatwalkEffectType.Cool:
				imageComponent.sprite = EffectImages[1];
				break;
				case ContestCatwalkEffectType.Good:
				imageComponent.sprite = EffectImages[2];
				break;
				case ContestCatwalkEffectType.Miss:
                imageComponent.sprite = EffectImages[3];  
                effectGO.transform.SetLocal_Y(100);
                break;
			}
            imageComponent.SetNativeSize();

            // The label is moved under the item's parent while keeping its world position. It then
            // stays put while the item moves and survives the item's destruction.
            UnityEngine.Vector3 localPos = transform.parent.InverseTransformPoint(effectGO.transform.position);
            effectGO.transform.parent = transform.parent;
            effectGO.transform.localPosition = localPos; 

            yield return new UnityEngine.WaitForEndOfFrame();

            // The label floats up 100 units over one second and destroys itself, independent of
            // the item's lifetime.
            LeanTween.moveLocalY(effectGO, effectGO.transform.localPosition.y + 100, 1.0f).setOnComplete(() => {
                 if (effectGO != null) UnityEngine.Object.Destroy(effectGO);
            });
            
            contestData.signalCatwalkEffect.Dispatch(effectType);
            
            if(effectType != ContestCatwalkEffectType.Miss){
                m_Boom.Play();

                float moveTime = 0.5f;
                // The coin is spawned in the parent's space at the item's current position. It
                // then tweens to the gold icon while shrinking to 0.6 over 0.5 s.
                UnityEngine.GameObject goldGO = ZenmeNia.TallenorLoad.Instantiate("Gold_Prefab", transform.parent, ZenmeNia.TallenorLoad.TransStayOption.Non);

                localPos = transform.parent.InverseTransformPoint(this.transform.position);
                goldGO.transform.localPosition = localPos;

                LeanTween.move(goldGO, m_GoldTargetPos, moveTime).setEase(LeanTweenType.easeInOutSine);
                LeanTween.scale(goldGO, UnityEngine.Vector3.one*0.6f, moveTime).setEase(LeanTweenType.easeInOutSine).setOnComplete(()=>{
                    if (goldGO != null) UnityEngine.Object.Destroy(goldGO);
                });
                yield return new UnityEngine.WaitForSeconds(moveTime);
            
                ZenmeNia.TallenorAudio.PlayOnTarget(this.gameObject, TallenorAudioID.Coins_Drop, false);
                // Coins are credited only after the flight finishes, together with the gold update
                // signal and the icon's arrival animation.
                int coinNum = gldControl.MiniGameUnit.GetRewardCoinNumForTapGoodButton();
                gldControl.RoleProfileUnit.IncreaseMainRoleCurrency(coinNum, true, "Contest_Minigame");
                goldSignal.Dispatch(coinNum, false);
                m_GoldIcon.transform.parent.GetComponentInParent<GameGoldPlayControl>().PlayGoldArrive();

                // Waits out the rest of the 1.2 s (0.7 s here), so both paths hold the item for
                // the same total time.
                yield return new UnityEngine.WaitForSeconds(1.2f - moveTime);
            }
            else
            {
                yield return new UnityEngine.WaitForSeconds(1.2f);
            }

			m_GoldIcon = null;
			UnityEngine.Object.Destroy(this.gameObject);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
