/*
 * Holds per-gesture configuration for the touch controller. The base type keeps the gesture type
 * and its priority links, and the generic type adds a callback typed to the gesture class.
 */
using System;
using UnityEngine;

namespace ZenmeNia
{
    public abstract class GameTouchGestureConfigData
    {

        public TallenorGestureType GestureType { get; private set; }
        public TallenorGestureType[] LowPriorityGestureTypes { get; set; }
        /// <summary>
        /// This is a bit mask of the gesture types that outrank this one.
        /// </summary>
        public TallenorGestureType HighPriorityGestureTypes { get; set; }

        public GameTouchGestureConfigData(TallenorGestureType gestureType)
        {
            GestureType = gestureType;
        }

        public abstract void ProcessGesture(Gesture gesture);

        public abstract void CancelGestureProcess();
    }

    public partial class GameTouchGestureConfigData<T> : GameTouchGestureConfigData
        where T : Gesture, new()
    {
        public Action<T> OnGesture { get; set; }

        public GameTouchGestureConfigData(TallenorGestureType gestureType, Action<T> onGestureAction)
            : base(gestureType)
        {
            OnGesture = onGestureAction;
        }

        public override void CancelGestureProcess()
        {
            // Only continuous gestures have an end to report. For them, a fresh T marked Ended is
            // sent through ProcessGesture so the callback can finish its work.
            if (!typeof(T).IsSubclassOf(typeof(ContinuousGesture)))
            {
                return;
            }
            var gesture = new T();
            var continuousGesture = gesture as ContinuousGesture;
            continuousGesture.State = GestureRecognitionState.Ended;
            ProcessGesture(gesture);
        }
    }

}
