/*
 * Drives the map scene. A 4 s camera fly-in runs first, then play opens: taps on the role or the
 * contest door, drags that turn the camera, and role moves between the map view and a front view
 * with the styling panels. m_Status goes from None to Idle after the fly-in, switches between Idle
 * and InFront as the role moves, and becomes End after a door tap. m_RoleIsMoving blocks
 * overlapping moves. A first-time flow of story, daily bonus and dress, contest and stylist guides
 * runs on top, gated by GuideData keys and chained through popup-close, bonus-fly-end and
 * role-move callbacks.
 */
using ZenmeNia;
using TabTale;
using UnityEngine;

namespace Game
{
    public class GameMapSceneManager : GameGenericSceneBase
    {
        /// <summary>
        /// None lasts until the intro flight ends. Idle is the map view, InFront is while the role
        /// stands in front with the styling panels, and End comes once the contest scene has been
        /// requested.
        /// </summary>
        private enum SceneStatus
        {
            None,
            Idle,
            InFront,
            End,
        }
        private SceneStatus m_Status;

        [SerializeField]
        [Header("Control")]
        private GameMapCameraControl m_CameraControl;
        [SerializeField]
        private GameMapUIControl m_UIControl;
		[SerializeField]
		private GameMapRoleControl m_RoleControl;
        [SerializeField]
        private GameTouchControl m_TouchControl;
        /// <summary>
        /// Set from the start of a front or back move until its last callback; RoleMoveToFront and
        /// RoleMoveToBack ignore calls while it is set.
        /// </summary>
        private bool m_RoleIsMoving;

        [SerializeField]
        [Header("Other")]
        private GameMapSceneContestButton m_ContestButton;
        [SerializeField]
        private Animation m_ContestDoorAnim;

        [Inject]
        public GameMapUIStylingSceneStateBonusFlyEndSignal m_BonusFlyEndSignal { get; set; }

        [Inject]
        public GameMapRoleMoveToFrontOrBackSignal roleMoveToFrontOrBackSignal { get; set; }
        [Inject]
        public GameMapRoleMoveReverseSignal roleMoveReverseSignal { get; set; }
        [Inject]
        public GameMapSceneIdleSignal sceneIdleSignal { get; set; }

        [Header("Guide")]
        [SerializeField]
        private GameObject m_GuidePanel;
        [SerializeField]
        private GameObject m_CloseButton;
        [SerializeField]
        private GameObject m_GuideCircleContest;
        [SerializeField]
        private GameObject m_GuideCircleDress;

        /// <summary>
        /// Set while the story or a guide runs; it blocks drags, role taps and door taps outside
        /// the contest guide.
        /// </summary>
        private bool m_InGuide;
        /// <summary>
        /// Set only during the dress-the-role guide, so that the next role tap runs
        /// PlayGuideDressup.
        /// </summary>
        private bool m_InGuideDressRole;
        private bool m_InContestGuide;
        private bool m_InStoryGuide;
        /// <summary>
        /// Public so GameMapUIControl can read it when the personal stylist scene is entered;
        /// RoleMoveToBack clears it.
        /// </summary>
        [HideInInspector]
        public bool m_InStylistGuide;
        /// <summary>
        /// Null until the contest circle tween finishes; RemoveGuideContest uses it to hide the
        /// hand.
        /// </summary>
        private CCGuideManager m_HandGuide;

        protected override void OnRegister()
        {
            base.OnRegister();

            InitTouchControl();
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            this.roleMoveToFrontOrBackSignal.AddListener(OnRoleMoveToFrontOrBack);
            this.roleMoveReverseSignal.AddListener(OnRoleMoveReverse);
            this.m_BonusFlyEndSignal.AddListener(this.OnBonusFlyEnd);
        }

