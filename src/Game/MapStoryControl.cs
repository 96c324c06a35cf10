/*
 * Plays the map's phone-call story between a guide character and the player character, then
 * restores the player's normal map animations. Play resets state and loads five localized lines,
 * and PlayOpening runs a short selfie and phone-answer intro before the first line. PlayNext then
 * alternates the guide and player speech items. Each advance is started by the map_story_next
 * button or, after SetAutoClose, by an item's auto-hide callback. After the last line, PlayEnd
 * lowers the role parent, removes the guide and phone, marks the Map_Story guide finished and
 * calls onComplete.
 */
using UnityEngine;
using ZenmeNia;
using strange.extensions.signal.impl;
using System.Collections;
using TabTale;
using UnityEngine.UI;

// 故事引导对话框
namespace Game
{
    public class MapStoryControl : GameView
    {
        [SerializeField]
        private Transform m_StoryRoot;
        [SerializeField]
        private Transform m_RoleParent;
        [SerializeField]
        private MapStoryItem m_GuideTalkItem;
        [SerializeField]
        private MapStoryItem m_RoleTalkItem;

        private bool m_isAsideShowing = false;
        private bool m_isDestory = false;

        private TallenorRoleEntity m_GuideRole;
        private TallenorRoleEntity m_PlayerRole;

        private MapStoryItem m_CurTalkItem;
        /// <summary>
        /// Gate against overlapping advances: it is false while a line is being hidden or shown,
        /// and true once that line has finished showing.
        /// </summary>
        private bool m_NextEnable;
        private int m_TalkIndex;
        private string[] m_TalkInfo;
        private Animation m_RolePhone;

        /// <summary>
        /// Defaults to an empty action so PlayEnd can call it without a null check.
        /// </summary>
        public System.Action onComplete = ()=>{};

        #region Self Dependencies
        [Inject]
        public TallenorRoleControl m_RoleControl { get; set; }
        
        [Inject]
        public GameMapConfigData configData { get; set; }

        [Inject]
        public TallenorUIButtonClickSignal buttonClickSignal { get; set; }
        #endregion

        #region Init
        protected override void AddListeners()
        {
            base.AddListeners();
            buttonClickSignal.AddListener(OnButtonClick);
        }

        protected override void RemoveListeners()
        {
            base.RemoveListeners();
            buttonClickSignal.RemoveListener(OnButtonClick);
        }

        private void Init()
        {
            m_NextEnable = false;
            m_TalkIndex = 0;
            m_CurTalkItem = null;

            m_StoryRoot.gameObject.SetActive(true);
            m_GuideTalkItem.Hide();
            m_RoleTalkItem.Hide();

            LoadGuideRole();

            // Order matters here. PlayNext starts with the guide item and alternates, so even
            // indices are guide lines and odd ones are player lines, matching the npc and player
            // keys.
            m_TalkInfo = new string[]
            {
                GameLocalization.Get("txt_story_npc_1"),
                GameLocalization.Get("txt_story_player_1"),
                GameLocalization.Get("txt_story_npc_2"),
                GameLocalization.Get("txt_story_player_2"),
                GameLocalization.Get("txt_story_npc_3"),
            };
        }

        /// <summary>
        /// Optional: when enabled, the items call OnAutoNext about two seconds after a line
        /// settles, in place of showing their next-button hint.
        /// </summary>
        public void SetAutoClose()
        {
            m_GuideTalkItem.onAutoHide = OnAutoNext;
            m_RoleTalkItem.onAutoHide = OnAutoNext;
            m_GuideTalkItem.SetAutoCloseEnable(true);
            m_RoleTalkItem.SetAutoCloseEnable(true);
        }

        private void LoadGuideRole()
        {
            m_PlayerRole = m_RoleControl.CurRole;

            // The guide and the shared phone_standby data are set up only on the first load; the
            // phone props below are instantiated on every call.
            if (m_GuideRole == null)
            {
                m_GuideRole = m_RoleControl.CreateTempRole("contest_guide", "mapstory_guide", m_RoleParent, false);

                // anim
                m_GuideRole.Animation.SetAnimatorController("map_animator");
                m_GuideRole.Animation.SetCrossEnable(false);
                CCSceneAnimationData animData = new CCSceneAnimationData();
                animData.SetStanbyData(new CCAnimationData("phone_standby", string.Empty, WrapMode.Loop));
                m_GuideRole.Animation.SetAnimationData(animData);
                m_GuideRole.gameObject.SetActive(true);
                m_GuideRole.Animation.SwitchAnimation();

                // The player uses the same looping phone_standby data during the story; PlayEnd
                // later swaps in the map's own animation data.
                m_PlayerRole.Animation.SetAnimationData(animData);
                m_PlayerRole.Animation.SetCrossEnable(false);
            }

            Animation guidePhone = TallenorLoad.Instantiate<Animation>("map_story_phone", m_GuideRole.transform, TallenorLoad.TransStayOption.Local);
            Animation rolePhone = TallenorLoad.Instantiate<Animation>("map_story_phone", m_PlayerRole.transform, TallenorLoad.TransStayOption.Local);
            m_RolePhone = rolePhone;

            // The role parent starts lowered; PlayOpening raises it to 0, PlayEnd lowers it
            // back to -0.8.
            m_RoleParent.SetLocal_Y(-0.8f);

            // SetRole hooks the item into the role's animation callback, so the phone copies any
            // clip it also has.
            m_GuideTalkItem.SetRole(m_GuideRole, guidePhone);
            m_GuideTalkItem.AddAnimation("phone_talk_02");

            m_RoleTalkItem.SetRole(m_PlayerRole, rolePhone);
            m_RoleTalkItem.AddAnimation("phone_talk_01");
            m_RoleTalkItem.AddAnimation("phone_talk_02");
        }
        #endregion

