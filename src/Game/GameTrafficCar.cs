/*
 * Drives a traffic car in a straight line to endPos. It brakes at a crossing when refused passage
 * and speeds up again when allowed. A trigger entry marks the car as inside the crossing area and
 * requests passage, and the answers arrive through the pass-state signal and switch between the
 * four motion states. Each frame, Motion integrates velocity while braking or accelerating,
 * rescales the wheel spin and moves the car, destroying it once the next step would reach endPos.
 */
using UnityEngine;

namespace Game
{
    public class GameTrafficCar : TabTale.GameView
    {

        #region - Enum / Internal class -
        private enum MotionStatus
        {
            /// <summary>
            /// 正常速度行驶
            /// </summary>
            Motion,
            /// <summary>
            /// 减速中
            /// </summary>
            SpeedDown,
            /// <summary>
            /// 完全停下来了
            /// </summary>
            Stop,
            /// <summary>
            /// 加速中
            /// </summary>
            SpeedUp
        }
        #endregion

        #region - Public Attributes -
        public Vector3 endPos = new Vector3(0, 0, 10);
        public GameTrafficDirection direction = GameTrafficDirection.South_North;
        public float standardVelocity = 5f;
        /// <summary>
        /// This is the distance used to go from standardVelocity to rest or back; the acceleration
        /// magnitude is derived from it.
        /// </summary>
        public float accelerationDitance = 2f;
        public float wheelStandVelocity = -600;
        #endregion

        #region - Private Attributes -
        [SerializeField]
        private Transform m_EntityTrans;
        [SerializeField]
        private Renderer m_MainBodyRenderer;

        private float m_CurrVelocity;
        private float m_CurrAcceleration;
        private MotionStatus m_MotionStatus;
        private bool m_EnterCrossingArea;

        [SerializeField]
        private ZenmeNia.TallenorTransformRotate[] m_WheelRotates;
        #endregion

        #region - Init & Release -
        protected override void AddListeners()
        {
            base.AddListeners();
            passStateSendSignal.AddListener(OnPassStateSend);
        }

        protected override void RemoveListeners()
        {
            passStateSendSignal.RemoveListener(OnPassStateSend);
            base.RemoveListeners();
        }

        protected override void Start()
        {
            base.Start();

            // Start copies standardVelocity after the spawner has assigned it, because Unity runs
            // Start later than the code that instantiated the car.
            m_CurrVelocity = standardVelocity;
            m_CurrAcceleration = 0;
            UpdateAllWheelVelocities();

            m_MotionStatus = MotionStatus.Motion;
        }
        #endregion

        #region - Event Handlers -
        private void Update()
        {
            Motion();
        }

        #region - Signal Listener -
        [Inject]
        public GameTrafficRequestPassSignal requestPassSignal { get; set; }
        [Inject]
        public GameTrafficPassStateSendSignal passStateSendSignal { get; set; }
        #endregion
        #endregion

        #region - Public Methods -
        public void Init(string materialAssetPath, bool reversed)
        {
            // The body material is loaded from Resources. When reversed is set, the model is
            // mirrored along local z by negating that scale component.
            m_MainBodyRenderer.material = Resources.Load<Material>(materialAssetPath);
            if (reversed)
            {
                var scale = m_EntityTrans.localScale;
                scale.z = -scale.z;
                m_EntityTrans.localScale = scale;
            }
        }
        #endregion

        #region - Private Methods -
        private void Motion()
        {
            switch (m_MotionStatus)
            {
                // A stopped car returns before moving, so it neither advances nor reaches the
                // destroy check.
                case MotionStatus.Stop:
                    return;
                case MotionStatus.SpeedDown:
                    m_CurrVelocity += m_CurrAcceleration * Time.deltaTime;
                    if (m_CurrVelocity <= 0)
                    {
                        m_CurrVelocity = 0;
                        m_CurrAcceleration = 0;
                        m_MotionStatus = MotionStatus.Stop;
                    }
                    UpdateAllWheelVelocities();
                    break;
                case MotionStatus.SpeedUp:
                    m_CurrVelocity += m_CurrAcceleration * Time.deltaTime;
                    if (m_CurrVelocity >= standardVelocity)
                    {
                        m_CurrVelocity = standardVelocity;
                        m_CurrAcceleration = 0;
                        m_MotionStatus = MotionStatus.Motion;
                    }
                    UpdateAllWheelVelocities();
                    break;
            }
            var moveVec = endPos - transform.localPosition;
            var step = moveVec.normalized * m_CurrVelocity * Time.deltaTime;
            // The car is destroyed when the remaining distance is no longer than this frame's
            // step, so it never overshoots endPos.
            if (moveVec.sqrMagnitude <= step.sqrMagnitude)
            {
                Destroy(gameObject);
                return;
            }
            transform.localPosition += step;
        }

        private void Accelerate()
        {
            switch (m_MotionStatus)
            {
                case MotionStatus.SpeedDown:
                    // A car that is still braking flips the sign of its current acceleration and
                    // recovers from its present speed. In the Motion and SpeedUp states nothing
                    // changes.
                    m_CurrAcceleration = -m_CurrAcceleration;
                    m_MotionStatus = MotionStatus.SpeedUp;
                    break;
                case MotionStatus.Stop:
                    // The magnitude is a = v²/(2d). With v = 5 and d = 2, a = 6.25, so going from
                    // rest to 5 takes 0.8 s over 2 units.
                    m_CurrAcceleration = standardVelocity * standardVelocity * 0.5f / accelerationDitance;
                    m_MotionStatus = MotionStatus.SpeedUp;
                    break;
            }
        }

        private void Decelerate()
        {
            switch (m_MotionStatus)
            {
                case MotionStatus.SpeedUp:
                    m_CurrAcceleration = -m_CurrAcceleration;
                    m_MotionStatus = MotionStatus.SpeedDown;
                    break;
                case MotionStatus.Motion:
                    // This is the same magnitude negated, so a car moving at 5 stops within 2
                    // units after a refusal. A car that is already slowing or stopped is left as
                    // it is.
                    m_CurrAcceleration = -standardVelocity * standardVelocity * 0.5f / accelerationDitance;
                    m_MotionStatus = MotionStatus.SpeedDown;
                    break;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            //获取通行权
            m_EnterCrossingArea = true;
            // Each trigger entry sets the flag and asks the traffic system about this car's
            // direction.
            requestPassSignal.Dispatch(direction);
        }

        private void OnPassStateSend(GameTrafficDirection dir, bool allowed)
        {
            // Pass states are broadcast to every car, so only cars waiting in the crossing area
            // with a matching direction react.
            if (!m_EnterCrossingArea || dir != direction)
            {
                return;
            }

            if (allowed)
            {
                Accelerate();
                // Clearing the flag after permission means later light changes no longer stop this
                // car. On refusal the flag stays set, so the next allowed broadcast resumes the
                // car.
                m_EnterCrossingArea = false;
            }
            else
            {
                Decelerate();
            }
        }

        private void UpdateAllWheelVelocities()
        {
            if (m_WheelRotates == null || m_WheelRotates.Length <= 0)
            {
                return;
            }
            // Wheel spin scales with speed, for example -600 * 2.5 / 5 = -300 at half speed.
            var wheelVelocity = wheelStandVelocity * m_CurrVelocity / standardVelocity;
            for (var i = 0; i < m_WheelRotates.Length; i++)
            {
                m_WheelRotates[i].speed = wheelVelocity;
            }
        }

        #endregion
    }
}
