using strange.extensions.signal.impl;

namespace ZenmeNia
{
    /// <summary>
    /// Finger and gesture events of the whole screen, dispatched by TallenorFingerControl.
    /// </summary>
    public class DownEventSignal : Signal<FingerDownEvent>
    {
    }

    public class UpEventSignal : Signal<FingerUpEvent>
    {
    }

    public class TapGestureSignal : Signal<TapGesture>
    {
    }

    public class DragGestureSignal : Signal<DragGesture>
    {
    }

    public class PinchGestureSignal : Signal<PinchGesture>
    {
    }
}
