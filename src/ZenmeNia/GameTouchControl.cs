/*
 * Routes injected tap, drag and pinch gesture signals to callbacks registered per gesture type,
 * and decides between gestures by priority. EnabledGesture subscribes to the matching signal and
 * stores a config holding the typed callback, and AddGesturePrioritySettings then links configs in
 * both directions. Two flag masks track state. A gesture becomes active when its recognizer
 * starts, and it wins processing only if no higher-priority gesture is active, cancelling
 * lower-priority ones as it starts. Multi-touch input is forced on while the view is registered
 * and restored on unregister.
 */
using System;
using System.Collections.Generic;
using TabTale;
using UnityEngine;

namespace ZenmeNia
{
    public class GameTouchControl : TabTale.GameView
    {
        private Dictionary<TallenorGestureType, GameTouchGestureConfigData> m_GestureConfigDataDic = new Dictionary<TallenorGestureType, GameTouchGestureConfigData>();
        private bool m_OriginMultiTouchEnabled;
        /// <summary>
        /// Two bit sets over TallenorGestureType. "Processing" means the gesture's callback is
        /// receiving events. "Active" means the recognizer is between Started and Ended, whether or
        /// not the gesture won processing.
        /// </summary>
        private TallenorGestureType m_ProcessingGestureTypes;
        private TallenorGestureType m_ActiveGestureTypes;

        protected override void OnRegister()
        {
            base.OnRegister();
            m_OriginMultiTouchEnabled = Input.multiTouchEnabled;
            Input.multiTouchEnabled = true;
        }

        protected override void OnUnRegister()
        {
            Input.multiTouchEnabled = m_OriginMultiTouchEnabled;
            m_GestureConfigDataDic.Keys.ForEach(gestureType => {
                UnListenGesture(gestureType);
            });
            base.OnUnRegister();
        }


        /// <summary>
        /// Enabled GameTouchControl's gesture.
        /// </summary>
        /// <typeparam name="T">
        /// 手势类型。
        /// </typeparam> 
        /// <param name="gestureType">
        /// GameTouchControl 支持的手势类型。
        /// </param>
        /// <param name="onGestureAction">
        /// Gesture 的回调事件。
        /// </param>
        public void EnabledGesture<T>(TallenorGestureType gestureType, Action<T> onGestureAction)
            where T : Gesture, new()
        {
            // A type that is already enabled keeps its first callback, and a second call is
            // ignored.
            if (m_GestureConfigDataDic.ContainsKey(gestureType))
            {
                return;
            }
            ListenGesture(gestureType);
            var gestureConfigData = new GameTouchGestureConfigData<T>(gestureType, onGestureAction);
            m_GestureConfigDataDic.Add(gestureConfigData.GestureType, gestureConfigData);
        }

        /// <summary>
        /// Gestures must be enabled before this is called. An unknown high-priority type is
        /// ignored, and unknown low-priority types are skipped without the high type being added to
        /// their mask.
        /// </summary>
        public void AddGesturePrioritySettings(TallenorGestureType gestureType, params TallenorGestureType[] lowPriorityGestureTypes)
        {
            var gestureConfigData = m_GestureConfigDataDic.GetValue(gestureType);
            if (gestureConfigData == null)
            {
                return;
            }
            // The low-priority list is replaced rather than merged, while each low-priority config
            // ORs the high type into its mask. Repeated calls therefore accumulate high types but
            // keep only the last low list.
            gestureConfigData.LowPriorityGestureTypes = lowPriorityGestureTypes;
            lowPriorityGestureTypes.ForEach(lowPriorityGestureType => {
                var lowPriorityGestureConfigData = m_GestureConfigDataDic.GetValue(lowPriorityGestureType);
                if (lowPriorityGestureConfigData == null)
                {
                    return;
                }
                lowPriorityGestureConfigData.HighPriorityGestureTypes |= gestureType;
            });
        }

        private bool ProcessGesture(TallenorGestureType gestureType, Gesture gesture)
        {
            // Events reach the callback only while the gesture holds processing. The return value
            // says whether it did, which the Ended phase uses to release processing.
            if (!IsGestureProcessing(gestureType))
            {
                return false;
            }
            var gestureConfigData = m_GestureConfigDataDic.GetValue(gestureType);
            if (gestureConfigData == null)
            {
                return false;
            }
            gestureConfigData.ProcessGesture(gesture);
            return true;
        }

        private void CancelGestureProcess(TallenorGestureType gestureType)
        {
            // Cancelling releases processing and calls the config's cancel, which for continuous
            // gestures sends a synthetic ended gesture. It then recurses into the low-priority
            // types whether or not this gesture was processing, so priority links must not form a
            // cycle.
            if (IsGestureProcessing(gestureType))
            {
                EndGestureProcess(gestureType);
                var gestureConfigData = m_GestureConfigDataDic.GetValue(gestureType);
                if (gestureConfigData != null)
                {
                    gestureConfigData.CancelGestureProcess();
                }
            }
            CancelLowPriorityGestureProcess(gestureType);
        }

        private bool IsGestureEnabled(TallenorGestureType gestureType)
        {
            return m_GestureConfigDataDic.ContainsKey(gestureType);
        }

