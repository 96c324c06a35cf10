/*
 * Cycles a traffic light through its lights, keeping each lit for its duration, and announces
 * every change with the light type and this light's direction. The lights come from the inspector,
 * or, when none are set, from child renderers found by name. Start builds the lights first and
 * then runs the loop.
 */
using UnityEngine;
using System.Collections;
using ZenmeNia;
using TabTale;
using System;

namespace Game
{
    public class GameTrafficLight : GameView
    {

        #region - Internal Class -
        [Serializable]
        public class LightData
        {
            [SerializeField]
            private GameTrafficLightType m_LightType;
            [SerializeField]
            private float m_Duration;
            [SerializeField]
            private Renderer m_LightRenderer;

            public LightData(GameTrafficLightType lightType, float duration, Renderer lightRenderer)
            {
                m_LightType = lightType;
                m_Duration = duration;
                m_LightRenderer = lightRenderer;
            }

            public GameTrafficLightType LightType { get { return m_LightType; } }
            public float Duration { get { return m_Duration; } }
            public Renderer LightRenderer { get { return m_LightRenderer; } }
        }
        #endregion

        #region - Public Attributes -
        [SerializeField, Header("Lights")]
        private LightData[] m_Lights; 
        #endregion

        #region - Private Attributes -
        [SerializeField]
        private GameTrafficDirection m_Direction = GameTrafficDirection.Ease_West;
        private int m_CurrLightIndex = -1;
        /// <summary>
        /// A dark grey is shown for every light that is not lit.
        /// </summary>
        private Color m_LightOffColor = new Color(0.2f, 0.2f, 0.2f, 1);
        #endregion

        #region - Init & Release -
        protected override void Start()
        {
            base.Start();
            InitLights();
            StartCoroutine(RunLoop());
        }

        private void InitLights()
        {
            // With no inspector lights, the default cycle is red for 10 s, green for 8 s and
            // yellow for 1 s, in that array order.
            if (m_Lights == null || m_Lights.Length <= 0)
            {
                m_Lights = new LightData[3];
                var lightRenderers = GetComponentsInChildren<Renderer>();
                Renderer light = null;
                light = GetLightRendererMatchName(lightRenderers, "red");
                m_Lights[0] = new LightData(GameTrafficLightType.Red, 10f, light);
                light = GetLightRendererMatchName(lightRenderers, "green");
                m_Lights[1] = new LightData(GameTrafficLightType.Green, 8, light);
                light = GetLightRendererMatchName(lightRenderers, "yellow");
                m_Lights[2] = new LightData(GameTrafficLightType.Yellow, 1, light);
            }
            for (var i = 0; i < m_Lights.Length; i++)
            {
                // Every light starts in the off colour before the loop lights the first one.
                m_Lights[i].LightRenderer.material.color = m_LightOffColor;
            }
        }

        private Renderer GetLightRendererMatchName(Renderer[] lightRenderers, string nameKey)
        {
            for (var i = 0; i < lightRenderers.Length; i++)
            {
                // The renderer name is lowercased and tested for the key as a substring. The first
                // match wins, and null is returned when nothing matches.
                if (lightRenderers[i].name.ToLower().Contains(nameKey))
                {
                    return lightRenderers[i];
                }
            }
            return null;
        }
        #endregion

        #region - Event Handlers -

        #region - Signal Listener -
        [Inject]
		public GameTrafficLightChangeSignal lightChangeSignal { get; set; }
        #endregion

        #endregion

        #region - IEnumerator -
        private IEnumerator RunLoop()
        {
            m_CurrLightIndex = -1;
            while (true)
            {
                // The index starts at -1, so the first pass lights index 0, and it wraps back to 0
                // after the last light.
                m_CurrLightIndex = (m_CurrLightIndex + 1) % m_Lights.Length;
                var data = m_Lights[m_CurrLightIndex];
                // The change is signalled before the fade-in, so pass rules switch as the light
                // starts to brighten. With the default red, one step lasts 0.3 + 10 + 0.3 = 10.6
                // s.
                lightChangeSignal.Dispatch(data.LightType, m_Direction);
                yield return TweenLight(data.LightRenderer, Color.white, 0.3f);
                yield return new WaitForSeconds(data.Duration);
                yield return TweenLight(data.LightRenderer, m_LightOffColor, 0.3f);
            }
        }

        private IEnumerator TweenLight(Renderer lightRenderer, Color color, float time)
        {
            // A missing renderer ends the tween at once, so that light's fades take no time while
            // its duration still counts.
            if (lightRenderer == null)
            {
                yield break;
            }
            // Cancelling first keeps an unfinished fade from running against the new one.
            LeanTween.cancel(lightRenderer.gameObject);
            LeanTween.color(lightRenderer.gameObject, color, time);
            yield return new WaitForSeconds(time);
        }
        #endregion
    }
}
