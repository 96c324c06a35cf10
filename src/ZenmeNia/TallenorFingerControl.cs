/*
 * In Awake, adds finger detectors and gesture recognizers to its own object and forwards each
 * event to a signal taken from TallenorRoot. Down, up and tap events are checked against IsEnabled
 * as each one arrives. Drags and pinches go through Pass, which remembers the gestures admitted
 * when they started.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// Turns the FingerGestures recognizers' events into the global gesture signals. While touch is
    /// disabled (TallenorMainController.TouchEnable) nothing new is dispatched unless ForceEnable is
    /// set; a drag or pinch that has started still gets its updates and its end.
    /// </summary>
    public class TallenorFingerControl : MonoBehaviour
    {
        public bool ForceEnable { get; set; }

        /// <summary>
        /// Holds the drag and pinch gestures admitted at their start, until their end.
        /// </summary>
        private readonly HashSet<object> m_PassingGestures = new HashSet<object>();

        private bool IsEnabled
        {
            // TallenorMainController.Instance is read on every event, so it must exist whenever
            // input arrives.
            get { return ForceEnable || TallenorMainController.Instance.TouchEnable; }
        }

        private void Awake()
        {
            gameObject.AddComponent<FingerDownDetector>().OnFingerEvent += downEvent =>
            {
                if (IsEnabled) TallenorRoot.GetInstance<DownEventSignal>().Dispatch(downEvent);
            };
            gameObject.AddComponent<FingerUpDetector>().OnFingerEvent += upEvent =>
            {
                if (IsEnabled) TallenorRoot.GetInstance<UpEventSignal>().Dispatch(upEvent);
            };
            gameObject.AddComponent<TapRecognizer>().OnGesture += tapGesture =>
            {
                if (IsEnabled) TallenorRoot.GetInstance<TapGestureSignal>().Dispatch(tapGesture);
            };
            gameObject.AddComponent<DragRecognizer>().OnGesture += dragGesture =>
            {
                if (Pass(dragGesture)) TallenorRoot.GetInstance<DragGestureSignal>().Dispatch(dragGesture);
            };
            gameObject.AddComponent<PinchRecognizer>().OnGesture += pinchGesture =>
            {
                if (Pass(pinchGesture)) TallenorRoot.GetInstance<PinchGestureSignal>().Dispatch(pinchGesture);
            };
        }

        /// <summary>
        /// For example, a drag that starts while enabled is added here, so its updates pass even if
        /// touch is then disabled. Its end removes it and is dispatched once. A drag that started
        /// while disabled is never added, so its updates and end are dropped even after touch is
        /// enabled again.
        /// </summary>
        private bool Pass(ContinuousGesture gesture)
        {
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    if (!IsEnabled) return false;
                    m_PassingGestures.Add(gesture);
                    return true;
                case ContinuousGesturePhase.Ended:
                    // Remove returns false for a gesture that was never admitted, so its end is
                    // not dispatched.
                    return m_PassingGestures.Remove(gesture);
                default:
                    return m_PassingGestures.Contains(gesture);
            }
        }
    }
}
