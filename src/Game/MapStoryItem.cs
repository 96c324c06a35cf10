/*
 * One speech bubble in the map story, tied to a role and that role's phone prop. PlayTalk sets the
 * text, plays a random talk clip and pops the bubble in. Two seconds later it either calls
 * onAutoHide or shows a next-button hint, depending on SetAutoCloseEnable. Hide stops whichever of
 * those delayed steps is pending and shrinks the bubble.
 */
using System.Collections;
using System.Collections.Generic;
using ZenmeNia;
using UnityEngine.UI;
using UnityEngine;

namespace Game
{
    public class MapStoryItem : MonoBehaviour
    {
        [SerializeField]
        private Text m_Text;
        [SerializeField]
        private GameObject m_Guide;

        private TallenorRoleEntity m_Role;
        private Coroutine m_GuideCoroutine;
        private Coroutine m_HideCoroutine;
        private List<string> m_AniNameList;
        private Animation m_PhoneAnimation;
        private bool m_AutoCloseEnable;

        public System.Action onAutoHide = ()=>{};

        public void SetAutoCloseEnable(bool enable)
        {
            m_AutoCloseEnable = enable;
        }
        public void SetRole(TallenorRoleEntity role,Animation phone)
        {
            m_Role = role;
            // This assignment replaces any earlier callback on the role's animation, so the phone
            // follows only the last item bound to that role.
            m_Role.Animation.m_OnPlayAnimation = OnPlayAnimation;
            m_PhoneAnimation = phone;
        }

        public void AddAnimation(string AniName)
        {
            if (m_AniNameList == null)
            {
                m_AniNameList = new List<string>();
            }

            m_AniNameList.Add(AniName);
        }

        public void SetText(string txt)
        {
            m_Text.text = txt;
        }

        public IEnumerator PlayTalk(string txt)
        {
            m_Text.text = txt;
            // AddAnimation must run first, since the list is created there. Range with ints
            // excludes the max, so every index is valid.
            string aniName = m_AniNameList[UnityEngine.Random.Range(0, m_AniNameList.Count)];
            m_Role.Animation.Play(aniName);
            yield return new WaitForSeconds(0.5f);

            Show();

            // About 2.5s after the call the caller resumes; the hint or hide coroutine below then
            // adds a further 2s.
            yield return new WaitForSeconds(2f);
            if (m_AutoCloseEnable)
            {
                m_HideCoroutine = StartCoroutine(DelayHide());
            }
            else
            {
                m_GuideCoroutine = StartCoroutine(ShowGuide());
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            m_Guide.gameObject.SetActive(false);
            // Starting from scale zero makes each show pop in with an overshoot to full size over
            // 0.3s.
            transform.localScale = Vector3.zero;
            LeanTween.cancel(this.gameObject);
            LeanTween.scale(this.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        }

        public void Hide()
        {
            if (m_GuideCoroutine != null)
            {
                StopCoroutine(m_GuideCoroutine);
            }
            if (m_HideCoroutine != null)
            {
                StopCoroutine(m_HideCoroutine);
            }
            m_Guide.gameObject.SetActive(false);
            // When the bubble is inactive, its scale is set to zero directly. After the shrink
            // tween the object stays active, only scaled to zero.
            if (gameObject.activeSelf)
            {
                LeanTween.cancel(this.gameObject);
                LeanTween.scale(this.gameObject, Vector3.zero, 0.35f).setEase(LeanTweenType.easeInBack);
            }
            else
            {
                this.gameObject.transform.localScale = Vector3.zero;
            }
        }

        private IEnumerator ShowGuide()
        {
            yield return new WaitForSeconds(2f);
            m_Guide.SetActive(true);
        }
        private void OnPlayAnimation(CCAnimationData aniData)
        {
            if (m_PhoneAnimation == null)
            {
                return;
            }
            // Only clips the phone also has are mirrored, and the role clip's wrap mode is copied
            // over.
            if (m_PhoneAnimation.GetClip(aniData.AnimName) != null)
            {
                m_PhoneAnimation.wrapMode = aniData.mWrapMode;
                m_PhoneAnimation.Play(aniData.AnimName);
            }
        }

        private IEnumerator DelayHide()
        {
            yield return new WaitForSeconds(2f);

            onAutoHide();
        }
    }
}
