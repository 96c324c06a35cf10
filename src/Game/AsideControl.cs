/*
 * Runs the aside guide, a guide character with its camera and a scaled dialog bubble. SetType
 * fills the dialog and starts ShowAside, which creates the role once, lowers the camera, pops in
 * the dialog and only then allows clicks. AsideHideSignal or the shield button runs OnHideAside,
 * which reverses these steps and destroys the object when asked; any other button on a VIP result
 * opens the Contest scene. m_isAsideShowing keeps a second SetType from restarting the show, and
 * OnDestroy clears globalData.asideControl so the next show command builds a new instance.
 */
using System.Collections.Generic;
using System.Collections;
using ZenmeNia;
using TabTale;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using UnityEngine.UI;
using UnityEngine;
using strange.extensions.signal.impl;

namespace Game
{
    public class AsideControl : GameView
    {

        [Inject]
        public AsideHideSignal hideSignal { get; set; }

        [Inject]
        public GameGlobalData globalData { get; set; }

        [Inject]
        public TallenorRoleControl roleControl { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal uiButtonClickSignal { get; set; }

        /// <summary>
        /// Localized text per aside type, filled once in Awake; Map_VIP_Result's entry is
        /// a template formatted with the stage title on each show.
        /// </summary>
        private Dictionary<AsideType, string> m_AsideLanguage = new Dictionary<AsideType, string>();

        [SerializeField]
        private Transform m_RoleParent;

        [SerializeField]
        private Transform m_Dialog;

        [SerializeField]
        private Transform m_btnShield;

        [SerializeField]
        private Transform m_btnOK;

        [SerializeField]
        private Camera CameraPlayer;

        [SerializeField]
        private Camera CameraUI;

        [SerializeField]
        private Text txtDialog;

        /// <summary>
        /// Guide character, created on the first show and reused until this object is destroyed.
        /// </summary>
        private TallenorRoleEntity m_CurRole;

        /// <summary>
        /// True from SetType until a hide starts; it decides between animating out and destroying
        /// at once.
        /// </summary>
        private bool m_isAsideShowing = false;

        /// <summary>
        /// Set by each hide request; ForDestory destroys the object only when it is true.
        /// </summary>
        private bool m_isDestory = false;

        /// <summary>
        /// Stays false until the dialog has scaled in, and turns false again when a hide starts.
        /// </summary>
        private bool isCanClick;

        private AsideType m_CurType;

        private Coroutine m_ShowCoroutine;

        protected override void Awake()
        {
            base.Awake();

            // The OK button starts hidden; SetType shows it only for Map_VIP_Result.
            m_btnOK.gameObject.SetActive(false);

            // Each type passed to SetType needs an entry here, or the dictionary lookup there
            // throws KeyNotFoundException.
            m_AsideLanguage.Add(AsideType.Contest_SelectPhoto, GameLocalization.Get("txt_pickthebestphoto"));
            m_AsideLanguage.Add(AsideType.Contest_VoteForOther, GameLocalization.Get("txt_contest_voteplease"));
            m_AsideLanguage.Add(AsideType.Contest_ResultAre, GameLocalization.Get("txt_conteset_result"));
            m_AsideLanguage.Add(AsideType.Contest_VIPVoteEnd, GameLocalization.Get("txt_contest_statistics"));
            m_AsideLanguage.Add(AsideType.Contest_Ready, GameLocalization.Get("txt_sameDress"));
            m_AsideLanguage.Add(AsideType.Map_VIP_Result, GameLocalization.Get("txt_contest_VIPresult"));
        }


        protected override void AddListeners()
        {
            base.AddListeners();
            hideSignal.AddListener(OnHideHandler);
            uiButtonClickSignal.AddListener(OnUIButtonClick);
        }
        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            hideSignal.RemoveListener(OnHideHandler);
            uiButtonClickSignal.RemoveListener(OnUIButtonClick);
        }


        protected void OnUIButtonClick(TallenorUINormalButton button)
        {
            // Clicks are dropped until the show finishes and again once a hide starts.
            if (!isCanClick)
            {
                return;
            }

            // Only Map_VIP_Result reacts: the shield hides and destroys the aside, and any other
            // button opens the contest results.
            if (button.ButtonKey== "btnShield")
            {

                if (m_CurType == AsideType.Map_VIP_Result)
                {
                    OnHideHandler(true);
                }

            }
            else
            {
                if (m_CurType == AsideType.Map_VIP_Result)
                {
                    StartCoroutine(OnMapClick());
                }
            }


        }

        private IEnumerator OnMapClick()
        {
            // Clearing m_isDestory keeps OnHideAside from destroying the object before the scene
            // switch; the Destroy at the end does that afterwards.
            m_isAsideShowing = false;
            m_isDestory = false;
            // Stops the running show, so it cannot scale the dialog back in after the hide.
            StopCoroutine(m_ShowCoroutine);
            yield return OnHideAside();
            ContestData.InDirectResult = true;
            TallenorMainController.EnterScene(TallenorSceneID.Contest);
            TallenorFlurry.LogEvent("Contest_Event_A_Get_Results", "Location", "Map");
            Object.Destroy(gameObject);
        }