        protected override void RemoveListeners()
        {
            this.roleMoveToFrontOrBackSignal.RemoveListener(OnRoleMoveToFrontOrBack);
            this.roleMoveReverseSignal.RemoveListener(OnRoleMoveReverse);
            this.m_BonusFlyEndSignal.RemoveListener(this.OnBonusFlyEnd);

            base.RemoveListeners();
        }

        protected override void initCharacter()
        {
            base.initCharacter();

            // Runs after base.initCharacter, so Init receives CurRole as the base left it.
            m_RoleControl.Init(CurRole);
        }

        protected override void cleanCharacter()
        {
            m_RoleControl.CleanRole();

            base.cleanCharacter();
        }

        protected override void Start()
        {
            // Read before base.Start so the HUD is already off screen during the fly-in; the
            // story's completion slides it back in with Show.
            m_InStoryGuide = GuideData.GetGuideEnable(GuideKey.Map_Story);
            if (m_InStoryGuide)
            {
                m_UIControl.Hide();
            }

            // hide contest button in main flow
            if (GuideData.GetGuideEnable(GuideKey.Map_Dressup))
            {
                // The contest door stays hidden while the dress guide is pending; PlayGuideContest
                // shows it again.
                m_ContestButton.gameObject.SetActive(false);
            }

            base.Start();

            TallenorMainController.Instance.TouchEnable = false;
            if (m_InStoryGuide)
            {
                PlayStory();
            }
            else
            {
                this.m_CurRole.Animation.Play(GameMapConfigData.Anim_Role_Say_Hi);
            }

            // LeanTween reads this array as a bezier path in groups of four points, so the count
            // must stay a multiple of four; these eight points form two curves.
            Vector3[] path = new Vector3[]
            {
                    new Vector3(0.0f, 2.073482f, 8.290917f),
                    new Vector3(0.1770674f, 1.884166f, 6.94387f),
                    new Vector3(0.1993684f, 1.937103f, 7.320529f),
                    new Vector3(0.1000002f, 1.745407f, 5.956546f),
                    new Vector3(0.1000002f, 1.745407f, 5.956546f),
                    new Vector3(0, 1.549173f, 4.560268f),
                    new Vector3(0.02293304f, 1.606648f, 4.969223f),
                    new Vector3(0f, 1.41f, 3.57f),
            };

            // Following is off during the tween. On completion the follow target is reset before
            // following resumes, and only then does play start, with touch off until then.
            this.m_CameraControl.CameraFollow.enabled = false;
            LeanTween.move(this.m_CameraControl.CameraFollow.gameObject, path, 4.0f).setEase(LeanTweenType.easeInOutQuad).setOrientToPath(true).onComplete = () =>
            {
                this.m_CameraControl.ResetFollowTarget();
                this.m_CameraControl.CameraFollow.enabled = true;

                StartGamePlay();
            };
        }

        /// <summary>
        /// Only one opener runs, in this order: nothing for the story guide (the HUD's Show
        /// callback starts PlayGuide), then the automatic daily bonus, then a move to front if a
        /// styling state changed, otherwise idle is announced and the guides run.
        /// </summary>
        void StartGamePlay()
        {
            this.m_Status = SceneStatus.Idle;
            TallenorMainController.Instance.TouchEnable = true;
            this.m_ContestDoorAnim.Play();

            if (m_InStoryGuide)
            {
            }
            else if (ShouldShowDailyBonusAutomatically)
            {
                ShowDailyBonus();
            }
            else if (this.gldControl.StateUnit.HasNewChangedStylingState)
            {
                RoleMoveToFront();
            }
            else
            {
                this.sceneIdleSignal.Dispatch(true);

                PlayGuide();
            }
        }

