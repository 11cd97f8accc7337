// Stand-in for StrangeIoC's signals: listeners called on Dispatch, once-listeners dropped after one call.
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.impl
{
    public class BaseSignal
    {
        readonly List<Delegate> listeners = new List<Delegate>();
        readonly List<Delegate> once = new List<Delegate>();
        // Untyped listeners (the command binder), called after the typed ones with the dispatched values.
        readonly List<Action<BaseSignal, object[]>> baseListeners = new List<Action<BaseSignal, object[]>>();

        public void AddListener(Action<BaseSignal, object[]> listener) { if (!baseListeners.Contains(listener)) baseListeners.Add(listener); }
        public void RemoveListener(Action<BaseSignal, object[]> listener) { baseListeners.Remove(listener); }

        protected void Add(Delegate d) { if (!listeners.Contains(d)) listeners.Add(d); }
        protected void Once(Delegate d) { Add(d); if (!once.Contains(d)) once.Add(d); }
        protected void Remove(Delegate d) { listeners.Remove(d); once.Remove(d); }

        // Calls a snapshot of the listeners; a once-listener is dropped as it is called.
        protected void Fire(object[] args, Action<Delegate> call)
        {
            foreach (var d in listeners.ToArray())
            {
                if (once.Remove(d)) listeners.Remove(d);
                call(d);
            }
            foreach (var b in baseListeners.ToArray()) b(this, args);
        }

        public virtual void Dispatch(object[] args) { Fire(args, d => { }); }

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
        public void AddOnce(Action listener) { Once(listener); }
        public void RemoveListener(Action listener) { Remove(listener); }
        public void Dispatch() { Fire(new object[0], d => ((Action)d)()); }
        public override void Dispatch(object[] args) { Dispatch(); }
    }

    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> listener) { Add(listener); }
        public void AddOnce(Action<T> listener) { Once(listener); }
        public void RemoveListener(Action<T> listener) { Remove(listener); }
        public void Dispatch(T a) { Fire(new object[] { a }, d => ((Action<T>)d)(a)); }
        public override void Dispatch(object[] args) { Dispatch((T)args[0]); }
    }

    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> listener) { Add(listener); }
        public void AddOnce(Action<T, U> listener) { Once(listener); }
        public void RemoveListener(Action<T, U> listener) { Remove(listener); }
        public void Dispatch(T a, U b) { Fire(new object[] { a, b }, d => ((Action<T, U>)d)(a, b)); }
        public override void Dispatch(object[] args) { Dispatch((T)args[0], (U)args[1]); }
    }

    public class Signal<T, U, V> : BaseSignal
    {
        public void AddListener(Action<T, U, V> listener) { Add(listener); }
        public void AddOnce(Action<T, U, V> listener) { Once(listener); }
        public void RemoveListener(Action<T, U, V> listener) { Remove(listener); }
        public void Dispatch(T a, U b, V c) { Fire(new object[] { a, b, c }, d => ((Action<T, U, V>)d)(a, b, c)); }
        public override void Dispatch(object[] args) { Dispatch((T)args[0], (U)args[1], (V)args[2]); }
    }

    public class Signal<T, U, V, W> : BaseSignal
    {
        public void AddListener(Action<T, U, V, W> listener) { Add(listener); }
        public void AddOnce(Action<T, U, V, W> listener) { Once(listener); }
        public void RemoveListener(Action<T, U, V, W> listener) { Remove(listener); }
        public void Dispatch(T a, U b, V c, W e) { Fire(new object[] { a, b, c, e }, d => ((Action<T, U, V, W>)d)(a, b, c, e)); }
        public override void Dispatch(object[] args) { Dispatch((T)args[0], (U)args[1], (V)args[2], (W)args[3]); }
    }
}
