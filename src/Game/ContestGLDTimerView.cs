/*
 * Shows a countdown for one GLD timer. Each frame it reads the timer data for m_TimeID from
 * gldControll.TimerUnit. While the target time is not reached, it shows the time left, keeps the
 * frame spinning and makes sure the object is active. When the timer is missing or reached, it
 * deactivates the object; for the PersonalStylist timer it also logs a Flurry event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ZenmeNia;

namespace Game
{
    public class ContestGLDTimerView : TabTale.GameView
    {
        [Inject]
        public GameGLDControl gldControll { get; set; }

        public GameGLDTimerID m_TimeID;

        [SerializeField]
        private Transform m_TimeFrame;

        [SerializeField]
        private Text m_TxtTime;

        private bool m_isRotating;

        #region UIPrefab函式

        /// <summary>
        /// Each call turns the frame a further 90 degrees over 0.5 s after a 0.3 s delay, and calls
        /// itself on completion. The spin therefore continues in quarter turns until OnDisable
        /// cancels it.
        /// </summary>
        private void OnRotateFrame()
        {
            m_isRotating = true;
            Vector3 _target = m_TimeFrame.localEulerAngles;
            _target.z -= 90;

            LeanTween.rotateLocal(m_TimeFrame.gameObject, _target, 0.5f).setEase(LeanTweenType.easeOutBack).setOnComplete(OnRotateFrame).setDelay(0.3f);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Cleared on enable so the next RefreshTime starts the spin again.
            m_isRotating = false;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Cancels the self-repeating spin while hidden and clears the flag so it restarts on
            // the next refresh.
            if (m_TimeFrame != null)
            {
                LeanTween.cancel(m_TimeFrame.gameObject);
                m_isRotating = false;
            }

        }
        #endregion

        void Update()
        {
            RefreshTime();
        }

        private void RefreshTime()
        {
            ITallenorTimerData _timerData = gldControll.TimerUnit.GetTimerData(m_TimeID);

            if (_timerData != null && _timerData.IsTargetReached == false)
            {
                // Whole hours count the days too, e.g. 1 day 2 h shows as 26h.
                TimeSpan timeLeft = (_timerData.TargetTime - System.DateTime.Now);
                // With 2 h 5 min left, TotalHours is about 2.08 and the text reads "2h 5min". With
                // 4 min 30 s left, it falls to "4m 30sec".
                if ((int)timeLeft.TotalHours > 0)
                {
                    m_TxtTime.text = string.Format("{0}h {1}min", (int)timeLeft.TotalHours, timeLeft.Minutes);
                }
                else
                {
                    m_TxtTime.text = string.Format("{0}m {1}sec", timeLeft.Minutes, timeLeft.Seconds);
                }

                if (m_isRotating == false)
                {
                    OnRotateFrame();
                }

                if (!this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(true);
                }
            }
            else
            {
                // Runs only on the change from shown to hidden, so the event is sent once per
                // hide.
                if (this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(false);
                    SendFlurry_PersonalStylistUnlocked();
                }
            }
        }

        private void SendFlurry_PersonalStylistUnlocked()
        {
            // Only the PersonalStylist timer logs the unlock event.
            if (this.m_TimeID != GameGLDTimerID.PersonalStylist)
                return;

            TallenorFlurry.LogEvent("Main_Scene_Unlocked");
        }
        
    }
}