        void OnSceneTap(TapGesture tapGesture)
        {
            if (m_Status != SceneStatus.Idle)
            {
                return;
            }

            var coll = TallenorRay.RaycastByScreenPos(tapGesture.Position);
            if (coll == null)
            {
                return;
            }

            // During the dress guide, PlayGuideDressup already moves the role to the front, so the
            // RoleMoveToFront call below returns early because m_Status is InFront. During any
            // other guide, role taps are ignored.
            if (this.m_RoleControl.IsTouchRole(coll))
            {
                if (m_InGuideDressRole)
                {
                    PlayGuideDressup();
                }
                else if (m_InGuide)
                {
                    return;
                }

                RoleMoveToFront();
				TallenorAudio.PlaySound(TallenorAudioID.Button_Click_03);
			}
			else if (this.m_ContestButton.Click(coll))
			{
				if (m_InGuide && !m_InContestGuide)
				{
					return;
				}

                m_ContestButton.PlayClickEffect();

                // Locks the scene: End stops every later gesture, touch is turned off, and the
                // contest scene is entered 2 s later while the role plays its enter animation.
                this.m_Status = SceneStatus.End;
                TallenorMainController.Instance.TouchEnable = false;
                this.sceneIdleSignal.Dispatch(false);

                CurRole.Animation.Play(GameMapConfigData.Anim_Role_Enter_Contest);

                StartCoroutine(TallenorWait.WaitForTime(2, () =>
                {
                    TallenorMainController.EnterScene(TallenorSceneID.Contest);
                }));

                RemoveGuideContest();
            }
        }

        /// <summary>
        /// Turns the camera only when Idle and outside guides. CameraFollowDumpping is 4 while
        /// dragging and 1.5 once the drag ends, just before ResumeCameraToNormalPos.
        /// </summary>
        void OnSceneDrag(DragGesture dragGesture)
        {
            if (m_Status != SceneStatus.Idle)
            {
                return;
            }
            if (m_InGuide)
            {
                return;
            }

            switch (dragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    this.m_CameraControl.CameraFollowDumpping = 4;

                    break;

                case ContinuousGesturePhase.Updated:
                    this.m_CameraControl.RotateCamera(dragGesture.DeltaMove);

                    break;

                case ContinuousGesturePhase.Ended:
                    this.m_CameraControl.CameraFollowDumpping = 1.5f;

                    this.m_CameraControl.ResumeCameraToNormalPos();
                    break;
            }
        }

        /// <summary>
        /// Follows the same CameraFollowDumpping pattern as dragging, but passes the pinch delta to
        /// ZoomCamera and is not blocked by guides.
        /// </summary>
        void OnScenePinch(PinchGesture pinchGesture)
        {
            if (m_Status != SceneStatus.Idle)
            {
                return;
            }

            switch (pinchGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    this.m_CameraControl.CameraFollowDumpping = 4;

                    break;

                case ContinuousGesturePhase.Updated:
                    this.m_CameraControl.ZoomCamera(pinchGesture.Delta);

                    break;

                case ContinuousGesturePhase.Ended:
                    this.m_CameraControl.CameraFollowDumpping = 1.5f;

                    this.m_CameraControl.ResumeCameraToNormalPos();
                    break;
            }

        }

        /// <summary>
        /// Waits 0.3 s while the camera returns with CameraFollowDumpping at 4, then moves the role
        /// to the front camera over 0.2 s, then staggers in the panels. m_RoleIsMoving clears only
        /// when the panels finish, about 0.5 s plus the stagger.
        /// </summary>
        void RoleMoveToFront()
        {
            if (m_Status != SceneStatus.Idle || m_RoleIsMoving)
            {
                return;
            }

            this.m_Status = SceneStatus.InFront;
            m_RoleIsMoving = true;
            sceneIdleSignal.Dispatch(false);

            float time = 0.3f;
            m_CameraControl.CameraFollowDumpping = 4.0f;
            m_CameraControl.ResumeCameraToNormalPos();
            StartCoroutine(TallenorWait.WaitForTime(time, () =>
            {
                // Reassigns the captured time so the inner wait matches the 0.2 s role move.
                time = 0.2f;
                m_RoleControl.ShowRoleInFrontCamera(time);

                base.StartCoroutine(TallenorWait.WaitForTime(time, () =>
                {
                    this.m_UIControl.ShowOrHideStylingScene(true, () =>
                    {
                        this.m_RoleIsMoving = false;
                    });
                }));
            }));
        }

