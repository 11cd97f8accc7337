// Stand-in for the RSG promise library: callbacks run when the promise settles (at once if it
// already has); a rejection skips Then steps to the next Catch; Done ends a chain.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Then(Func<IPromise> onResolved);
        IPromise Then(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
        void Done(Action onResolved);
        void Done();
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
        void Done(Action<T> onResolved);
        void Done();
    }

    public enum PromiseState { Pending, Resolved, Rejected }

    public class Promise : IPromise
    {
        public static IPromise Resolved() { var p = new Promise(); p.Resolve(); return p; }
        public static IPromise Rejected(Exception ex) { var p = new Promise(); p.Reject(ex); return p; }

        List<KeyValuePair<Action, Action<Exception>>> handlers = new List<KeyValuePair<Action, Action<Exception>>>();
        Exception error;
        public PromiseState CurState { get; private set; }

        public void Resolve() { Settle(PromiseState.Resolved, null); }
        public void Reject(Exception ex) { Settle(PromiseState.Rejected, ex); }

        void Settle(PromiseState state, Exception ex)
        {
            // Settling twice throws InvalidOperationException here, where RSG throws its own
            // PromiseStateException.
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Attempt to settle a promise that is already " + CurState);
            CurState = state;
            error = ex;
            var list = handlers;
            handlers = null;
            foreach (var h in list)
                if (state == PromiseState.Resolved) h.Key(); else h.Value(ex);
        }

        void On(Action resolved, Action<Exception> rejected)
        {
            if (CurState == PromiseState.Pending) handlers.Add(new KeyValuePair<Action, Action<Exception>>(resolved, rejected));
            else if (CurState == PromiseState.Resolved) resolved();
            else rejected(error);
        }

        // The returned promise settles as the one the callback returns.
        public IPromise Then(Func<IPromise> onResolved)
        {
            var p = new Promise();
            On(() =>
            {
                IPromise next;
                try { next = onResolved(); }
                catch (Exception e) { p.Reject(e); return; }
                next.Then(p.Resolve).Catch(p.Reject);
            }, p.Reject);
            return p;
        }

        public IPromise Then(Action onResolved)
        {
            var p = new Promise();
            On(() =>
            {
                try { onResolved(); }
                catch (Exception e) { p.Reject(e); return; }
                p.Resolve();
            }, p.Reject);
            return p;
        }

        // The returned promise resolves after the handler recovers, or rejects if it throws.
        public IPromise Catch(Action<Exception> onRejected)
        {
            var p = new Promise();
            On(p.Resolve, ex =>
            {
                try { onRejected(ex); }
                catch (Exception e) { p.Reject(e); return; }
                p.Resolve();
            });
            return p;
        }

        public void Done(Action onResolved) { Then(onResolved).Done(); }
        /// <summary>
        /// Does nothing in this stub, so a rejection that reaches Done is silently dropped; RSG's
        /// Done passes an unhandled rejection on to Promise.UnhandledException.
        /// </summary>
        public void Done() { }
    }

    public class Promise<T> : IPromise<T>
    {
        List<KeyValuePair<Action<T>, Action<Exception>>> handlers = new List<KeyValuePair<Action<T>, Action<Exception>>>();
        T value;
        Exception error;
        public PromiseState CurState { get; private set; }

        public void Resolve(T value) { Settle(PromiseState.Resolved, value, null); }
        public void Reject(Exception ex) { Settle(PromiseState.Rejected, default(T), ex); }

        void Settle(PromiseState state, T v, Exception ex)
        {
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException("Attempt to settle a promise that is already " + CurState);
            CurState = state;
            value = v;
            error = ex;
            var list = handlers;
            handlers = null;
            foreach (var h in list)
                if (state == PromiseState.Resolved) h.Key(v); else h.Value(ex);
        }

        void On(Action<T> resolved, Action<Exception> rejected)
        {
            if (CurState == PromiseState.Pending) handlers.Add(new KeyValuePair<Action<T>, Action<Exception>>(resolved, rejected));
            else if (CurState == PromiseState.Resolved) resolved(value);
            else rejected(error);
        }

        public IPromise Then(Action<T> onResolved)
        {
            var p = new Promise();
            On(v =>
            {
                try { onResolved(v); }
                catch (Exception e) { p.Reject(e); return; }
                p.Resolve();
            }, p.Reject);
            return p;
        }

        // Recovery resolves the returned promise with the type's default value.
        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var p = new Promise<T>();
            On(p.Resolve, ex =>
            {
                try { onRejected(ex); }
                catch (Exception e) { p.Reject(e); return; }
                p.Resolve(default(T));
            });
            return p;
        }

        public void Done(Action<T> onResolved) { Then(onResolved).Done(); }
        /// <summary>
        /// As in the untyped promise, a rejection reaching this Done is dropped here, where RSG
        /// raises its unhandled-exception event.
        /// </summary>
        public void Done() { }
    }
}
