// Stand-in for StrangeIoC's signals: listeners called on Dispatch.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public class BaseSignal
    {
        readonly List<Delegate> listeners = new List<Delegate>();
        // Untyped listeners (the command binder), called after the typed ones with the dispatched values.
        readonly List<Action<BaseSignal, object[]>> baseListeners = new List<Action<BaseSignal, object[]>>();

        public void AddListener(Action<BaseSignal, object[]> listener) { if (!baseListeners.Contains(listener)) baseListeners.Add(listener); }

        protected void Add(Delegate d) { if (!listeners.Contains(d)) listeners.Add(d); }
        protected void Remove(Delegate d) { listeners.Remove(d); }

        // Calls a snapshot of the listeners.
        protected void Fire(object[] args, Action<Delegate> call)
        {
            foreach (var d in listeners.ToArray()) call(d);
            foreach (var b in baseListeners.ToArray()) b(this, args);
        }

        public Type[] GetTypes()
        {
            for (var t = GetType(); t != null; t = t.BaseType)
                if (t.IsGenericType && t.Namespace == typeof(BaseSignal).Namespace) return t.GetGenericArguments();
            return Type.EmptyTypes;
        }
    }

    public class Signal : BaseSignal
    {
        public void AddListener(Action listener) { Add(listener); }
        public void RemoveListener(Action listener) { Remove(listener); }
        public void Dispatch() { Fire(new object[0], d => ((Action)d)()); }
    }

    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> listener) { Add(listener); }
        public void RemoveListener(Action<T> listener) { Remove(listener); }
        public void Dispatch(T a) { Fire(new object[] { a }, d => ((Action<T>)d)(a)); }
    }

    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> listener) { Add(listener); }
        public void RemoveListener(Action<T, U> listener) { Remove(listener); }
        public void Dispatch(T a, U b) { Fire(new object[] { a, b }, d => ((Action<T, U>)d)(a, b)); }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        public void AddListener(Action<T, U, V> listener) { Add(listener); }
        public void RemoveListener(Action<T, U, V> listener) { Remove(listener); }
        public void Dispatch(T a, U b, V c) { Fire(new object[] { a, b, c }, d => ((Action<T, U, V>)d)(a, b, c)); }
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        public void AddListener(Action<T, U, V, W> listener) { Add(listener); }
        public void RemoveListener(Action<T, U, V, W> listener) { Remove(listener); }
        public void Dispatch(T a, U b, V c, W e) { Fire(new object[] { a, b, c, e }, d => ((Action<T, U, V, W>)d)(a, b, c, e)); }
    }
}