        /// <summary>
        /// Runs in the reverse order of RoleMoveToFront: panels leave first, then the role returns
        /// to the main camera over 0.2 s, and only then is the scene Idle. Ending with
        /// PlayGuideContest starts a pending contest guide as soon as the role is back.
        /// </summary>
        void RoleMoveToBack()
        {
            if (m_Status != SceneStatus.InFront || m_RoleIsMoving)
            {
                return;
            }

            if (m_InStylistGuide)
            {
                m_InStylistGuide = false;
            }

            if (GuideData.IsGuideOver)
            {
                TallenorFlurry.LogEvent("Activity_Selection_PopUp_Close");
            }

            m_RoleIsMoving = true;

            this.m_UIControl.ShowOrHideStylingScene(false, () =>
            {
                float time = 0.2f;
                this.m_RoleControl.ResumeRoleInMainCamera(time);

                StartCoroutine(TallenorWait.WaitForTime(time, () =>
                {
                    m_RoleIsMoving = false;
                    m_Status = SceneStatus.Idle;
                    sceneIdleSignal.Dispatch(true);

                    PlayGuideContest();
                }));
            });
        }

        void OnRoleMoveToFrontOrBack(bool front)
        {
            if (front)
            {
                RoleMoveToFront();
            }
            else
            {
                RoleMoveToBack();
            }
        }

        /// <summary>
        /// Switches between front and back; in None or End nothing happens.
        /// </summary>
        void OnRoleMoveReverse()
        {
            switch (this.m_Status)
            {
                case SceneStatus.Idle:
                    RoleMoveToFront();
                    break;

                case SceneStatus.InFront:
                    RoleMoveToBack();
                    break;
            }
        }

        void InitTouchControl()
        {
            if (m_TouchControl == null)
            {
                m_TouchControl = TallenorLoad.GetOrAddComponent<GameTouchControl>(gameObject);
            }

            m_TouchControl.EnabledGesture<TapGesture>(TallenorGestureType.Tap, (tapGesture) =>
                {
                    OnSceneTap(tapGesture);

                });
            m_TouchControl.EnabledGesture<DragGesture>(TallenorGestureType.Drag, (dragGesture) =>
            {
                OnSceneDrag(dragGesture);
            });

            m_TouchControl.AddGesturePrioritySettings(TallenorGestureType.Drag, TallenorGestureType.Tap);
        }

        [Inject]
        public TallenorUIButtonTriggerClickSignal uiButtonTriggerClickSignal { get; set; }
        [Inject]
        public AsideShowSignal asideShowSignal { get; set; }

        /// <summary>
        /// Never true once the guide is over; before that, it is true when the DailyGift timer has
        /// reached its target.
        /// </summary>
        bool ShouldShowDailyBonusAutomatically
        {
            get
            {
                if (GuideData.IsGuideOver)
                {
                    return false;
                }

                var data = this.gldControl.TimerUnit.GetTimerData<GameGLDTimerID>(GameGLDTimerID.DailyGift);
                return data.IsTargetReached;
            }
        }
        /// <summary>
        /// Fires a click of the Map_DailyBonus button through uiButtonTriggerClickSignal instead of
        /// opening a popup here, then marks the scene not idle.
        /// </summary>
        void ShowDailyBonus()
        {
            var property = new TallenorUIButtonIDProperty(TallenorUIButtonID.Map_DailyBonus);
            uiButtonTriggerClickSignal.Dispatch(property);

            this.sceneIdleSignal.Dispatch(false);
        }

