/*
 * Shows the main role's ranking as "position/total" with an up, same or down icon, and plays a
 * pulse and particle effect on the avatar when something arrives. OnRegister fills the ranking
 * once. The result view calls OnUpdateRank again after rewards land and calls PlayArrive for each
 * fan arrival.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class ContestResultRankButton : GameView
    {
        #region fields

        [Header("Role")]
        [SerializeField]
        Image m_AvatarImage;

        [SerializeField]
        Text m_RankText;

        [SerializeField]
        Image m_RankIndicatorImage;

        #endregion


        #region properties

        [Inject]
        public GameGLDControl gldControl
        {
            get;
            set;
        }

        #endregion


        #region protected functions

        protected override void OnRegister()
        {
            base.OnRegister();

            OnUpdateRank();
        }

        #endregion


        #region public functions

        public void OnUpdateRank()
        {
            m_RankText.text = string.Format(
                "{0}/{1}",
                gldControl.RoleProfileUnit.MainRoleProfile.Ranking,
                gldControl.RoleProfileUnit.RoleTotalCount
            );
            var changeValue = gldControl.RoleProfileUnit.MainRoleProfile.RankingChange;
            var assetUrl = string.Empty;
            // The sign of RankingChange picks the icon: positive is up, zero is same, negative is
            // down.
            if (changeValue > 0)
            {
                assetUrl = @"RankIcon/up";
            }
            else if (changeValue == 0)
            {
                assetUrl = @"RankIcon/same";
            }
            else
            {
                assetUrl = @"RankIcon/down";
            }

            TallenorSprite.SetSprite(m_RankIndicatorImage, assetUrl, true);
        }

        /// <summary>
        /// Guards against overlapping pulses; calls made during a pulse are ignored until the
        /// tween's completion handler clears it.
        /// </summary>
        bool isPlaying = false;

        public void PlayArrive()
        {
            if (isPlaying) return;

            isPlaying = true;

            // Resetting the scale and cancelling earlier tweens makes each pulse start from normal
            // size.
            m_AvatarImage.transform.localScale = Vector3.one;
            LeanTween.cancel(m_AvatarImage.transform.gameObject);
            // Grows to 1.3 times size over 0.15 s and back, repeated twice.
            LeanTween.scale(m_AvatarImage.transform.gameObject, Vector3.one * 1.3f, .15f).setRepeat(2).setLoopPingPong().setOnComplete(() =>
                {
                    isPlaying = false;
                });

            var particles = m_AvatarImage.GetComponentInChildren<ParticleSystem>();
            // Particles are only started when not already playing, so rapid arrivals do not
            // restart them.
            if (particles != null && !particles.isPlaying)
                particles.Play();
        }

        #endregion
    }
}
