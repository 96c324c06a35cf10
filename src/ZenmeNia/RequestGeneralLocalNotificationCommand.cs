using System;
using Game;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;
using TabTale;

namespace ZenmeNia
{
    /// <summary>
    /// Asks for the local notifications to be scheduled again.
    /// </summary>
    public class RequestGeneralLocalNotificationSignal : Signal
    {
    }

    /// <summary>
    /// Replaces the scheduled local notifications with one for each game timer that is running:
    /// it fires when the timer reaches its target.
    /// </summary>
    public class RequestGeneralLocalNotificationCommand : Command
    {
        [Inject]
        public LocalNotificationService notificationService { get; set; }

        [Inject]
        public GameGLDControl gldControl { get; set; }

        public override void Execute()
        {
            notificationService.CancelAll();
            foreach (GameGLDTimerID timerId in Enum.GetValues(typeof(GameGLDTimerID)))
            {
                var timer = gldControl.TimerUnit.GetTimerData(timerId);
                if (timer != null && timer.IsTiming && !timer.IsTargetReached)
                {
                    notificationService.Schedule(timer.TargetTime, GameLocalization.Get("notification_" + timerId));
                }
            }
        }
    }
}
