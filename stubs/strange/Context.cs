// Stand-in for strange's contexts (the library is not available on .NET here).
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;

namespace strange.extensions.context.api
{
    public interface IContext
    {
        IInjectionBinder injectionBinder { get; }
        SignalCommandBinder commandBinder { get; }
    }
}

namespace strange.extensions.context.impl
{
    public class Context : IContext
    {
        public static IContext firstContext;

        public Context()
        {
            injectionBinder = new InjectionBinder();
            commandBinder = new SignalCommandBinder(injectionBinder);
            injectionBinder.Bind<IContext>().ToValue(this);
            injectionBinder.Bind<IInjectionBinder>().ToValue(injectionBinder);
            injectionBinder.Bind<SignalCommandBinder>().ToValue(commandBinder);
            // A later context is not added to the first, unlike strange.
            if (firstContext == null)
            {
                firstContext = this;
            }
        }

        public IInjectionBinder injectionBinder { get; }
        public SignalCommandBinder commandBinder { get; }

        public static void ResetFirstContext()
        {
            firstContext = null;
        }
    }
}
