using System;

namespace ZenmeNia
{
    /// <summary>
    /// A view of one persisted timer, read live: the values change as time passes and as the
    /// timer is started, finished or forced to its target.
    /// </summary>
    public interface ITallenorTimerData
    {
        /// <summary>
        /// True once the current time has passed TargetTime; a timer never started is reached.
        /// </summary>
        bool IsTargetReached { get; }

        /// <summary>
        /// True from StartTimer until FinishTimer, whether or not the target is reached.
        /// </summary>
        bool IsTiming { get; }

        DateTime TargetTime { get; }
    }
}
