/*
 * Fills a map button with the main role's ranking as "rank/total" text and an arrow sprite for the
 * direction of its last ranking change. This happens once, when the view registers.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;
using Game;

namespace Game
{
    public class GameMapUIRoleRankButton : TallenorUINormalButton
    {
        #region - Binding Injections -
        [Inject]
        public GameGLDControl gldControl { get; set; }
        #endregion

        #region - Public Attributes -

        [SerializeField, Header("Role")]
        private Image m_AvatarImage;
        [SerializeField]
        private Text m_RankText;
        [SerializeField]
        private Image m_RankIndicatorImage;
        #endregion

        #region - Init & Release -
        protected override void OnRegister()
        {
            base.OnRegister();
            InitRank();
        }
        #endregion

        #region - Private Methods -
        private void InitRank()
        {
            // Both numbers come from the role profile unit, so ranking 12 among 500 roles displays
            // "12/500".
            m_RankText.text = string.Format("{0}/{1}", gldControl.RoleProfileUnit.MainRoleProfile.Ranking, gldControl.RoleProfileUnit.RoleTotalCount);
            var rankingChange = gldControl.RoleProfileUnit.MainRoleProfile.RankingChange;
            var indicator = string.Empty;
            // A positive change picks the up icon, zero picks the same icon, and any negative
            // value picks the down icon. The chosen path is handed to TallenorSprite.SetSprite.
            if (rankingChange > 0)
            {
                indicator = "RankIcon/up";
            }
            else if (rankingChange == 0)
            {
                indicator = "RankIcon/same";
            }
            else
            {
                indicator = "RankIcon/down";
            }
            TallenorSprite.SetSprite(m_RankIndicatorImage, indicator, true);
        }
        #endregion
    }
}
