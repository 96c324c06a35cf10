/*
 * Shows a hand-click hint after the map scene has been idle for a while. The idle signal, which is
 * ignored until GuideData.IsGuideOver, arms a countdown of m_StartDuration seconds that Update
 * decreases each frame. At zero a coroutine picks a random hint position inside the prompt area,
 * shows the hand for 2.4 seconds, then restarts the countdown at m_IdleDuration. With the defaults
 * the hints repeat about every 7.4 seconds while idle. A non-idle signal stops the coroutine and
 * hides the hand, and another signal can replace the hint positions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using ZenmeNia;

namespace Game
{
    public class GameMapSceneIdleControl : GameView
    {
        private bool m_IsIdling = false;
        private float m_IdleTime = 0;

        [SerializeField] private float m_StartDuration = 1;
        [SerializeField] private float m_IdleDuration = 5;

        private CCGuideManager m_Guide;
        private Coroutine m_PromptCoroutine;
        private Camera m_UICamera;

        [SerializeField] private GameInCameraPosData[] m_PromptPosDatas;

        [SerializeField] private Rect m_PromptArea = new Rect(0, 0, 1, 1);



        protected override void OnRegister()
        {
            base.OnRegister();

            // The guide manager is created under this view's transform and used by every hint.
            m_Guide = CCGuideManager.Create(transform);
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            sceneIdleSignal.AddListener(OnSceneIdle);
            sceneIdleSetPosDataSignal.AddListener(OnSceneIdleSetPosData);
        }

        protected override void RemoveListeners()
        {
            sceneIdleSignal.RemoveListener(OnSceneIdle);
            sceneIdleSetPosDataSignal.RemoveListener(OnSceneIdleSetPosData);

            base.RemoveListeners();
        }

        private void Update()
        {
            IdleUpdate();
        }

        #region idle

        [Inject] public GameMapSceneIdleSignal sceneIdleSignal { get; set; }

        private void OnSceneIdle(bool idle)
        {
            // Before the guide is over, both idle and non-idle signals are dropped and the current
            // state stays as it is.
            if (!GuideData.IsGuideOver)
                return;

            if (idle)
            {
                m_IsIdling = true;
                m_IdleTime = m_StartDuration;
            }
            else
            {
                m_IsIdling = false;
                StopPrompt();
            }
        }

        private void IdleUpdate()
        {
            if (!m_IsIdling)
                return;

            // While a hint is playing the countdown is paused. The coroutine sets the next
            // countdown itself when it finishes.
            if (m_PromptCoroutine != null)
                return;

            // Example: with m_StartDuration 1, the first hint starts on the first frame after
            // about one second of idle frames.
            m_IdleTime -= Time.deltaTime;
            if (m_IdleTime <= 0f)
            {
                StartPrompt();
            }
        }

        #endregion


        private IEnumerator ShowPrompt()
        {
            GameInCameraPosData posData = RandomPosData;
            // With no position data the hand is skipped, but the countdown is still reset, so
            // another try comes after m_IdleDuration.
            if (posData != null)
            {
                Vector3 pos = posData.GetPosByCamera(UICamera);
                m_Guide.ShowHandClick(pos);
                yield return new WaitForSeconds(2.4f);
                m_Guide.HideHandClick();
            }
            m_IdleTime = m_IdleDuration;

            // Clearing the handle lets IdleUpdate start counting again.
            m_PromptCoroutine = null;
        }

        private Camera UICamera
        {
            get
            {
                if (m_UICamera == null)
                {
                    // The camera is looked up once on this object or its parents and then cached.
                    m_UICamera = GetComponentInParent<Camera>();
                }
                return m_UICamera;
            }
        }

        private void StartPrompt()
        {
            // Any running hint is stopped first, so only one hint coroutine exists at a time.
            StopPrompt();

            m_PromptCoroutine = StartCoroutine(ShowPrompt());
        }

        private void StopPrompt()
        {
            if (m_PromptCoroutine != null)
            {
                StopCoroutine(m_PromptCoroutine);
                m_Guide.HideHandClick();
                m_PromptCoroutine = null;
            }
        }

        #region prompt area

        [Inject] public GameMapSceneIdleSetPosDataSignal sceneIdleSetPosDataSignal { get; set; }

        public bool InPromptArea(Vector3 pos)
        {
            // m_PromptArea is in fractions of the screen. Example: xMin 0.2 on a 1080-pixel-wide
            // screen rejects x below 216. The edges count as inside.
            if (pos.x < m_PromptArea.xMin * Screen.width || pos.x > m_PromptArea.xMax * Screen.width)
                return false;

            if (pos.y < m_PromptArea.yMin * Screen.height || pos.y > m_PromptArea.yMax * Screen.height)
                return false;

            return true;
        }

        private void OnSceneIdleSetPosData(GameInCameraPosData[] posDatas)
        {
            // Only the array reference is replaced. The new positions are used from the next hint
            // on.
            m_PromptPosDatas = posDatas;
        }

        private GameInCameraPosData RandomPosData
        {
            get
            {
                if (m_PromptPosDatas == null || m_PromptPosDatas.Length <= 0)
                    return null;

                // A fresh list is filled on each read with only the positions whose ScreenPos lies
                // in the prompt area.
                List<GameInCameraPosData> list = new List<GameInCameraPosData>();
                for (int i = 0; i < m_PromptPosDatas.Length; i++)
                {
                    GameInCameraPosData posData = m_PromptPosDatas[i];
                    if (InPromptArea(posData.ScreenPos))
                    {
                        list.Add(posData);
                    }
                }

                return TallenorData.GetRandomItem<GameInCameraPosData>(list);
            }
        }

        #endregion
    }
}
