// Stand-in for the FingerGestures input library: gesture types, finger down/up events, and
// recognizers that turn the Input state of each frame (touches, else the left mouse button as one
// finger) into taps, drags and pinches.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GestureRecognitionState { Ready, Started, InProgress, Failed, Ended, Recognized = Ended }

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public abstract class Gesture
{
    public Vector2 Position { get; set; }
    public GestureRecognitionState State { get; set; }
}

public abstract class DiscreteGesture : Gesture { }

public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase
    {
        get
        {
            switch (State)
            {
                case GestureRecognitionState.Started: return ContinuousGesturePhase.Started;
                case GestureRecognitionState.InProgress: return ContinuousGesturePhase.Updated;
                case GestureRecognitionState.Ended:
                case GestureRecognitionState.Failed: return ContinuousGesturePhase.Ended;
                default: return ContinuousGesturePhase.None;
            }
        }
    }
}

public class TapGesture : DiscreteGesture { }

public class DragGesture : ContinuousGesture
{
    public Vector2 DeltaMove { get; set; }
}

public class PinchGesture : ContinuousGesture
{
    public float Delta { get; set; }
}

public abstract class FingerEvent
{
    public int Finger { get; set; }
    public Vector2 Position { get; set; }
}

public class FingerDownEvent : FingerEvent { }

public class FingerUpEvent : FingerEvent { }

// The fingers of the current frame, read once per frame from Input.
public static class FingerGestures
{
    public class Finger
    {
        public int Index;
        public bool IsDown, WasDown;
        public Vector2 Position, PreviousPosition, StartPosition;
        public float StarTime;
    }

    private static readonly Dictionary<int, Finger> s_Fingers = new Dictionary<int, Finger>();
    private static int s_Frame = -1;

    public static List<Finger> Fingers
    {
        get
        {
            if (s_Frame != Time.frameCount) Read();
            return new List<Finger>(s_Fingers.Values);
        }
    }

    private static void Read()
    {
        s_Frame = Time.frameCount;
        var now = new Dictionary<int, Vector2>();
        if (Input.touchCount > 0)
        {
            foreach (var t in Input.touches)
            {
                if (t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled) now[t.fingerId] = t.position;
                if (!Input.multiTouchEnabled) break;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            now[0] = Input.mousePosition;
        }
        foreach (var f in new List<Finger>(s_Fingers.Values))
        {
            if (!f.IsDown) s_Fingers.Remove(f.Index);
        }
        foreach (var f in s_Fingers.Values)
        {
            f.WasDown = f.IsDown;
            f.PreviousPosition = f.Position;
            f.IsDown = now.ContainsKey(f.Index);
            if (f.IsDown) f.Position = now[f.Index];
        }
        foreach (var entry in now)
        {
            if (s_Fingers.ContainsKey(entry.Key)) continue;
            s_Fingers[entry.Key] = new Finger
            {
                Index = entry.Key, IsDown = true, Position = entry.Value, PreviousPosition = entry.Value,
                StartPosition = entry.Value, StarTime = Time.time
            };
        }
    }
}

public abstract class FingerEventDetector<T> : MonoBehaviour where T : FingerEvent, new()
{
    public event Action<T> OnFingerEvent;

    protected void Raise(T e) { OnFingerEvent?.Invoke(e); }
}

public class FingerDownDetector : FingerEventDetector<FingerDownEvent>
{
    private void Update()
    {
        foreach (var f in FingerGestures.Fingers)
        {
            if (f.IsDown && !f.WasDown) Raise(new FingerDownEvent { Finger = f.Index, Position = f.Position });
        }
    }
}

public class FingerUpDetector : FingerEventDetector<FingerUpEvent>
{
    private void Update()
    {
        foreach (var f in FingerGestures.Fingers)
        {
            if (!f.IsDown && f.WasDown) Raise(new FingerUpEvent { Finger = f.Index, Position = f.Position });
        }
    }
}

public abstract class GestureRecognizer<T> : MonoBehaviour where T : Gesture, new()
{
    public float MoveTolerance = 10f;
    public event Action<T> OnGesture;

