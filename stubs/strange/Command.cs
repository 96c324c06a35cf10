// Stand-in for strange's commands and signal command binder (the library is not available on .NET here).
using System;
using System.Collections.Generic;
using strange.extensions.injector.api;
using strange.extensions.injector.impl;
using strange.extensions.signal.impl;

namespace strange.extensions.command.impl
{
    public class Command
    {
        internal SignalCommandBinder m_CommandBinder;

        public IInjectionBinder injectionBinder { get; set; }
        public bool retain { get; private set; }

        /// <summary>
        /// In this stub, Execute does nothing unless overridden. Strange's Command.Execute throws a
        /// CommandException asking for the method to be overridden.
        /// </summary>
        public virtual void Execute()
        {
        }

        public void Retain()
        {
            retain = true;
        }

        public void Release()
        {
            retain = false;
            if (m_CommandBinder != null)
            {
                m_CommandBinder.Forget(this);
            }
        }
    }

    public class SignalCommandBinder
    {
        private sealed class Mapping
        {
            public BaseSignal signal;
            public Action<object[]> listener;
            public readonly List<Type> commands = new List<Type>();
        }

        private readonly IInjectionBinder m_InjectionBinder;
        private readonly Dictionary<Type, Mapping> m_Mappings = new Dictionary<Type, Mapping>();
        // Retained commands are kept alive here until they call Release().
        private readonly HashSet<Command> m_Retained = new HashSet<Command>();

        public SignalCommandBinder(IInjectionBinder injectionBinder)
        {
            m_InjectionBinder = injectionBinder;
        }

        /// <summary>
        /// This stub takes the signal and the command as one generic pair. Strange's command binder
        /// is fluent instead, as Bind&lt;Signal&gt;().To&lt;Command&gt;().
        /// </summary>
        public void Bind<TSignal, TCommand>() where TSignal : BaseSignal where TCommand : Command
        {
            TSignal signal = m_InjectionBinder.GetInstance<TSignal>();
            if (signal == null)
            {
                m_InjectionBinder.Bind<TSignal>().ToSingleton();
                signal = m_InjectionBinder.GetInstance<TSignal>();
            }
            // A signal bound anew (a new instance) starts a fresh mapping; the old instance is let go.
            if (m_Mappings.TryGetValue(typeof(TSignal), out Mapping mapping) && mapping.signal != signal)
            {
                Unbind<TSignal>();
                mapping = null;
            }
            if (mapping == null)
            {
                Mapping created = new Mapping { signal = signal };
                created.listener = payload => Run(created, payload);
                signal.AddRawListener(created.listener);
                m_Mappings[typeof(TSignal)] = mapping = created;
            }
            if (!mapping.commands.Contains(typeof(TCommand)))
            {
                mapping.commands.Add(typeof(TCommand));
            }
        }

        public void Unbind<TSignal>() where TSignal : BaseSignal
        {
            if (m_Mappings.TryGetValue(typeof(TSignal), out Mapping mapping))
            {
                mapping.signal.RemoveRawListener(mapping.listener);
                m_Mappings.Remove(typeof(TSignal));
            }
        }

        internal void Forget(Command command)
        {
            m_Retained.Remove(command);
        }

        private void Run(Mapping mapping, object[] payload)
        {
            Type[] types = mapping.signal.GetTypes();
            foreach (Type commandType in mapping.commands.ToArray())
            {
                Command command = (Command)Activator.CreateInstance(commandType, true);
                command.injectionBinder = m_InjectionBinder;
                command.m_CommandBinder = this;
                InjectWithPayload(command, types, payload);
                InjectionBinder.PostConstruct(command);
                command.Execute();
                if (command.retain)
                {
                    m_Retained.Add(command);
                }
            }
        }

        // Each payload value goes to the first unfilled member of its type (exact type before assignable);
        // the other members come from the injection binder.
        private void InjectWithPayload(Command command, Type[] types, object[] payload)
        {
            InjectMember[] members = InjectionBinder.GetInjectMembers(command.GetType());
            bool[] used = new bool[payload.Length];
            foreach (InjectMember member in members)
            {
                int index = FindPayload(member.Type, types, payload, used, true);
                if (index < 0)
                {
                    index = FindPayload(member.Type, types, payload, used, false);
                }
                if (index >= 0)
                {
                    used[index] = true;
                    member.SetValue(command, payload[index]);
                    continue;
                }
                object value = m_InjectionBinder.GetInstance(member.Type);
                if (value != null)
                {
                    member.SetValue(command, value);
                }
            }
        }

        private static int FindPayload(Type memberType, Type[] types, object[] payload, bool[] used, bool exact)
        {
            for (int i = 0; i < payload.Length; i++)
            {
                if (used[i])
                {
                    continue;
                }
                Type declared = i < types.Length ? types[i] : null;
                object value = payload[i];
                bool match = exact
                    ? declared == memberType || (value != null && value.GetType() == memberType)
                    : (declared != null && memberType.IsAssignableFrom(declared)) || memberType.IsInstanceOfType(value);
                if (match)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