        private bool IsGestureProcessing(TallenorGestureType gestureType)
        {
            // Gesture types are used as bit flags, so a type counts as processing when its bit is
            // set in the mask.
            return ((m_ProcessingGestureTypes & gestureType) != 0);
        }

        private bool StartGestureProcess(TallenorGestureType gestureType)
        {
            // Blocking is checked against active gestures, not processing ones, so a higher
            // gesture that is itself blocked still holds lower ones back.
            if (IsHighPriorityGestureActiving(gestureType))
            {
                return false;
            }
            m_ProcessingGestureTypes |= gestureType;
            // Starting cancels lower-priority gestures that are currently processing; a pinch
            // starting during a processing drag ends the drag with a synthetic end.
            CancelLowPriorityGestureProcess(gestureType);
            return true;
        }

        private void EndGestureProcess(TallenorGestureType gestureType)
        {
            m_ProcessingGestureTypes &= ~gestureType;
        }

        private void CancelLowPriorityGestureProcess(TallenorGestureType gestureType)
        {
            var gestureConfigData = m_GestureConfigDataDic.GetValue(gestureType);
            if (gestureConfigData == null)
            {
                return;
            }
            if (gestureConfigData.LowPriorityGestureTypes != null)
            {
                gestureConfigData.LowPriorityGestureTypes.ForEach(lowPriorityGestureType => {
                    CancelGestureProcess(lowPriorityGestureType);
                });
            }
        }

        private void StartGestureActiving(TallenorGestureType gestureType)
        {
            m_ActiveGestureTypes |= gestureType;
        }

        private void EndGestureActiving(TallenorGestureType gestureType)
        {
            m_ActiveGestureTypes &= ~gestureType;
        }

        private bool IsHighPriorityGestureActiving(TallenorGestureType gestureType)
        {
            var gestureConfigData = m_GestureConfigDataDic.GetValue(gestureType);
            if (gestureConfigData == null)
            {
                return false;
            }
            // With Pinch set above Drag, Drag's mask holds Pinch, so a new drag is refused while a
            // pinch recognizer is between Started and Ended.
            return ((gestureConfigData.HighPriorityGestureTypes & m_ActiveGestureTypes) != 0);
        }


        #region - Gesture Listener -

        [Inject]
        public TapGestureSignal tapGestureSignal { get; set; }
        [Inject]
        public DragGestureSignal dragGestureSignal { get; set; }
        [Inject]
        public PinchGestureSignal pinchGestureSignal { get; set; }

        private void ListenGesture(TallenorGestureType gestureType)
        {
            switch (gestureType)
            {
                case TallenorGestureType.Tap:
                    tapGestureSignal.AddListener(OnSceneTap);
                    break;
                case TallenorGestureType.Drag:
                    dragGestureSignal.AddListener(OnSceneDrag);
                    break;
                case TallenorGestureType.Pinch:
                    pinchGestureSignal.AddListener(OnScenePinch);
                    break;
                default:
                    break;
            }
        }

        private void UnListenGesture(TallenorGestureType gestureType)
        {
            switch (gestureType)
            {
                case TallenorGestureType.Tap:
                    tapGestureSignal.RemoveListener(OnSceneTap);
                    break;
                case TallenorGestureType.Drag:
                    dragGestureSignal.RemoveListener(OnSceneDrag);
                    break;
                case TallenorGestureType.Pinch:
                    pinchGestureSignal.RemoveListener(OnScenePinch);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The OnGesture overload is chosen by the compile-time gesture type, continuous or
        /// discrete.
        /// </summary>
        private void OnSceneTap(TapGesture tapGesture)
        {
            OnGesture(TallenorGestureType.Tap, tapGesture);
        }

        private void OnSceneDrag(DragGesture dragGesture)
        {
            OnGesture(TallenorGestureType.Drag, dragGesture);
        }

        private void OnScenePinch(PinchGesture pinchGesture)
        {
            OnGesture(TallenorGestureType.Pinch, pinchGesture);
        }

        private void OnGesture(TallenorGestureType gestureType, ContinuousGesture gesture)
        {
            switch (gesture.Phase)
            {
                // A started gesture is marked active even when it loses processing, so it still
                // blocks lower ones. Its Updated and Ended events are then dropped by
                // ProcessGesture.
                case ContinuousGesturePhase.Started:
                    StartGestureActiving(gestureType);
                    if (StartGestureProcess(gestureType))
                    {
                        ProcessGesture(gestureType, gesture);
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    ProcessGesture(gestureType, gesture);
                    break;
                case ContinuousGesturePhase.Ended:
                    // Processing is released only if this gesture held it, while the active bit is
                    // cleared on every Ended.
                    if (ProcessGesture(gestureType, gesture))
                    {
                        EndGestureProcess(gestureType);
                    }
                    EndGestureActiving(gestureType);
                    break;
                default:
                    break;
            }
        }

        private void OnGesture(TallenorGestureType gestureType, DiscreteGesture gesture)
        {
            // A discrete gesture takes processing, delivers one event and releases it at once, so
            // it never stays active or blocks others. Starting still cancels lower-priority
            // gestures.
            if (!StartGestureProcess(gestureType))
            {
                return;
            }
            ProcessGesture(gestureType, gesture);
            EndGestureProcess(gestureType);
        }

        #endregion


    }
}
