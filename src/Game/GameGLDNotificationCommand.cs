/*
 * Extends the general notification command, adding only an injected GameGLDStateModel.
 */
using ZenmeNia;

namespace Game
{
    public class GameGLDNotificationCommand : RequestGeneralLocalNotificationCommand
    {
        [Inject]
        public GameGLDStateModel gldStateModel { get; set; }
    }
}
