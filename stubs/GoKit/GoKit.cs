// Stand-in for GoKit (Go, GoTween, GoTweenConfig, AbstractGoTween and its enums): a tween moves
// properties of its target, found by name, from their values at its first frame to the config's
// values (absolute or relative) over its duration on the engine's frame loop, with easing and
// loops, then calls its completion handler.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only these eight ease types exist in this stub. GoKit's own GoEaseType also has In and Out
/// variants of each curve, and any name missing here will not compile.
/// </summary>
public enum GoEaseType { Linear, SineOut, SineInOut, QuadInOut, CubicOut, QuartInOut, ExpoInOut, Punch }
public enum GoLoopType { RestartFromBeginning, PingPong }
public enum GoTweenState { Paused, Running, Complete, Destroyed }

public static class Go
{
    static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static void addTween(AbstractGoTween tween)
    {
        if (tweens.Contains(tween)) return;
        tweens.Add(tween);
        Engine.Frame -= Update;
        Engine.Frame += Update;
    }

    static void Update()
    {
        foreach (var tween in tweens.ToList())
        {
            bool alive;
            // In this stub, a tween that throws is reported and dropped while the other tweens
            // keep running; GoKit's update loop does not catch exceptions.
            try { alive = tween.Tick(Time.deltaTime); }
            catch (Exception e) { Engine.Report(e); alive = false; }
            if (!alive) tweens.Remove(tween);
        }
    }
}

public abstract class AbstractGoTween
{
    protected Action<AbstractGoTween> completed;
    public GoTweenState state { get; protected set; } = GoTweenState.Running;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete) { completed = onComplete; }
    public void destroy() { state = GoTweenState.Destroyed; }
    /// <summary>Runs one frame; false once the tween is finished or destroyed.</summary>
    internal abstract bool Tick(float dt);
}

public class GoTween : AbstractGoTween
{
    readonly object target;
    readonly float duration;
    readonly List<GoTweenConfig.Prop> props;
    readonly GoEaseType ease;
    readonly int iterations;
    readonly GoLoopType loopType;
    float elapsed;
    bool begun;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        props = config.props.Select(p => p.Copy()).ToList();
        ease = config.easeType;
        iterations = config.iterations;
        loopType = config.loopType;
        completed = config.completed;
    }

    internal override bool Tick(float dt)
    {
        if (state == GoTweenState.Destroyed || target == null || (target is UnityEngine.Object o && o == null)) return false;
        if (!begun)
        {
            begun = true;
            foreach (var p in props) { p.start = p.Get(target); p.end = p.relative ? (dynamic)p.start + (dynamic)p.value : p.value; }
        }
        elapsed += dt;
        var done = iterations >= 0 && elapsed >= duration * iterations;
        int iteration;
        float t;
        if (done || duration <= 0) { iteration = Math.Max(iterations, 1) - 1; t = 1; }
        else { iteration = (int)(elapsed / duration); t = elapsed / duration - iteration; }
        if (loopType == GoLoopType.PingPong && iteration % 2 == 1) t = 1 - t;
        var k = Ease(ease, t);
        foreach (var p in props) p.Set(target, Lerp(p.start, p.end, k));
        if (!done) return true;
        state = GoTweenState.Complete;
        completed?.Invoke(this);
        return false;
    }

    static object Lerp(object a, object b, float t)
    {
        if (a is Color x && b is Color y) return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        return (dynamic)a + ((dynamic)b - (dynamic)a) * t;
    }

    static float Ease(GoEaseType type, float t)
    {
        switch (type)
        {
            case GoEaseType.SineOut: return (float)Math.Sin(t * Math.PI / 2);
            case GoEaseType.SineInOut: return (float)(1 - Math.Cos(t * Math.PI)) / 2;
            case GoEaseType.QuadInOut: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
            case GoEaseType.CubicOut: return 1 - (1 - t) * (1 - t) * (1 - t);
            case GoEaseType.QuartInOut: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (float)Math.Pow(1 - t, 4);
            case GoEaseType.ExpoInOut:
                if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                return t < 0.5f ? (float)Math.Pow(2, 20 * t - 10) / 2 : 1 - (float)Math.Pow(2, 10 - 20 * t) / 2;
            // Overshoots the end value and settles back on it.
            case GoEaseType.Punch: return t >= 1 ? 1 : 1 - (float)(Math.Pow(2, -10 * t) * Math.Cos(t * 2 * Math.PI / 0.3));
            default: return t;
        }
    }
}

public class GoTweenConfig
{
    internal class Prop
    {
        public string name;
        public object value, start, end;
        public bool relative;
        public Prop Copy() { return (Prop)MemberwiseClone(); }

        MemberInfo Member(object target)
        {
            var type = target.GetType();
            return (MemberInfo)type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance) ?? type.GetField(name, BindingFlags.Public | BindingFlags.Instance);
        }
        public object Get(object target) { var m = Member(target); return m is PropertyInfo p ? p.GetValue(target) : ((FieldInfo)m).GetValue(target); }
        public void Set(object target, object v) { var m = Member(target); if (m is PropertyInfo p) p.SetValue(target, v); else ((FieldInfo)m).SetValue(target, v); }
    }

    internal readonly List<Prop> props = new List<Prop>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal Action<AbstractGoTween> completed;

    // A property set again on a reused config replaces its earlier target value.
    GoTweenConfig Add(string name, object value, bool relative)
    {
        props.RemoveAll(p => p.name == name);
        props.Add(new Prop { name = name, value = value, relative = relative });
        return this;
    }

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Add("position", endValue, isRelative); }
    public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false) { return Add("localEulerAngles", endValue, isRelative); }
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Add("localScale", endValue, isRelative); }
    public GoTweenConfig scale(float endValue, bool isRelative = false) { return scale(new Vector3(endValue, endValue, endValue), isRelative); }
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }

    public GoTweenConfig clearProperties() { props.Clear(); return this; }
    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType) { this.iterations = iterations; this.loopType = loopType; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { completed = onComplete; return this; }
}
