/*
 * Registers a timer signal, a command for local notification requests, a state model and a control
 * component with the module base. Each Init step calls base first and each Clean step calls base
 * last, so teardown mirrors setup.
 */
using ZenmeNia;

namespace Game
{
    public class GameGLDModule : TallenorModuleBase
    {
        protected override void InitSignals()
        {
            base.InitSignals();
            Bind<GameGLDTimerTargetReachedSignal>();
            // Each dispatch of RequestGeneralLocalNotificationSignal runs
            // GameGLDNotificationCommand.
            BindCommand<RequestGeneralLocalNotificationSignal, GameGLDNotificationCommand>();
        }

        protected override void CleanSignals()
        {
            Unbind<GameGLDTimerTargetReachedSignal>();
            base.CleanSignals();
        }

        protected override void InitDatas()
        {
            base.InitDatas();
            Bind<GameGLDStateModel>();
        }

        protected override void CleanDatas()
        {
            Unbind<GameGLDStateModel>();
            base.CleanDatas();
        }

        protected override void InitObjects()
        {
            base.InitObjects();
            // Reuses a GameGLDControl already on this object, or adds one, and then binds that
            // instance.
            var control = gameObject.GetOrAddComponent<GameGLDControl>();
            BindValue(control);
        }

        protected override void CleanObjects()
        {
            Unbind<GameGLDControl>();
            base.CleanObjects();
        }
    }
}
