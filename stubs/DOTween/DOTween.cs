// Working replacement for DOTween (DG.Tweening): tweens stepped on EngineHost.Frame, not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening;

public delegate void TweenCallback();
public delegate T DOGetter<out T>();
public delegate void DOSetter<in T>(T x);

/// <summary>
/// Only three eases exist in this stub, while DOTween's Ease enum has many more.
/// </summary>
public enum Ease { OutQuad, InCubic, OutExpo }

public abstract class Tween
{
    internal float elapsed, duration;
    internal bool done, nested;
    internal Ease ease = Ease.OutQuad;
    internal TweenCallback update, complete;

    internal virtual bool Dead => false;
    internal abstract void Apply(float time);

    internal void Goto(float time)
    {
        elapsed = Math.Min(time, duration);
        done = time >= duration;
        Apply(elapsed);
        update?.Invoke();
        if (done) complete?.Invoke();
    }
}

public class Tweener : Tween
{
    readonly UnityEngine.Object target;
    readonly Func<Action<float>> begin;
    Action<float> set;

    internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
    {
        this.target = target;
        this.duration = duration;
        this.begin = begin;
        DOTween.Add(this);
    }

    internal override bool Dead => target is not null && target == null;

    internal override void Apply(float time)
    {
        set ??= begin();
        set(time >= duration ? 1f : DOTween.Eval(ease, time / duration));
    }
}

public class Sequence : Tween
{
    readonly List<(float at, Tween t)> items = new List<(float, Tween)>();

    internal Sequence() => DOTween.Add(this);

    public Sequence Insert(float atPosition, Tween t)
    {
        t.nested = true;
        items.Add((atPosition, t));
        duration = Math.Max(duration, atPosition + t.duration);
        return this;
    }

    internal override void Apply(float time)
    {
        foreach (var (at, t) in items)
        {
            if (t.done || time < at) continue;
            if (t.Dead) t.done = true;
            else t.Goto(time - at);
        }
    }
}

public static class DOTween
{
    static readonly List<Tween> live = new List<Tween>();

    static DOTween()
    {
        EngineHost.Frame += Step;
        EngineHost.Resetting += live.Clear;
    }

    internal static void Add(Tween t) => live.Add(t);

    static void Step(float dt)
    {
        foreach (var t in live.ToArray())
        {
            if (t.done || t.nested) continue;
            try
            {
                if (t.Dead) t.done = true;
                else t.Goto(t.elapsed + dt);
            }
            catch (Exception e) { Debug.LogException(e); }
        }
        live.RemoveAll(t => t.done || t.nested);
    }

    internal static float Eval(Ease e, float t) => e switch
    {
        Ease.InCubic => t * t * t,
        Ease.OutExpo => t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t),
        _ => t * (2f - t),
    };

    internal static float Lerp(float a, float b, float f) => f >= 1f ? b : a + (b - a) * f;

    public static Sequence Sequence() => new Sequence();

    public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
        new Tweener(null, duration, () => { float a = getter(); return f => setter(Lerp(a, endValue, f)); });

    public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) =>
        new Tweener(null, duration, () => f => setter(Lerp(startValue, endValue, f)));
}

public static class TweenSettingsExtensions
{
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.update = action; return t; }
    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.complete = action; return t; }
}
