using System;

namespace ZenmeNia
{
    /// <summary>
    /// The gestures GameTouchControl arbitrates; a bit set, so priorities combine with | and &.
    /// </summary>
    [Flags]
    public enum TallenorGestureType
    {
        None = 0,
        Tap = 1,
        Drag = 2,
        Pinch = 4,
    }
}
