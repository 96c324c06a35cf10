/*
 * Runs the makeup scene for the face and eyes. It readies the character, turns and zooms the view
 * in answer to gestures and makeup UI signals, and drives face animations while an item is
 * dragged. initCharacter resets the head and eyelash textures, hides glasses and starts the init
 * coroutine. That coroutine plays an opening animation and sets up the makeup control and then the
 * UI control, between scene-init signals of false and true. A finger-down records whether the UI
 * collider was hit, and that flag gates drag rotation and pinch zoom. A drag start pairs with the
 * paint-end signal to play category animations and the position guide and later undo them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using ZenmeNia;
using strange.extensions.signal.impl;

namespace Game
{
    public class GameMakeupFaceAndEyeSceneManage : GameGenericSceneBase
    {
        /// <summary>
        /// Fetched from this GameObject in init only after the opening animation wait. PlayEnd and
        /// the item-drag flow use it once init has reached that point.
        /// </summary>
        MakeupNewControl m_MakeupControl;
        [SerializeField]
        private MakeupEffectControl m_EffectControl;
        /// <summary>
        /// Animation data handed to the role's animator in initCharacter. PlayCharacterAnimation
        /// toggles its switch flag to freeze the face during a drag and release it afterwards.
        /// </summary>
        MakeupAnimationData CurAniData;
        
        /// <summary>
        /// Glasses renderer that initCharacter hides and PlayEnd shows again.
        /// </summary>
        SkinnedMeshRenderer m_HiddenGlasses;

        /// <summary>
        /// Camera local position when zoomed in and the target of ZoomCameraToCharacter(true).
        /// Together with m_CameraFarPos it bounds pinch zoom on each axis. With the defaults only z
        /// differs, by 0.3.
        /// </summary>
        [SerializeField]
        Vector3 m_CameraNearPos = new Vector3(-0.06f, 1.57f, 0.51f);
        [SerializeField]
        Vector3 m_CameraFarPos = new Vector3(-0.06f, 1.57f, 0.81f);
        [SerializeField]
        private Collider m_UICollider;

        /// <summary>
        /// True when the latest finger-down hit m_UICollider, and while it is true drag rotation
        /// and pinch zoom are ignored. Only the end of a drag clears it; otherwise the next
        /// finger-down overwrites it.
        /// </summary>
        private bool isUGUITouched;

        [Inject]
        public ZenmeNia.DownEventSignal m_DownSingal { get; set; }
        [Inject]
        public ZenmeNia.DragGestureSignal dragGestureSignal { get; set; }
        [Inject]
        public ZenmeNia.PinchGestureSignal pinchGestureSignal { get; set; }

        [Inject]
        public MakeupCategoryClickSignal makeupCategoryBtnClickSignal { get; set; }
        [Inject]
        public MakeupItemDragStartSignal makeupItemBtnStartDragSignal { get; set; }

        [Inject]
        public ZenmeNia.TallenorMakeupPaintEndSignal tallenorMakePaintEndSignal { get; set; }

        [Inject]
        public ZenmeNia.TallenorSceneInitFinishSignal m_SceneInitFinishSignal { get; set; }

        [SerializeField]
        private TallenorSceneID m_NextScene;

        protected override void Start()
        {
            base.Start();
            SendFlurry_EnterStylingScene(GameGLDStylingStateType.Makeup);
            // 修改后退按钮切场景 比赛跳转到比赛, 大厅跳转到大厅
            if (ContestData.InReady)
            {
                // In a contest the back button gets this sprite, which fits OnBackButtonClick's
                // return to the contest scene.
                TallenorSprite.SetSprite(m_BackButtonImage, "common_btn_back", true);
            }
        }

        protected override void initCharacter()
        {
            base.initCharacter();
            m_CurRole.gameObject.SetActive(true);

            // Clean needs m_CurRole.Body, so it runs after base.initCharacter. It gives the head
            // and eyelashes fresh copies of the default textures before any makeup is applied.
            Clean();

            CurAniData = new MakeupAnimationData();
            m_CurRole.Animation.SetAnimatorController("Makeup_animator");
            m_CurRole.Animation.SetAnimationData(CurAniData);
            m_CurRole.Animation.SetCrossEnable(true);

            // Every skinned renderer whose name contains "glasses" is hidden. If several match,
            // all are hidden, but the field keeps only the last one and PlayEnd shows only that
            // one.
            SkinnedMeshRenderer[] renders = m_CurRole.transform.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < renders.Length; i++)
            {
                if (renders[i].name.Contains("glasses"))
                {
                    m_HiddenGlasses = renders[i];
                    renders[i].gameObject.SetActive(false);
                }
            }

            StartCoroutine(init());
        }

        /// <summary>
        /// Signals the scene as not ready, holds eyes-closed for 0.39 s with the role turned -6
        /// degrees, then switches animation. The makeup control is set up before the UI control
        /// because the UI's Init dispatches the first category click, which this class and the UI
        /// control both handle. After a further 0.5 s the scene is signalled ready.
        /// </summary>
        IEnumerator init()
        {
            m_SceneInitFinishSignal.Dispatch(false);

            m_CurRole.Animation.Play(FaceActionName.face_eyes_close);
            m_CurRole.transform.localEulerAngles = new Vector3(0, -6, 0);

            yield return new WaitForSeconds(0.39f);

            m_CurRole.Animation.SwitchAnimation();

            m_MakeupControl = GetComponent<MakeupNewControl>();
            m_MakeupControl.Init(m_CurRole.Body);

            m_CurRole.Animation.SetAutoSwithEnable(true);
            

            GetComponent<GameMakeupUIControl>().Init();

            yield return new WaitForSeconds(0.5f);

            m_SceneInitFinishSignal.Dispatch(true);
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            m_DownSingal.AddListener(OnSceneDown);
            dragGestureSignal.AddListener(OnSceneDrag);
            pinchGestureSignal.AddListener(OnScenePinch);

            makeupCategoryBtnClickSignal.AddListener(OnMakeupCategoryClick);
            makeupItemBtnStartDragSignal.AddListener(OnMakeupItemStartDrag);
            
            tallenorMakePaintEndSignal.AddListener(OnItemEndDrag);
        }

        /// <summary>
        /// Removes the same six listeners that AddListeners added and calls the base last, the
        /// reverse of the add order.
        /// </summary>
        protected override void RemoveListeners()
        {
            m_DownSingal.RemoveListener(OnSceneDown);
            dragGestureSignal.RemoveListener(OnSceneDrag);
            pinchGestureSignal.RemoveListener(OnScenePinch);
            makeupCategoryBtnClickSignal.RemoveListener(OnMakeupCategoryClick);
            makeupItemBtnStartDragSignal.RemoveListener(OnMakeupItemStartDrag);
            tallenorMakePaintEndSignal.RemoveListener(OnItemEndDrag);
            base.RemoveListeners();
        }

        
        protected override void PlayEnd()
        {
            base.PlayEnd();
            m_MainController.popManager.CloseAllModals();
            // m_HiddenGlasses is null when no renderer name contains "glasses", so showing it again is
            // skipped.
            if (m_HiddenGlasses != null)
            {
                m_HiddenGlasses.gameObject.SetActive(true);
            }
            // Clear runs before IsRoleMakeuped is checked. The makeup styling state is recorded
            // only when that check reports applied makeup.
            m_MakeupControl.Clear();
            if (m_MakeupControl.IsRoleMakeuped())
            {
                gldControl.StateUnit.UpdateStylingState(GameGLDStylingStateType.Makeup, string.Empty, true);
            }
        }

        private void OnSceneDown(FingerDownEvent downEvent)
        {
            isUGUITouched = CCCollider.IsTouchCollider(ZenmeNia.TallenorMainController.UICamera, m_UICollider);
        }

        void OnSceneDrag(DragGesture pDragGesture)
        {
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    break;
                case ContinuousGesturePhase.Updated:
                    // Rotation is skipped while a LeanTween runs on the role, such as the
                    // face-to-camera turn, so a drag can't fight that turn. The role turns half a
                    // degree per unit of horizontal finger movement, negated: a DeltaMove.x of 20
                    // turns it by -10 degrees about Y.
                    if (!isUGUITouched && !LeanTween.isTweening(m_CurRole.gameObject))
                    {
                        m_CurRole.transform.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    isUGUITouched = false;
                    break;
            }
        }

        void OnScenePinch(PinchGesture pPinchGesture)
        {
            Vector3 v;
            switch (pPinchGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    CCAction.Stop(Camera.main.gameObject);
                    break;
                case ContinuousGesturePhase.Updated:
                    if (!isUGUITouched)
                    {
                        v = Camera.main.transform.localPosition;
                        // Moves along the near-far line, scaled by pinch delta and frame time, and
                        // a positive Delta moves toward the near position. With the defaults,
                        // Delta 10 at 0.02 s gives 0.3*10*0.02*0.15 = 0.009, so z drops by 0.009
                        // and is then clamped to 0.51..0.81.
                        v -= (m_CameraFarPos - m_CameraNearPos) * pPinchGesture.Delta * Time.deltaTime * 0.15f;
                        v.x = ClampBetween(v.x, m_CameraNearPos.x, m_CameraFarPos.x);
                        v.y = ClampBetween(v.y, m_CameraNearPos.y, m_CameraFarPos.y);
                        v.z = ClampBetween(v.z, m_CameraNearPos.z, m_CameraFarPos.z);
                        Camera.main.transform.position = v;
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    break;
            }
        }

        /// <summary>
        /// Clamps value between a and b in either order; with the defaults z stays in 0.51..0.81
        /// and x and y stay fixed.
        /// </summary>
        float ClampBetween(float value, float a, float b)
        {
            float min, max;
            if (a > b)
            {
                min = b;
                max = a;
            }
            else
            {
                min = a;
                max = b;
            }
            value = Mathf.Clamp(value, min, max);
            return value;
        }

        void OnMakeupCategoryClick(MakeupCategoryButton pButton)
        {
            // A category click turns the role toward the camera and zooms out to the far position.
            // The category is then stored for CameraCharacter's guide.
            MakeCharacterFaceToCamera();
            ZoomCameraToCharacter(false);
            category = pButton.CategoryData.Category;
        }

        void OnMakeupItemStartDrag(MakeupItemButton pButton)
        {
            // For Painting the role turns only when it faces more than 90 degrees away. For other
            // categories it turns for any difference over 0.1 degree.
            if (pButton.MakeupItemData.Category != ZenmeNia.TallenorMakeupCategory.Painting)
            {
                MakeCharacterFaceToCamera();
            }
            else
            {
                PattingFaceToCamera();
            }
            // Zooms in, starts the category's face animation and shows the guide for the dragged
            // item. OnItemEndDrag undoes the animation and stops the guide when the paint-end
            // signal arrives.
            ZoomCameraToCharacter(true);
            PlayCharacterAnimation(pButton.MakeupItemData.Category, true);
            PlayGuide(pButton);
        }

        void OnItemEndDrag(TallenorMakeupCategory _category)
        {
            PlayCharacterAnimation(_category, false);
            StopGuide();
        }

        protected override void OnButtonClickWithButtonName(ZenmeNia.TallenorUINormalButton button, string pButtonName)
        {
            base.OnButtonClickWithButtonName(button, pButtonName);
        }

        protected override void OnButtonClickWithButtonId(TallenorUINormalButton button, TallenorUIButtonID buttonID)
        {
            // In a contest, the complete button returns to the contest scene with the entry marked
            // as coming from elsewhere. Otherwise the base handling applies.
            if (buttonID == TallenorUIButtonID.Common_Complete)
            {
                if (ContestData.InReady)
                {
                    GameGlobalData.m_SpecialSceneEntryFrom = SceneEntryFrom.From_Other;
                    TallenorMainController.EnterScene(TallenorSceneID.Contest);
                    return;
                }
            }

            base.OnButtonClickWithButtonId(button, buttonID);
        }
        
        /// <summary>
        /// Start and end calls pair up per category: the start call freezes or changes the face for
        /// the area being painted, and the end call restores it. Categories outside these cases do
        /// nothing in either phase.
        /// </summary>
        public void PlayCharacterAnimation(TallenorMakeupCategory _category, bool OnStart)
        {
            if (OnStart)
            {
                switch (_category)
                {
                    case TallenorMakeupCategory.Eyebrow:
                    case TallenorMakeupCategory.Eyecolor:
                    case TallenorMakeupCategory.Lipgloss:
                    case TallenorMakeupCategory.Lipstick:
                    case TallenorMakeupCategory.Cheek:
                    case TallenorMakeupCategory.Painting:
                        {
                            // Standby is played only when the animator isn't already in it, so
                            // repeated drags don't restart it. The switch flag is then turned off
                            // so the face holds still until the end call turns it back on.
                            if (!m_CurRole.Animation.animator.GetCurrentAnimatorStateInfo(0).IsName(FaceActionName.face_standby))
                            {
                                m_CurRole.Animation.Play(FaceActionName.face_standby);
                            }
                            CurAniData.SetEnableSwitch(false);
                            break;
                        }
                    case TallenorMakeupCategory.Eyelash:
                        {
                            // Eyelash stops the face animation and turns auto switching off. The
                            // matching end call switches animation and turns auto switching back
                            // on.
                            m_CurRole.Animation.Play(FaceActionName.face_stop);
                            m_CurRole.Animation.SetAutoSwithEnable(false);
                            break;
                        }
                    case TallenorMakeupCategory.Eyeline:
                    case TallenorMakeupCategory.Eyeshadow:
                        {
                            // m_EyesClosed marks that the eyes were shut here, so the end of the drag
                            // opens them only once and only if this path closed them.
                            m_EyesClosed = true;
                            m_CurRole.Animation.Play(FaceActionName.face_eyes_close);
                            m_CurRole.Animation.SetAutoSwithEnable(false);
                            break;
                        }
                }
            }
            else
            {
                switch (_category)
                {
                    case TallenorMakeupCategory.Eyebrow:
                    case TallenorMakeupCategory.Eyecolor:
                    case TallenorMakeupCategory.Lipgloss:
                    case TallenorMakeupCategory.Lipstick:
                    case TallenorMakeupCategory.Cheek:
                    case TallenorMakeupCategory.Painting:
                        {
                            CurAniData.SetEnableSwitch(true);
                            break;
                        }
                    case TallenorMakeupCategory.Eyelash:
                        {
                            m_CurRole.Animation.SwitchAnimation();
                            m_CurRole.Animation.SetAutoSwithEnable(true);
                            break;
                        }
                    case TallenorMakeupCategory.Eyeline:
                    case TallenorMakeupCategory.Eyeshadow:
                        {
                            if (m_EyesClosed)
                            {
                                m_EyesClosed = false;
                                m_CurRole.Animation.Play(FaceActionName.face_eyes_open);
                            }
                            m_CurRole.Animation.SetAutoSwithEnable(true);
                            break;
                        }
                }
            }
            
        }

        /// <summary>
        /// Turns the role, zooms, and shows the guide for the stored category. It passes index -1,
        /// the same value PlayGuide(category) uses when no item is given.
        /// </summary>
        public void CameraCharacter(bool zoomIn)
        {
            MakeCharacterFaceToCamera();
            ZoomCameraToCharacter(zoomIn);
            PlayGuide(category);
        }

        public void MakeCharacterFaceToCamera()
        {
            CCAction.Stop(m_CurRole.gameObject);
            // The Y component is dropped so the look direction is horizontal and the turn rotates
            // only about Y.
            Vector3 v = Camera.main.transform.position - m_CurRole.transform.position;
            v.y = 0;
            Quaternion destQua = Quaternion.LookRotation(v);
            float deltaAngle = Quaternion.Angle(m_CurRole.transform.rotation, destQua);
            if (deltaAngle > 0.1f)
            {
                // Turn duration scales with the angle: 90 degrees takes 0.25 s and 180 degrees
                // takes 0.5 s.
                LeanTween.rotateY(m_CurRole.gameObject, destQua.eulerAngles.y, deltaAngle / 360f).setEase(LeanTweenType.easeOutQuad);
            }   
        }

        public void PattingFaceToCamera()
        {
            CCAction.Stop(m_CurRole.gameObject);
            Vector3 v = Camera.main.transform.position - m_CurRole.transform.position;
            v.y = 0;
            Quaternion destQua = Quaternion.LookRotation(v);
            float deltaAngle = Quaternion.Angle(m_CurRole.transform.rotation, destQua);
            if (deltaAngle > 90f)
            {
                LeanTween.rotateY(m_CurRole.gameObject, destQua.eulerAngles.y, deltaAngle / 360f).setEase(LeanTweenType.easeOutQuad);
            }
        }

        void ZoomCameraToCharacter(bool zoomIn)
        {
            Transform trans = Camera.main.transform;
            CCAction.Stop(trans.gameObject);
            Vector3 v = zoomIn ? m_CameraNearPos : m_CameraFarPos;
            float deltaDis = Vector3.Distance(v, trans.localPosition);
            if (deltaDis > 0.01f)
            {
                // Duration is distance divided by 0.25, a constant speed: going from the default
                // far position to near, 0.3 apart, takes 1.2 s. A distance of 0.01 or less skips
                // the tween, but the effect state below is still set.
                LeanTween.moveLocal(trans.gameObject, v, deltaDis / 0.25f).setEase(LeanTweenType.easeOutQuad);
            }
            if (zoomIn)
            {
                m_EffectControl.SetCameraState(MakeupEffectState.Near);
            }
            else
            {
                m_EffectControl.SetCameraState(MakeupEffectState.Far);
            }
        }

        [SerializeField]
        MakeupGuideControl m_Controller;
        public void PlayGuide(MakeupItemButton pButton)
        {
            m_Controller.PlayPosGuide(pButton.MakeupItemData.Category, pButton.MakeupItemData.m_Index);
        }

        public void PlayGuide(TallenorMakeupCategory category)
        {
            m_Controller.PlayPosGuide(category, -1);
        }

        public void StopGuide()
        {
            m_Controller.Stop();
        }

        #region Clean

        bool m_EyesClosed = false;

        /// <summary>
        /// Last clicked category, used by CameraCharacter for the guide. It holds the enum's
        /// default value until a category click arrives.
        /// </summary>
        TallenorMakeupCategory category;

        /// <summary>
        /// Default textures that Clean copies onto the head's main, _LayerTex1 and _LayerTex2
        /// slots. A null field leaves that slot unchanged.
        /// </summary>
        [SerializeField]
        protected Texture2D m_HeadTexture;
        [SerializeField]
        protected Texture2D m_HeadDetailLayer;
        [SerializeField]
        protected Texture2D m_HeadUV2;
        [SerializeField]
        protected Texture2D m_EyelashTexture;

        /// <summary>
        /// Head textures are reset first, then the eyelash texture. Each reset works on the first
        /// skinned renderer under that renderer's object.
        /// </summary>
        public void Clean()
        {
            GameObject head = m_CurRole.Body.GetRenderer(TallenorRoleRendererID.Head).gameObject;
            ResetTexture(m_HeadTexture, head);
            ResetTexture(m_HeadDetailLayer, head, "_LayerTex1");
            ResetTexture(m_HeadUV2, head, "_LayerTex2");

            GameObject eyelash = m_CurRole.Body.GetRenderer(TallenorRoleRendererID.Eyelash).gameObject;
            ResetTexture(m_EyelashTexture, eyelash);
        }

        void ResetTexture(Texture2D _DefaultTexture, GameObject _targetGO, string layer = null)
        {
            if (_DefaultTexture != null)
            {
                // A new ARGB32 texture without mipmaps receives the default's pixels, so later
                // painting changes the copy and not the asset. GetPixels32 needs the default
                // texture to be readable, and Apply uploads the pixels.
                Texture2D t = new Texture2D(_DefaultTexture.width, _DefaultTexture.height, TextureFormat.ARGB32, false);
                t.SetPixels32(_DefaultTexture.GetPixels32());
                t.Apply();
                SkinnedMeshRenderer meshRenderer = _targetGO.GetComponentInChildren<SkinnedMeshRenderer>();
                if (string.IsNullOrEmpty(layer))
                {
                    // Renderer.material returns a per-renderer material instance, so the swap
                    // affects only this character.
                    meshRenderer.material.mainTexture = t;
                }
                else
                {
                    meshRenderer.material.SetTexture(layer, t);
                }
            }
        }
        #endregion
        
        [SerializeField]
        private UnityEngine.UI.Image m_BackButtonImage;
        protected override void OnBackButtonClick()
        {
            // 修改后退按钮切场景 比赛跳转到比赛, 大厅跳转到大厅
            if (ContestData.InReady)
            {
                GameGlobalData.m_SpecialSceneEntryFrom = SceneEntryFrom.From_Other;
                TallenorMainController.EnterScene(TallenorSceneID.Contest);
                return;
            }
            base.OnBackButtonClick();
        }

        [SerializeField]
        private TallenorUITweenScaleButton m_Vbutton;
        private void PlayVButtonPop()
        {
            this.m_Vbutton.PlayTweenScale();
        }
    }

    /// <summary>
    /// Carries the clicked category button. GameMakeupUIControl.InitCategories dispatches it for
    /// the first category, and both the scene and the UI control handle it.
    /// </summary>
    public class MakeupCategoryClickSignal : Signal<MakeupCategoryButton>
    {

    }

    /// <summary>
    /// Carries the item button whose drag began. The scene turns, zooms, animates and shows a guide
    /// in response.
    /// </summary>
    public class MakeupItemDragStartSignal : Signal<MakeupItemButton>
    {

    }

    public class MakeupItemClickSignal : Signal<MakeupItemButton>
    {

    }
}