    protected void Raise(T gesture) { OnGesture?.Invoke(gesture); }
}

// A finger that goes down and up again within MaxDuration without moving past MoveTolerance.
public class TapRecognizer : GestureRecognizer<TapGesture>
{
    /// <summary>
    /// Only single taps are recognized here; the library's tap recognizer can also count several
    /// taps (RequiredTaps), which this stub lacks.
    /// </summary>
    public float MaxDuration = 0.5f;
    private readonly HashSet<int> m_Moved = new HashSet<int>();

    private void Update()
    {
        var fingers = FingerGestures.Fingers;
        foreach (var f in fingers)
        {
            if (f.IsDown && !f.WasDown) m_Moved.Remove(f.Index);
            if ((f.Position - f.StartPosition).magnitude > MoveTolerance) m_Moved.Add(f.Index);
            if (!f.IsDown && f.WasDown && !m_Moved.Contains(f.Index) && Time.time - f.StarTime <= MaxDuration)
            {
                Raise(new TapGesture { Position = f.Position, State = GestureRecognitionState.Recognized });
            }
        }
    }
}

// A lone finger moving past MoveTolerance: Started, then InProgress on each move of that finger,
// Ended when it lifts.
public class DragRecognizer : GestureRecognizer<DragGesture>
{
    private DragGesture m_Current;
    private int m_Finger = -1;

    private void Update()
    {
        var fingers = FingerGestures.Fingers;
        if (m_Current != null)
        {
            var f = fingers.Find(x => x.Index == m_Finger);
            if (f == null || !f.IsDown)
            {
                m_Current.DeltaMove = Vector2.zero;
                m_Current.State = GestureRecognitionState.Ended;
                var ended = m_Current;
                m_Current = null;
                Raise(ended);
                return;
            }
            if (f.Position != f.PreviousPosition)
            {
                m_Current.DeltaMove = f.Position - f.PreviousPosition;
                m_Current.Position = f.Position;
                m_Current.State = GestureRecognitionState.InProgress;
                Raise(m_Current);
            }
            return;
        }
        // Only a lone finger can start a drag here; the library's recognizers take a
        // RequiredFingerCount setting, which this stub lacks.
        if (fingers.Count != 1) return;
        var finger = fingers[0];
        if (finger.IsDown && (finger.Position - finger.StartPosition).magnitude > MoveTolerance)
        {
            m_Finger = finger.Index;
            m_Current = new DragGesture
            {
                Position = finger.Position,
                DeltaMove = finger.Position - finger.PreviousPosition, State = GestureRecognitionState.Started
            };
            Raise(m_Current);
        }
    }
}

// Two fingers whose gap changes past MoveTolerance: Started, InProgress with the gap change, Ended
// when a finger lifts.
public class PinchRecognizer : GestureRecognizer<PinchGesture>
{
    private PinchGesture m_Current;
    private float m_StartGap;

    private void Update()
    {
        var fingers = FingerGestures.Fingers.FindAll(f => f.IsDown);
        if (fingers.Count != 2)
        {
            if (m_Current != null)
            {
                m_Current.Delta = 0f;
                m_Current.State = GestureRecognitionState.Ended;
                var ended = m_Current;
                m_Current = null;
                Raise(ended);
            }
            return;
        }
        float gap = (fingers[0].Position - fingers[1].Position).magnitude;
        float previous = (fingers[0].PreviousPosition - fingers[1].PreviousPosition).magnitude;
        var center = (fingers[0].Position + fingers[1].Position) * 0.5f;
        if (m_Current == null)
        {
            if (fingers[0].WasDown && fingers[1].WasDown)
            {
                if (Mathf.Abs(gap - m_StartGap) <= MoveTolerance) return;
            }
            else
            {
                m_StartGap = gap;
                return;
            }
            m_Current = new PinchGesture { Position = center, Delta = gap - previous, State = GestureRecognitionState.Started };
            Raise(m_Current);
            return;
        }
        if (gap == previous) return;
        m_Current.Delta = gap - previous;
        m_Current.Position = center;
        m_Current.State = GestureRecognitionState.InProgress;
        Raise(m_Current);
    }
}
