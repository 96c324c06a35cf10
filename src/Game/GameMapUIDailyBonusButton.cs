/*
 * Shows or hides a body object on a map button depending on whether the daily gift timer has
 * reached its target. The timer is checked every frame.
 */
using UnityEngine;
using ZenmeNia;
using Game;

namespace Game
{
    public class GameMapUIDailyBonusButton : TallenorUINormalButton
    {
        #region - Public Attributes -
        [SerializeField, Header("Body Entity")]
        private GameObject m_BodyGo;
        #endregion

        #region - Private Attributes -
        private ITallenorTimerData m_TimerData;
        #endregion	

        #region - Event Handlers -

        #region - Binding Injections -
        [Inject]
        public GameGLDControl gldControl { get; set; } 
        #endregion

        #region - Binding Injections -
        [Inject]
        public TallenorGlobalRecordModel GlobalRecordModel { get; set; } 
        #endregion

        private void Update()
        {
            // The timer data is looked up lazily. The lookup is retried each frame while the timer
            // unit returns null, so the button works before that timer exists.
            if (m_TimerData == null)
            {
                m_TimerData = gldControl.TimerUnit.GetTimerData(GameGLDTimerID.DailyGift);
            }
            if (m_TimerData == null)
            {
                return;
            }
            var showHintEntity = m_TimerData.IsTargetReached;

            // SetActive is called only when the wanted state differs from the current one, for
            // example when the target has been reached while the body is still hidden.
            if (showHintEntity != m_BodyGo.activeSelf)
            {
                m_BodyGo.SetActive(showHintEntity);
            }
        }
        #endregion

    }
}
