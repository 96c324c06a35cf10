using strange.extensions.command.impl;
using strange.extensions.injector.api;
using strange.extensions.signal.impl;
using UnityEngine;

namespace ZenmeNia
{
    /// <summary>
    /// A group of bindings in the root context, added with TallenorMainController.AddModule. Init
    /// runs the hooks Signals, Datas, Objects, SubModules in that order; Clean runs them in reverse.
    /// </summary>
    public class TallenorModuleBase : MonoBehaviour
    {
        private bool m_Inited;

        public void Init()
        {
            if (m_Inited)
            {
                return;
            }
            m_Inited = true;
            InitSignals();
            InitDatas();
            InitObjects();
            InitSubModules();
        }

        public void Clean()
        {
            if (!m_Inited)
            {
                return;
            }
            m_Inited = false;
            CleanSubModules();
            CleanObjects();
            CleanDatas();
            CleanSignals();
        }

        protected virtual void InitSignals() { }
        protected virtual void CleanSignals() { }
        protected virtual void InitDatas() { }
        protected virtual void CleanDatas() { }
        protected virtual void InitObjects() { }
        protected virtual void CleanObjects() { }
        protected virtual void InitSubModules() { }
        protected virtual void CleanSubModules() { }

        /// <summary>
        /// Binds a signal or a data class as a singleton.
        /// </summary>
        protected IInjectionBinding Bind<T>()
        {
            return TallenorRoot.InjectionBinder.Bind<T>().ToSingleton();
        }

        protected void Unbind<T>()
        {
            TallenorRoot.InjectionBinder.Unbind<T>();
        }

        protected IInjectionBinding BindValue<T>(T value)
        {
            return TallenorRoot.InjectionBinder.Bind<T>().ToValue(value);
        }

        protected IInjectionBinding BindType<TInterface, TImplement>() where TImplement : TInterface
        {
            return TallenorRoot.InjectionBinder.Bind<TInterface>().To<TImplement>().ToSingleton();
        }

        /// <summary>
        /// Each dispatch of the signal runs a new command with the signal's payload injected.
        /// </summary>
        protected void BindCommand<TSignal, TCommand>() where TSignal : BaseSignal where TCommand : Command
        {
            TallenorRoot.Context.commandBinder.Bind<TSignal, TCommand>();
        }
    }
}
