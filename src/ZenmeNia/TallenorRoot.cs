using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.api;

namespace ZenmeNia
{
    /// <summary>
    /// Reads the root context that TallenorMainController creates: the global bindings and those of
    /// the modules added since.
    /// </summary>
    public static class TallenorRoot
    {
        public static IContext Context
        {
            get { return strange.extensions.context.impl.Context.firstContext; }
        }

        public static IInjectionBinder InjectionBinder
        {
            get { return Context == null ? null : Context.injectionBinder; }
        }

        /// <summary>
        /// The instance bound to T; bindings carry no names, so the name is always null.
        /// </summary>
        public static T GetInstance<T>(object name = null)
        {
            return InjectionBinder == null ? default(T) : InjectionBinder.GetInstance<T>();
        }
    }
}
