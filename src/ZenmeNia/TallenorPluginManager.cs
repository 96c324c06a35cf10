namespace ZenmeNia
{
    /// <summary>
    /// The device plug-ins the game asks for.
    /// </summary>
    public class TallenorPluginManager
    {
        /// <summary>
        /// Schedules the local notifications of the game's timers.
        /// </summary>
        public void RegisterNotifications()
        {
            TallenorRoot.GetInstance<RequestGeneralLocalNotificationSignal>().Dispatch();
        }
    }
}