        /// <summary>
        /// The story's end slides the HUD in, and when that finishes OnShowFinished runs PlayGuide.
        /// m_InGuide is set in the meantime so drags and role taps are ignored.
        /// </summary>
        void PlayStory()
        {
            var story = GetComponent<MapStoryControl>();
            story.onComplete += this.m_UIControl.Show;
            story.Play();

            this.m_UIControl.OnShowFinished = PlayGuide;
            m_InGuide = true;
        }

        /// <summary>
        /// The daily bonus comes first, and closing its popup calls PlayGuide again. Otherwise the
        /// first enabled guide takes over, in the order dress, contest, stylist. m_InGuide is
        /// cleared first and is set again only by a guide that sets it.
        /// </summary>
        void PlayGuide()
        {
            if (ShouldShowDailyBonusAutomatically)
            {
                TallenorFlurry.LogEvent("FirstTimeFlow_3_DailyBonus_Impressions");
                ShowDailyBonus();
            }
            else
            {
                m_InGuide = false;
                if (!PlayGuideDressupCharacter())
                    if (!PlayGuideContest())
                        PlayGuideStylist();
            }
        }

        /// <summary>
        /// Announces idle again only if the role is still in the map view; closing the daily bonus
        /// popup then resumes the guide chain.
        /// </summary>
        protected override void OnPopupClose(string key)
        {
            if (m_Status == SceneStatus.Idle)
            {
                this.sceneIdleSignal.Dispatch(true);
            }

            base.OnPopupClose(key);

            if (key == GameMapConfigData.PopupKey_DailyBonus)
            {
                PlayGuide();
            }
        }

        /// <summary>
        /// Returns false with no side effects when Map_Dressup is not enabled. Otherwise it hides
        /// the close and contest buttons and shrinks the circle from 6x to its set scale over 0.4 s
        /// (for example 1 → 6 → 1), then places the hand on the circle.
        /// </summary>
        bool PlayGuideDressupCharacter()
        {
            if (false == GuideData.GetGuideEnable(GuideKey.Map_Dressup))
            {
                return false;
            }
            m_InGuide = true;
            m_InGuideDressRole = true;

            m_CloseButton.gameObject.SetActive(false);
            m_ContestButton.gameObject.SetActive(false);
            m_GuidePanel.SetActive(true);
            m_GuideCircleDress.gameObject.SetActive(true);

            Vector3 scale = m_GuideCircleDress.transform.localScale;
            m_GuideCircleDress.transform.localScale = scale * 6f;
            LeanTween.scale(m_GuideCircleDress, scale, 0.4f).setEase(LeanTweenType.easeInSine).onComplete = () =>
            {
                CCGuideManager guide = CCGuideManager.Create(m_GuidePanel.transform);
                guide.ShowHandClick(m_GuideCircleDress.transform.position);
            };

            return true;
        }