        #region Play
        public void Play()
        {
            Init();
            StartCoroutine(PlayOpening());
        }

        public IEnumerator PlayOpening()
        {
            Animation selfiePhone = TallenorLoad.Instantiate<Animation>("map_story_phone_self",
                                                                        m_PlayerRole.transform,
                                                                        TallenorLoad.TransStayOption.Local);
            selfiePhone.Play();
            m_PlayerRole.Animation.SetCrossEnable(true);
            m_PlayerRole.Animation.SetAutoSwithEnable(false);
            yield return m_PlayerRole.Animation.StartPlay("selfies_pose01");

            GameObject.Destroy(selfiePhone.gameObject);
            m_PlayerRole.Animation.Play(new CCAnimationData("standby", string.Empty, WrapMode.Loop));

            yield return new WaitForSeconds(1f);
            m_PlayerRole.Animation.Play("phone_answer");
            m_PlayerRole.Animation.SetAutoSwithEnable(true);
            m_PlayerRole.Animation.SetCrossEnable(false);

            yield return new WaitForSeconds(2f);
            LeanTween.moveLocalY(m_RoleParent.gameObject, 0f, 0.5f);
            TallenorAudio.PlayOnTarget(this.gameObject, TallenorAudioID.Contest_Cards_In, false);

            // Waiting out the 0.5s raise tween lets the role parent reach y 0 before the first
            // line appears.
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(PlayNext());
        }

        private IEnumerator PlayEnd()
        {
            m_NextEnable = false;
            LeanTween.moveLocalY(m_RoleParent.gameObject, -0.8f, 1f);
            TallenorAudio.PlayOnTarget(this.gameObject, TallenorAudioID.Contest_Cards_In, false);
            yield return m_PlayerRole.Animation.StartPlay("phone_off");
            // m_RolePhone sits under the player, who stays on the map, so it is removed
            // separately; the guide's phone was instantiated under the guide object.
            if (m_GuideRole != null)
            {
                CCTool.DestroyObject(m_GuideRole.gameObject);
            }
            if (m_RolePhone != null)
            {
                CCTool.DestroyObject(m_RolePhone.gameObject);
            }

            m_StoryRoot.gameObject.SetActive(false);
            // Hands the player back the idle and pose cycle from GameMapConfigData, replacing the
            // story's phone_standby loop.
            m_PlayerRole.Animation.SetAnimationData(configData.AnimationData);
            m_PlayerRole.Animation.SetCrossEnable(true);
            m_PlayerRole.Animation.Play("standby");

            GuideData.SetGuideFinished(GuideKey.Map_Story);
            onComplete();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_RolePhone != null)
            {
                CCTool.DestroyObject(m_RolePhone.gameObject);
            }
        }
        #endregion

        #region Event
        private void OnButtonClick(TallenorUINormalButton button)
        {
            if (button.ButtonKey == "map_story_next" && m_NextEnable)
            {
                TallenorAudio.PlaySound(TallenorAudioID.Button_Click_01, false);
                StartCoroutine(PlayNext());
            }
        }

        private IEnumerator PlayNext()
        {
            m_NextEnable = false;
            if (m_CurTalkItem != null)
            {
                m_CurTalkItem.Hide();
                // The 0.5s wait covers the item's 0.35s hide tween.
                yield return new WaitForSeconds(0.5f);
                // This is checked only after a hide. With five lines, the sixth call finds index 5
                // and ends the story instead of showing a line.
                if (m_TalkIndex >= m_TalkInfo.Length)
                {
                    StartCoroutine(PlayEnd());
                    yield break;
                }
            }

            if (m_CurTalkItem == null)
            {
                m_CurTalkItem = m_GuideTalkItem;
            }
            else if (m_CurTalkItem == m_GuideTalkItem)
            {
                m_CurTalkItem = m_RoleTalkItem;
            }
            else
            {
                m_CurTalkItem = m_GuideTalkItem;
            }

            string info = m_TalkInfo[m_TalkIndex++];
            // Yielding the item's IEnumerator runs PlayTalk to its end, about 2.5s, before next is
            // re-enabled; the item's hint or auto-hide coroutine keeps running on its own.
            yield return m_CurTalkItem.PlayTalk(info);
            m_NextEnable = true;
        }

        private void OnAutoNext()
        {
            // Ignores auto-hide callbacks that arrive while an advance is already in progress.
            if (m_NextEnable)
            {
                StartCoroutine(PlayNext());
            }
        }
        #endregion
    }
}
