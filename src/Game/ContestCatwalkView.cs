/*
 * Runs the contest catwalk mini-game and the photo choice that follows it. Closing the how-to-play
 * popup starts a camera move and then a progress tween whose length is the round duration. While
 * the tween runs, OnLoop spawns catwalk items and OnUpdateProgress switches the model's animation
 * phase ahead of each of three photo windows. OnCreatePhotoItemHandler spawns at most one photo
 * item per signal once a window opens, and hit and miss effects arrive through contestData
 * signals. When the tween completes, CheckFullPhoto scores the round and ChangeToSelect enlarges
 * the photos for the player to pick, with isMoving blocking picks until they land.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using TabTale;
using UnityEngine;
using UnityEngine.UI;


namespace Game
{
    public class ContestCatwalkView : GameView
    {
        #region inspector
        [SerializeField]
        private GameObject CatwalkParent;
        [SerializeField]
        private GameObject m_ImageShield;
        [SerializeField]
        private GameObject m_btnNext;
        [SerializeField]
        private GameObject m_GoldTarget;
        [SerializeField]
        private GameObject[] m_SmallPhotos;
        [SerializeField]
        private GameObject[] m_BigPhotos;
        [SerializeField]
        private Image CatwalkProgressImage;

	    [SerializeField]
	    private TimerFrameRotate m_Timer;
        #endregion

        private int needCount;
        /// <summary>
        /// Chosen at random in Start; when true the phone pose plays before the first photo window,
        /// otherwise before the third.
        /// </summary>
        private bool isFrontPhone;
        /// <summary>
        /// Number of photo items spawned so far, from 0 to MAX_PHOTO_COUNT; it also tells
        /// OnUpdateProgress and OnCreatePhotoItemHandler which photo window comes next.
        /// </summary>
        private int m_CreatePhotoCount;
        /// <summary>
        /// Stays false until the round's progress tween starts, so photo signals before then are
        /// ignored.
        /// </summary>
        private bool isCanCreatePhoto;
        /// <summary>
        /// Catwalk items spawned by OnLoop; while it is 0 or 1 the item is treated as one of the
        /// first two.
        /// </summary>
        private int m_CatwalkItemCount;
        /// <summary>
        /// Round length in seconds; outside the editor Start replaces it with the mini-game data's
        /// value.
        /// </summary>
        private float m_miniGameDuration = 35.0f;

        /// <summary>
        /// Miss effects received this round; every third one triggers the loser reaction.
        /// </summary>
        private int missCount;
        /// <summary>
        /// Every catwalk effect received, misses included; it is the hit-rate denominator in
        /// CheckFullPhoto.
        /// </summary>
        private int totalCount;
        /// <summary>
        /// True while ChangeToSelect animates the big photos; OnUIButtonClick ignores clicks then.
        /// </summary>
        private bool isMoving;
        private bool isUIRoleMoving;
        private List<CCGuideManager> guideManagers;
        /// <summary>
        /// Progress fractions of the round at which the three photo windows open; with a 35 s round
        /// they fall at 7 s, 16.8 s and 25.55 s.
        /// </summary>
        readonly float Phase_First = 0.2f;
        readonly float Phase_Second = 0.48f;
        readonly float Phase_Third = 0.73f;

        readonly int MAX_PHOTO_COUNT = 3;

        [Inject]
        public ContestData contestData { get; set; }
        [Inject]
        public GameGLDControl gldControl { get; set; }
        [Inject]
        public TallenorRoleControl roleControl { get; set; }
        [Inject]
        public TallenorPopupClosedSignal popupClosedSignal { get; set; }
        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }
        [Inject]
        public AsideShowSignal asideShowSignal { get; set; }
        [Inject]
        public AsideHideSignal asideHideSignal { get; set; }

        #region methods

        protected override void Start()
        {
            base.Start();
            // The editor keeps a fixed 35-second round; builds read the length from the mini-game
            // data.
            if (Application.isEditor)
            {
                m_miniGameDuration = 35.0f;
            }
            else
            {
                m_miniGameDuration = gldControl.MiniGameUnit.GetMinGameDuration();
            }

            // The progress bar stays hidden until OnChangeToCatWalk slides it in.
            CatwalkProgressImage.transform.parent.gameObject.SetActive(false);

            isFrontPhone = CCRandom.Bool;
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            popupClosedSignal.AddListener(OnPopupCloseHandler);
            uiButtonClickSignal.AddListener(OnUIButtonClick);
            contestData.signalCreatePhotoCatwalkItem.AddListener(OnCreatePhotoItemHandler);
            contestData.signalTakePhoto.AddListener(OnTakePhotoHandler);
            contestData.signalCatwalkEffect.AddListener(OnCatwalkEffectHander);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();

            popupClosedSignal.RemoveListener(OnPopupCloseHandler);
            uiButtonClickSignal.RemoveListener(OnUIButtonClick);
            contestData.signalCreatePhotoCatwalkItem.RemoveListener(OnCreatePhotoItemHandler);
            contestData.signalTakePhoto.RemoveListener(OnTakePhotoHandler);
            contestData.signalCatwalkEffect.RemoveListener(OnCatwalkEffectHander);
        }

        protected void OnPopupCloseHandler(string key)
        {
            // Only closing the how-to-play popup starts the round.
            if (key == "ContestHowToPlay")
            {
                StartCoroutine(OnChangeToCatWalk());
            }
        }

        IEnumerator OnChangeToCatWalk()
        {
            // The camera tween runs alongside; the 2 s total matches MoveCamera's move, so the bar
            // finishes sliding in as the camera arrives.
            StartCoroutine(MoveCamera());

            float totalTime = 2.0f;
            float proMoveTime = 0.5f;
            // Waits 1.5 s, then spends the last 0.5 s sliding the bar up from y -450 to -360.
            yield return new WaitForSeconds(totalTime - proMoveTime);

            GameObject ProgressParent = CatwalkProgressImage.transform.parent.gameObject;
            ProgressParent.SetActive(true);
            ProgressParent.transform.SetLocal_Y(-450);
            LeanTween.moveLocalY(ProgressParent, -360, proMoveTime).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(proMoveTime);

			m_Timer.StartRotate();

            // Photo signals are accepted from here on.
            isCanCreatePhoto = true;
            // The loop is kept in a variable so the completion callback can stop that same
            // coroutine.
            IEnumerator loop = OnLoop();
            StartCoroutine(loop);
            // The round length is driven by this tween; its completion ends the round and the
            // loop.
            LeanTween.value(gameObject, OnUpdateProgress, 0, 1, m_miniGameDuration)
                .setOnComplete(
                    () =>
                    {

						m_Timer.StopRotate();
						StopCoroutine(loop);
                        CheckFullPhoto();
                    });
        }

        void OnUpdateProgress(float value)
        {
            CatwalkProgressImage.fillAmount = value;

            //控制游戏时候的动画表现
            ContestAnimationData scenedata = (ContestAnimationData)roleControl.CurRole.Animation.SceneAnimData;
            CCAnimationData currentData = roleControl.CurRole.Animation.CurrAnimData;
            float AnimationDuration = roleControl.CurRole.Animation.GetAnimatinClipLength(currentData);

            //需要根据play动画的时间来计算下
            float tmpRatio = (AnimationDuration - 0.3f) / m_miniGameDuration;
            // Branches are tried in order and each is limited by the photo count, so only the
            // branch for the next photo can apply: with no photo yet the first branch matches
            // every frame past its threshold, and the later branches take over once one or two
            // photos exist.
            if (value > Phase_First - tmpRatio && m_CreatePhotoCount < 1)
            {
                if (isFrontPhone)
                    scenedata.gamePhase = ContestAnimationData.GameAnimationPhase.Phone;
            }
            else if (value > Phase_Second - tmpRatio && m_CreatePhotoCount < 2)
            {
                // Before the second photo the camera control, if MoveCamera has added it, gets
                // m_NearCount 3, and the model plays the no-phone pose.
                var cameraControl = Camera.main.gameObject.GetComponent<ContestCatwalkCameraControl>();
                if (cameraControl != null)
                    cameraControl.m_NearCount = 3;
                scenedata.gamePhase = ContestAnimationData.GameAnimationPhase.NoPhone;        
            }
            else if (value > Phase_Third - tmpRatio && m_CreatePhotoCount < 3 && !isFrontPhone)
            {
                scenedata.gamePhase = ContestAnimationData.GameAnimationPhase.Phone;
            }
        }


        void OnTakePhotoHandler()
        {
            // Passes the number of photos spawned so far, so listeners can tell which shot this
            // is.
            contestData.signalCatwalkShotPhoto.Dispatch(m_CreatePhotoCount);
        }

        void OnCreatePhotoItemHandler()
        {
            // Ignored once three photos exist or before the round's tween has begun.
            if (m_CreatePhotoCount >= MAX_PHOTO_COUNT || !isCanCreatePhoto)
                return;

            float progressValue = CatwalkProgressImage.fillAmount;

            // Spawns at most one photo per signal, and only once progress has passed the window
            // for the next photo; e.g. at fill 0.5 with one photo spawned, 0.5 > 0.48 and 1 < 2,
            // so the second photo is spawned.
            if ((progressValue > Phase_First && m_CreatePhotoCount < 1) || (progressValue > Phase_Second && m_CreatePhotoCount < 2) || (progressValue > Phase_Third && m_CreatePhotoCount < 3))
            {
                m_CreatePhotoCount++;

                ContestAnimationData scenedata = (ContestAnimationData)roleControl.CurRole.Animation.SceneAnimData;
                // Returns the model from the phone or no-phone pose set in OnUpdateProgress to
                // normal.
                scenedata.gamePhase = ContestAnimationData.GameAnimationPhase.Normal;  
   
                GameObject catwalkItem = TallenorLoad.InstantiateOrCreate("UIPrefabs/ContestCatwalkItem", CatwalkParent.transform, TallenorLoad.TransStayOption.Non);
                // Passes true where OnLoop passes false for the position lookup and the fourth
                // argument, and always false for the positive flag.
                catwalkItem.GetComponent<ContestCatwalkItemView>().SetData(contestData.getCatwalkRandomPostion(true), false, m_GoldTarget, true, false);
            }
        }

        IEnumerator MoveCamera()
        {
            // Snaps to the start pose first so the 2 s move always begins from the same place.
            Camera.main.transform.localPosition = new Vector3(0, 2.29f, 8.20f);
            Camera.main.transform.localEulerAngles = new Vector3(10, 180, 0);
            LeanTween.moveLocal(Camera.main.gameObject, new Vector3(0, 1.44f, 3.05f), 2.0f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.rotateLocal(Camera.main.gameObject, new Vector3(11.56f, 180, 0), 2.0f).setEase(LeanTweenType.easeOutQuad);
            yield return new WaitForSeconds(2.0f);

            // The catwalk camera control is attached only after the move ends; CheckFullPhoto
            // removes it.
            Camera.main.gameObject.AddComponent<ContestCatwalkCameraControl>();
        }

        IEnumerator OnLoop()
        {
            GameGLDMiniGameData.ShootData shootData = gldControl.MiniGameUnit.GetMinGameShootData();
            float catwalkBeginTime = Time.time;
            CatwalkParent.transform.RemoveAllChildren();
            bool InFirstGuide = contestData.InFirstGuide;
            // Runs while the contest stays in the catwalk step, and stops spawning once less than
            // 2 s of the round remains.
            while (contestData.currentStep == ContestStep.Catwalk)
            {
                if (Time.time - catwalkBeginTime > m_miniGameDuration - 2f)
                {
                    break;
                }

                GameObject go = TallenorLoad.InstantiateOrCreate("UIPrefabs/ContestCatwalkItem", CatwalkParent.transform, TallenorLoad.TransStayOption.Non);
                // An item is positive with probability 1 - BadRatio; e.g. BadRatio 0.3 gives about
                // 70% positive items.
                bool isPositive = Random.value > shootData.BadRatio;
                bool isFirst = m_CatwalkItemCount < 2;
                // During the first guide the first two items are always positive.
                isPositive = InFirstGuide && isFirst ? true : isPositive;
                go.GetComponent<ContestCatwalkItemView>().SetData(contestData.getCatwalkRandomPostion(false), isPositive, m_GoldTarget, false, isFirst);
                // Items are spaced IntervalTime + 1.2 s apart, plus 0.5 s after each of the first
                // two items in the first guide.
                yield return new WaitForSeconds(shootData.IntervalTime + 1.2f);
                if (InFirstGuide && isFirst)
                {
                    yield return new WaitForSeconds(0.5f);
                }
                m_CatwalkItemCount++;
            }
        }

        void OnCatwalkEffectHander(ContestCatwalkEffectType effectType)
        {
            if (effectType == ContestCatwalkEffectType.Miss)
            {
                missCount++;

                // missCount is at least 1 here, so this fires on misses 3, 6, 9 and so on.
                if (missCount > 0 && missCount % 3 == 0)
                {
                    TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Miss);
                    contestData.signalRolePlayLoser.Dispatch();
                }
            }
            totalCount++;
        }

        void CheckFullPhoto()
        {
            if (contestData.InFirstGuide)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_13_Minigame_Completed");
            }
            // Hits are all effects minus misses; e.g. 10 effects with 3 misses gives 0.7, above
            // 0.6, so the win-mini-game chance is recorded.
            float hitRate = (float)(totalCount - missCount) / totalCount;
            if (hitRate > 0.6f)
            {
                gldControl.StateUnit.UpdateContestPlaceChanceState(GameGLDContestPlaceChanceType.WinMiniGame, true);
            }

            TallenorAudio.PlayBgMusic(TallenorAudioID.outfit_of_the_day_activites_music);

            CatwalkParent.SetActive(false);
            // Removes the camera control that MoveCamera added.
            ContestCatwalkCameraControl cameraControl = Camera.main.gameObject.GetComponent<ContestCatwalkCameraControl>();
            if (cameraControl != null)
                Destroy(cameraControl);

            StartCoroutine(ChangeToSelect());
        }

        IEnumerator ChangeToSelect()
        {
            isMoving = true;
            yield return new WaitForEndOfFrame();
            // Target x positions for left, centre and right; m_BigPhotos must hold no more than
            // three entries and m_SmallPhotos at least as many.
            int[] endPosX = {-330, 0, 330};
            float time = 0.8f;
            for (int i = 0; i < m_BigPhotos.Length; i++)
            {
                m_BigPhotos[i].SetActive(true);
                Image ContentImage = m_BigPhotos[i].transform.FindChild("content").GetComponent<Image>();
                ContentImage.sprite = m_SmallPhotos[i].GetComponent<ContestCatwalkPhotoItemView>().m_Photo.sprite;
                m_SmallPhotos[i].transform.gameObject.SetActive(false);
                // Each big photo starts at its small photo's screen spot, converted into the big
                // photo's parent space, at half scale, and grows to full size at its slot over 0.8
                // s.
                Vector3 FromPos = m_BigPhotos[i].transform.parent.InverseTransformPoint(m_SmallPhotos[i].transform.position);
                m_BigPhotos[i].transform.localPosition = FromPos;

                m_BigPhotos[i].transform.localScale = Vector3.one * 0.5f;
                LeanTween.moveLocal(m_BigPhotos[i], new Vector3(endPosX[i], 0, 0), time);
                LeanTween.scale(m_BigPhotos[i], Vector3.one, time);
                // Photos fly one after another; the selection hint appears once the first has
                // arrived.
                yield return new WaitForSeconds(time);
                if (i == 0)
                {
                    asideShowSignal.Dispatch(AsideType.Contest_SelectPhoto);
                }

            }

            m_ImageShield.SetActive(true);
            // Selection is allowed only after all photos have landed.
            isMoving = false;
            CreateFilterSticker();

            yield return new WaitForSeconds(2.5f);
            // If no photo was picked within 2.5 s (the Next button is still hidden), a hand hint
            // points at each photo; OnUIButtonClick hides them on the first pick.
            if (!m_btnNext.activeSelf)
            {
                guideManagers = new List<CCGuideManager>();
                for (int i = 0; i < m_BigPhotos.Length; i++)
                {
                    CCGuideManager guideManager = CCGuideManager.Create(m_BigPhotos[i].transform.parent);
                    guideManager.ShowHandClick( m_BigPhotos[i].transform.position );
                    guideManagers.Add(guideManager);
                }
            }

        }

        #endregion

        void CreateFilterSticker()
        {
            string tmpPath = "UIPrefabs/Prefab_FilterSticker";
            GameObject tmpFilterStickerObj = TallenorLoad.InstantiateOrCreate(tmpPath ,transform.parent, TallenorLoad.TransStayOption.Local);
            tmpFilterStickerObj.SetActive(true);
            contestData.StepFilterSticker = tmpFilterStickerObj;
        }

        protected void OnUIButtonClick(TallenorUINormalButton button)
        {
            // Ignored while hidden, for ID-based buttons, and while the photos are moving.
            if (!gameObject.activeInHierarchy || button.UseButtonID || isMoving)
                return;

            string key = button.ButtonKey;
            int index = -1;
            switch (key)
            {
                case "btnSelectPhoto1":
                    index = 0;
                    break;
                case "btnSelectPhoto2":
                    index = 1;
                    break;
                case "btnSelectPhoto3":
                    index = 2;
                    break;

                default:
                    break;

            }
            if( index != -1 )
            {
                for( int i = 0; i < m_BigPhotos.Length; i++ )
                {
                    TallenorUISelectableButton selectButton = m_BigPhotos[i].GetComponent<TallenorUISelectableButton>();
                    // Only the clicked photo ends up selected.
                    selectButton.IsSelected = index == i;
                }

                // Key 0 of playerPhotoDict receives the chosen photo, copied from keys 1 to 3.
                contestData.playerPhotoDict[0] = contestData.playerPhotoDict[index + 1];

                // The first pick shows the Next button with a hand hint and hides the aside; later
                // picks only change the selection.
                if( !m_btnNext.activeSelf )
                {
                    m_btnNext.SetActive(true);
                    asideHideSignal.Dispatch( false );

                    CCGuideManager guideManager = CCGuideManager.Create( m_btnNext.transform );
                    guideManager.ShowHandClick( m_btnNext.transform.position );
                }

                if( guideManagers != null )
                {
                    foreach( CCGuideManager tmpGuideManager in guideManagers )
                    {
                        tmpGuideManager.HideHandClick();
                    }
                }
            }
        }
    }
}