        /// <summary>
        /// Disables every TallenorUINormalButton below this object, inactive ones included. Among
        /// active styling panels, only the dressup panel gets a guide click on show, while the
        /// others get their guide state. It always returns true.
        /// </summary>
        bool PlayGuideDressup()
        {
            m_InGuideDressRole = false;
            m_GuidePanel.SetActive(false);
            RoleMoveToFront();
            var uiControls = GetComponentsInChildren<TallenorUINormalButton>(true);
            foreach (var ctrl in uiControls)
            {
                ctrl.enabled = false;
            }
            var panels = GetComponentsInChildren<GameMapUIStylingScenePanel>();
            foreach (var panel in panels)
            {
                if (panel.SceneType == GameGLDStylingSceneType.Dressup)
                {
                    panel.onShow = panel.AddGuideClick;
                }
                else
                {
                    panel.SetGuideState();
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same circle animation as the dress guide. The hand is placed at the contest
        /// button's position converted from scene to UI world space and is kept in m_HandGuide.
        /// </summary>
        bool PlayGuideContest()
        {
            if (false == GuideData.GetGuideEnable(GuideKey.Map_Contest))
            {
                return false;
            }
            m_InGuide = true;
            m_InContestGuide = true;
            // The dress guide may have hidden the contest door; the contest guide needs it back.
            m_ContestButton.gameObject.SetActive(true);
            m_GuidePanel.SetActive(true);
            m_GuideCircleContest.gameObject.SetActive(true);

            Vector3 scale = m_GuideCircleContest.transform.localScale;
            m_GuideCircleContest.transform.localScale = scale * 6f;
            LeanTween.scale(m_GuideCircleContest, scale, 0.4f).setEase(LeanTweenType.easeInSine).onComplete = () =>
            {
                Vector3 pos = CCTool.GetSceneToUIWorldPos(m_ContestButton.transform.position);
                CCGuideManager guide = CCGuideManager.Create(m_GuidePanel.transform);
                guide.ShowHandClick(pos);
                m_HandGuide = guide;
            };

            return true;
        }

        /// <summary>
        /// Marks the whole guide over and the stylist step finished before moving the role to the
        /// front, so ShouldShowDailyBonusAutomatically returns false from then on. Only the stylist
        /// panel gets a guide click.
        /// </summary>
        bool PlayGuideStylist()
        {
            if (false == GuideData.GetGuideEnable(GuideKey.Map_Stylist))
            {
                return false;
            }
            m_InStylistGuide = true;
            GuideData.SetGuideOver();
            GuideData.SetGuideFinished(GuideKey.Map_Stylist);

            RoleMoveToFront();

            TallenorMainController.PluginManager.RegisterNotifications();

            var panels = GetComponentsInChildren<GameMapUIStylingScenePanel>();
            foreach (var panel in panels)
            {
                if (panel.SceneType == GameGLDStylingSceneType.Stylist)
                {
                    panel.onShow = panel.AddGuideClick;
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing outside the contest guide. Otherwise it hides the hand, grows the circle 8x
        /// over 0.3 s, and then hides the guide panel.
        /// </summary>
        public void RemoveGuideContest()
        {
            if (m_InContestGuide)
            {
                if (m_HandGuide != null)
                {
                    m_HandGuide.gameObject.SetActive(false);
                }
                LeanTween.scale(m_GuideCircleContest, m_GuideCircleContest.transform.localScale * 8, 0.3f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
                {
                    m_GuidePanel.gameObject.SetActive(false);
                });
            }
        }

        /// <summary>
        /// Acts only while the contest guide is enabled: the role goes back, and RoleMoveToBack
        /// then starts the contest guide.
        /// </summary>
        public void OnBonusFlyEnd(int num)
        {
            if (false == GuideData.GetGuideEnable(GuideKey.Map_Contest))
            {
                return;
            }
            RoleMoveToBack();
        }

        [Inject]
        public NetworkCheck networkCheck { get; set; }
        /// <summary>
        /// Checks the VIP aside every frame; pressing A or B opens the no-social-service or
        /// no-connection popup.
        /// </summary>
        private void Update()
        {
            OnCheckAside();

            if (Input.GetKeyDown(KeyCode.A))
            {
                networkCheck.ShowNoSocialServicePopup();
            }
            else if (Input.GetKeyDown(KeyCode.B))
            {
                networkCheck.ShowNoConnectionPopup();
            }
        }

        /// <summary>
        /// When the ContestStageVIPResult timer has reached its target and is still timing, the
        /// aside is dispatched and the global flag is set, so later frames skip it while that flag
        /// stays true.
        /// </summary>
        private void OnCheckAside()
        {
            if (false == GlobalData.isShowedMapVIPAside)
            {
                var timerData = gldControl.TimerUnit.GetTimerData<GameGLDTimerID>(GameGLDTimerID.ContestStageVIPResult);
                if (timerData.IsTargetReached && timerData.IsTiming)
                {
                    GlobalData.isShowedMapVIPAside = true;
                    asideShowSignal.Dispatch(AsideType.Map_VIP_Result);
                }
            }
        }
    }
}
