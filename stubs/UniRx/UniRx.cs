// Stand-in for UniRx's Observable.Timer: a subscription runs its action once the due time has
// passed on the engine's frame loop; disposing it cancels.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>
        /// UniRx's Timer returns an IObservable&lt;long&gt; that also completes; this returns a
        /// type offering only Subscribe for its single value.
        /// </summary>
        public static TimerObservable Timer(TimeSpan dueTime) { return new TimerObservable((float)dueTime.TotalSeconds); }
    }

    public class TimerObservable
    {
        class Subscription : IDisposable
        {
            public float at;
            public Action<long> onNext;
            public void Dispose() { pending.Remove(this); }
        }

        static readonly List<Subscription> pending = new List<Subscription>();
        readonly float seconds;

        internal TimerObservable(float seconds) { this.seconds = seconds; }

        public IDisposable Subscribe(Action<long> onNext)
        {
            var s = new Subscription { at = Time.time + seconds, onNext = onNext };
            pending.Add(s);
            Engine.Frame -= Tick;
            Engine.Frame += Tick;
            return s;
        }

        static void Tick()
        {
            foreach (var s in pending.Where(s => Time.time >= s.at).ToList())
            {
                pending.Remove(s);
                try { s.onNext(0); }
                catch (Exception e) { Engine.Report(e); }
            }
        }
    }
}