        public void SetType(AsideType type)
        {
            m_CurType = type;
            // While a show is already running, a new call only changes m_CurType, so the dialog
            // text and layout stay those of the first type.
            if (!m_isAsideShowing)
            {
                m_isAsideShowing = true;

                if (type == AsideType.Map_VIP_Result|| type == AsideType.Contest_VIPVoteEnd)
                {
                    // The shield is only switched on here; OnHideAside switches it off.
                    m_btnShield.gameObject.SetActive(true);
                }

                if (type == AsideType.Contest_Ready)
                {
                    // Contest_Ready puts the dialog at (-250, 315); every other type uses (-225,
                    // 220).
                    m_Dialog.SetLocal_X(-250);
                    m_Dialog.SetLocal_Y(315);
                }
                else
                {
                    m_Dialog.SetLocal_X(-225);
                    m_Dialog.SetLocal_Y(220);
                }

                m_btnOK.gameObject.SetActive(type == AsideType.Map_VIP_Result);
                string text = m_AsideLanguage[type];
                if (type == AsideType.Map_VIP_Result)
                {
                    ContestStageID stageID = ContestData.Instance.contestSaveData.vipStageID;
                    ContestStageInfo info = ContestData.Instance.getStageInfoByID(stageID);
                    // Formats the stored template with the stage title, leaving the template for
                    // the next show.
                    text = string.Format(text, info.titleName);

                    TallenorFlurry.LogEvent("Contest_Event_A_Results_Ready", "Location", "Map");
                }
                txtDialog.text = text;

                // The handle is kept so a hide can stop the show partway through.
                m_ShowCoroutine = StartCoroutine(ShowAside());
            }
        }


        private void OnHideHandler(bool isDestory)
        {
            // The destroy choice is stored first, so whichever path follows uses it.
            m_isDestory = isDestory;
            if (m_isAsideShowing)
            {
                m_isAsideShowing = false;
                StopCoroutine(m_ShowCoroutine);
                StartCoroutine(OnHideAside());
            }
            else
            {
                // With nothing showing there is nothing to animate, so the object is destroyed at
                // once if isDestory is true and is otherwise kept.
                ForDestory();
            }
        }

        private IEnumerator ShowAside()
        {
            // Waiting to the end of the frame lets a hide in the same frame stop the show before
            // any role or camera change.
            yield return new WaitForEndOfFrame();

            if (m_CurRole == null)
            {
                m_CurRole = roleControl.CreateTempRole(globalData.GetRoleConfigID(GameRoleID.Contest_guide), "tallenor_contest_guide", m_RoleParent);
                m_CurRole.Animation.SetAnimatorController("AsideAnimator");
            }
            m_CurRole.Animation.SetAnimationData(new AsideAnimationData());
            m_CurRole.gameObject.SetActive(true);
            m_CurRole.Animation.SwitchAnimation();

        
            CameraPlayer.gameObject.SetActive(true);
            CameraUI.gameObject.SetActive(true);

            // The camera starts at local y 2.35 and is tweened to 1.58 over 0.4 seconds;
            // OnHideAside moves it back to 2.35.
            CameraPlayer.transform.localPosition = new Vector3(-0.03f, 2.35f, 2.47f);
            CameraPlayer.transform.localEulerAngles = new Vector3(-5.63f, -166.36f, 1.576f);

            TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Cards_In, false);

            TallenorLoad.SetParent(m_CurRole.gameObject, m_RoleParent, TallenorLoad.TransStayOption.Non);

            LeanTween.moveLocalY(CameraPlayer.gameObject, 1.58f, 0.4f);
            yield return new WaitForSeconds(0.4f);

            m_CurRole.Animation.SwitchAnimation();

            yield return new WaitForSeconds(0.3f);
            m_Dialog.gameObject.SetActive(true);
            // From zero scale, the dialog overshoots and settles at full size in 0.3 seconds;
            // clicks open 0.3 seconds later, about 1.0 second plus one frame after the start.
            m_Dialog.transform.localScale = Vector3.zero;
            LeanTween.scale(m_Dialog.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);

            yield return new WaitForSeconds(0.3f);
            isCanClick = true;
        }
        private IEnumerator OnHideAside()
        {
            // Clicks close before anything animates, so a button cannot start a second action
            // during the hide.
            isCanClick = false;
            m_btnShield.gameObject.SetActive(false);
            // Cancelling first stops a pop-in that is still running from fighting the scale-out.
            LeanTween.cancel(m_Dialog.gameObject);
            LeanTween.scale(m_Dialog.gameObject, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInBack);
            // The wait is 0.3 seconds while the scale-out lasts 0.35, so the camera starts rising
            // just before the dialog is gone; the whole hide takes 0.6 seconds.
            yield return new WaitForSeconds(0.3f);


            LeanTween.cancel(CameraPlayer.gameObject);

            LeanTween.moveLocalY(CameraPlayer.gameObject, 2.35f, 0.3f);

            TallenorAudio.PlayOnTarget(gameObject, TallenorAudioID.Contest_Cards_In, false);

            yield return new WaitForSeconds(0.3f);
            // A hide in the frame of the show comes before the role is created.
            if (m_CurRole != null)
            {
                m_CurRole.Animation.Stop();
                m_CurRole.gameObject.SetActive(false);
            }
            CameraPlayer.gameObject.SetActive(false);
            CameraUI.gameObject.SetActive(false);
            // Destroys only when the hide request asked for it; otherwise the object stays for the
            // next SetType.
            ForDestory();
        }

        private void ForDestory()
        {
            if (m_isDestory)
            {
                Destroy(gameObject);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_CurRole != null)
            {
                Destroy(m_CurRole.gameObject);
            }
            m_CurRole = null;
            // Cleared so that AsideShowCommand creates a new control on the next show.
            globalData.asideControl = null;
        }
    }
}
