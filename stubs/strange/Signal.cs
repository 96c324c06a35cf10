// Stand-in for strange's signals (the library is not available on .NET here).
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    internal sealed class ListenerList<TDelegate> where TDelegate : Delegate
    {
        private readonly List<TDelegate> m_Listeners = new List<TDelegate>();

        public int Count
        {
            get { return m_Listeners.Count; }
        }

        public void Add(TDelegate listener)
        {
            if (listener == null || m_Listeners.Contains(listener))
            {
                return;
            }
            m_Listeners.Add(listener);
        }

        public void Remove(TDelegate listener)
        {
            if (listener == null)
            {
                return;
            }
            m_Listeners.Remove(listener);
        }

        public void Clear()
        {
            m_Listeners.Clear();
        }

        // Listeners to call for one dispatch, so that a listener may remove itself.
        public TDelegate[] TakeSnapshot()
        {
            return m_Listeners.ToArray();
        }
    }

    public abstract class BaseSignal
    {
        private readonly ListenerList<Action<object[]>> m_RawListeners = new ListenerList<Action<object[]>>();

        public abstract Type[] GetTypes();

        /// <summary>
        /// Raw listeners in this stub receive only the payload array. Strange's base listeners
        /// receive the signal as well as the payload.
        /// </summary>
        public void AddRawListener(Action<object[]> listener) { m_RawListeners.Add(listener); }
        public void RemoveRawListener(Action<object[]> listener) { m_RawListeners.Remove(listener); }

        private protected bool HasRawListeners
        {
            get { return m_RawListeners.Count > 0; }
        }

        private protected void DispatchRaw(object[] payload)
        {
            foreach (Action<object[]> listener in m_RawListeners.TakeSnapshot())
            {
                listener(payload);
            }
        }
    }

    public class Signal : BaseSignal
    {
        private readonly ListenerList<Action> m_Listeners = new ListenerList<Action>();

        public void AddListener(Action listener) { m_Listeners.Add(listener); }
        public void RemoveListener(Action listener) { m_Listeners.Remove(listener); }
        public override Type[] GetTypes() { return Type.EmptyTypes; }

        public void Dispatch()
        {
            foreach (Action listener in m_Listeners.TakeSnapshot())
            {
                listener();
            }
            if (HasRawListeners)
            {
                DispatchRaw(new object[0]);
            }
        }
    }

    public class Signal<T> : BaseSignal
    {
        private readonly ListenerList<Action<T>> m_Listeners = new ListenerList<Action<T>>();

        public void AddListener(Action<T> listener) { m_Listeners.Add(listener); }
        public void RemoveListener(Action<T> listener) { m_Listeners.Remove(listener); }
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public override Type[] GetTypes() { return new[] { typeof(T) }; }

        public void Dispatch(T a)
        {
            foreach (Action<T> listener in m_Listeners.TakeSnapshot())
            {
                listener(a);
            }
            if (HasRawListeners)
            {
                DispatchRaw(new object[] { a });
            }
        }
    }

    public class Signal<T, U> : BaseSignal
    {
        private readonly ListenerList<Action<T, U>> m_Listeners = new ListenerList<Action<T, U>>();

        public void AddListener(Action<T, U> listener) { m_Listeners.Add(listener); }
        public void RemoveListener(Action<T, U> listener) { m_Listeners.Remove(listener); }
        public override Type[] GetTypes() { return new[] { typeof(T), typeof(U) }; }

        public void Dispatch(T a, U b)
        {
            foreach (Action<T, U> listener in m_Listeners.TakeSnapshot())
            {
                listener(a, b);
            }
            if (HasRawListeners)
            {
                DispatchRaw(new object[] { a, b });
            }
        }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        private readonly ListenerList<Action<T, U, V>> m_Listeners = new ListenerList<Action<T, U, V>>();

        public void AddListener(Action<T, U, V> listener) { m_Listeners.Add(listener); }
        public void RemoveListener(Action<T, U, V> listener) { m_Listeners.Remove(listener); }
        public override Type[] GetTypes() { return new[] { typeof(T), typeof(U), typeof(V) }; }

        public void Dispatch(T a, U b, V c)
        {
            foreach (Action<T, U, V> listener in m_Listeners.TakeSnapshot())
            {
                listener(a, b, c);
            }
            if (HasRawListeners)
            {
                DispatchRaw(new object[] { a, b, c });
            }
        }
    }
}
