// Stands in for the LeanTween tween library (dentedpixel, MIT): a small real tween engine with only the calls the game makes, ticked once a frame by the engine stand-in's player loop in scaled time.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only the seven ease types the game uses; the library's LeanTweenType has many more.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeOutCubic,
    easeInOutCubic,
    easeInSine,
    easeOutSine,
    easeOutElastic
}

/// <summary>
/// Has only three of the library's LTDescr setters (delay, ease, onComplete); there is no looping,
/// repeat or unscaled-time option, so every tween here runs once in scaled time.
/// </summary>
public class LTDescr
{
    public int id;
    public Transform trans;

    // True once the tween is over for any reason: completed (final value applied, set just before onComplete runs),
    // cancelled, or dropped because its target was destroyed. A sequencer waits on this.
    public bool isDone { get; internal set; }

    internal GameObject target;   // null for delayedCall(float, Action)
    internal bool bound;          // bound to a GameObject (even one that was null or destroyed when the tween was made)
    internal float time, delay, passed;
    internal bool started, paused;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action onComplete, init;
    internal Action<float> apply;

    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
}

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    // ---- driver -------------------------------------------------------------------------------------------------

    public static void update()
    {
        if (tweens.Count == 0) return;
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.isDone) continue;                                      // cancelled earlier this frame
            if (d.bound && d.target == null) { remove(d); continue; }    // target destroyed: dropped silently
            if (d.paused) continue;
            float step = dt;
            if (!d.started)
            {
                if (d.delay > 0f)
                {
                    d.delay -= dt;
                    if (d.delay > 1e-6f) continue;
                    step = Math.Max(0f, -d.delay);
                    d.delay = 0f;
                }
                d.started = true;
                d.init?.Invoke();
            }
            d.passed += step;
            float t = d.passed >= d.time - 1e-6f ? 1f : d.passed / d.time;   // tolerate float drift in summed frame times
            d.apply?.Invoke(t >= 1f ? 1f : easeValue(d.ease, t));
            if (t >= 1f)
            {
                remove(d);
                d.onComplete?.Invoke();
            }
        }
    }

    public static void reset() { foreach (LTDescr d in tweens) d.isDone = true; tweens.Clear(); }

    static void remove(LTDescr d) { d.isDone = true; tweens.Remove(d); }

    static LTDescr push(GameObject go, bool bound, Transform trans, float time, Action init, Action<float> apply)
    {
        LTDescr d = new LTDescr { id = ++lastId, target = go, bound = bound, time = time, init = init, apply = apply };
        d.trans = bound && go != null ? (trans ?? go.transform) : null;
        tweens.Add(d);
        return d;
    }

    static LTDescr push(GameObject go, float time, Action init, Action<float> apply) { return push(go, true, null, time, init, apply); }

    static LTDescr push(RectTransform rt, float time, Action init, Action<float> apply)
    {
        return push((object)rt == null ? null : rt.gameObject, true, rt, time, init, apply);
    }

    // ---- calls --------------------------------------------------------------------------------------------------

    public static LTDescr delayedCall(float delayTime, Action callback) { return push(null, false, null, delayTime, null, null).setOnComplete(callback); }
    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback) { return push(gameObject, delayTime, null, null).setOnComplete(callback); }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return push(gameObject, time, () => from = gameObject.transform.localScale, e => gameObject.transform.localScale = lerp(from, to, e));
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return push(rectTrans, time, () => from = rectTrans.localScale, e => rectTrans.localScale = lerp(from, to, e));
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return push(gameObject, time, () => from = gameObject.transform.localScale.x, e =>
        { Vector3 v = gameObject.transform.localScale; gameObject.transform.localScale = new Vector3(lerp(from, to, e), v.y, v.z); });
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return push(gameObject, time, () => from = gameObject.transform.localScale.y, e =>
        { Vector3 v = gameObject.transform.localScale; gameObject.transform.localScale = new Vector3(v.x, lerp(from, to, e), v.z); });
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return push(gameObject, time, () => from = gameObject.transform.position, e => gameObject.transform.position = lerp(from, to, e));
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return push(rectTrans, time, () => from = rectTrans.anchoredPosition3D, e => rectTrans.anchoredPosition3D = lerp(from, to, e));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default(Vector3);
        return push(gameObject, time, () => from = gameObject.transform.localPosition, e => gameObject.transform.localPosition = lerp(from, to, e));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return push(gameObject, time, () => from = gameObject.transform.localPosition.x, e =>
        { Vector3 v = gameObject.transform.localPosition; gameObject.transform.localPosition = new Vector3(lerp(from, to, e), v.y, v.z); });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        float from = 0f;
        return push(gameObject, time, () => from = gameObject.transform.localPosition.y, e =>
        { Vector3 v = gameObject.transform.localPosition; gameObject.transform.localPosition = new Vector3(v.x, lerp(from, to, e), v.z); });
    }

    // Relative rotation by `degrees` about `axis` (the game only turns about z), measured from the rotation at start.
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float degrees, float time)
    {
        Vector3 from = default(Vector3);
        float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
        // The start Euler angles get the normalised axis times the turned degrees added to them.
        // This matches a real rotation about the axis only when the axis lies along x, y or z. A
        // zero-length axis falls back to z.
        Vector3 n = len > 0f ? new Vector3(axis.x / len, axis.y / len, axis.z / len) : new Vector3(0f, 0f, 1f);
        return push(gameObject, time, () => from = gameObject.transform.localEulerAngles, e =>
        { float a = degrees * e; gameObject.transform.localEulerAngles = new Vector3(from.x + n.x * a, from.y + n.y * a, from.z + n.z * a); });
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        float from = 0f, end = to;
        return push(gameObject, time, () => { from = gameObject.transform.localEulerAngles.z; end = closestRot(from, to); }, e =>
        { Vector3 v = gameObject.transform.localEulerAngles; gameObject.transform.localEulerAngles = new Vector3(v.x, v.y, lerp(from, end, e)); });
    }

    public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 from = default(Vector3), end = to;
        return push(gameObject, time, () =>
        {
            from = gameObject.transform.localEulerAngles;
            end = new Vector3(closestRot(from.x, to.x), closestRot(from.y, to.y), closestRot(from.z, to.z));
        }, e => gameObject.transform.localEulerAngles = lerp(from, end, e));
    }

    // color/alpha on a GameObject act on its SpriteRenderer (none: nothing happens, the tween still completes).
    public static LTDescr color(GameObject gameObject, Color to, float time)
    {
        SpriteRenderer sr = null; Color from = default(Color);
        return push(gameObject, time, () => { sr = gameObject.GetComponent<SpriteRenderer>(); if (sr != null) from = sr.color; }, e =>
        { if (sr != null) sr.color = lerp(from, to, e); });
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        SpriteRenderer sr = null; float from = 0f;
        return push(gameObject, time, () => { sr = gameObject.GetComponent<SpriteRenderer>(); if (sr != null) from = sr.color.a; }, e =>
        { if (sr != null) sr.color = withAlpha(sr.color, lerp(from, to, e)); });
    }

    // color on a RectTransform acts on that object's UI Graphic; alpha on every Graphic of it and its children, as LeanTween does.
    public static LTDescr color(RectTransform rectTrans, Color to, float time)
    {
        Graphic g = null; Color from = default(Color);
        return push(rectTrans, time, () => { g = rectTrans.gameObject.GetComponent<Graphic>(); if (g != null) from = g.color; }, e =>
        { if (g != null) g.color = lerp(from, to, e); });
    }

    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        Graphic[] gs = null; float from = 0f;
        return push(rectTrans, time, () =>
        {
            gs = rectTrans.gameObject.GetComponentsInChildren<Graphic>();
            Graphic own = rectTrans.gameObject.GetComponent<Graphic>();
            if (own != null) from = own.color.a; else if (gs != null && gs.Length > 0) from = gs[0].color.a;
        }, e =>
        {
            if (gs == null) return;
            float a = lerp(from, to, e);
            foreach (Graphic g in gs) if (g != null) g.color = withAlpha(g.color, a);
        });
    }

    public static LTDescr alphaText(RectTransform rectTrans, float to, float time)
    {
        Text txt = null; float from = 0f;
        return push(rectTrans, time, () => { txt = rectTrans.gameObject.GetComponent<Text>(); if (txt != null) from = txt.color.a; }, e =>
        { if (txt != null) txt.color = withAlpha(txt.color, lerp(from, to, e)); });
    }

    public static LTDescr textColor(RectTransform rectTrans, Color to, float time)
    {
        Text txt = null; Color from = default(Color);
        return push(rectTrans, time, () => { txt = rectTrans.gameObject.GetComponent<Text>(); if (txt != null) from = txt.color; }, e =>
        { if (txt != null) txt.color = lerp(from, to, e); });
    }

    // ---- control ------------------------------------------------------------------------------------------------

    // Drops every tween and delayedCall bound to the object, without calling onComplete.
    public static void cancel(GameObject gameObject)
    {
        if ((object)gameObject == null) return;
        foreach (LTDescr d in tweens.ToArray()) if (d.bound && ReferenceEquals(d.target, gameObject)) remove(d);
    }

    // Drops the tween with that id (if still live); with callOnComplete its onComplete runs (the final value is not applied).
    public static void cancel(int id, bool callOnComplete)
    {
        LTDescr d = tweens.Find(x => x.id == id);
        if (d == null) return;
        remove(d);
        if (callOnComplete) d.onComplete?.Invoke();
    }

    public static void pause(GameObject gameObject) { setPaused(gameObject, true); }
    public static void resume(GameObject gameObject) { setPaused(gameObject, false); }

    // Pauses only the tweens that exist now; tweens made afterwards run.
    public static void pauseAll() { foreach (LTDescr d in tweens) d.paused = true; }
    public static void resumeAll() { foreach (LTDescr d in tweens) d.paused = false; }

    static void setPaused(GameObject gameObject, bool paused)
    {
        if ((object)gameObject == null) return;
        foreach (LTDescr d in tweens) if (d.bound && ReferenceEquals(d.target, gameObject)) d.paused = paused;
    }

    // ---- maths --------------------------------------------------------------------------------------------------

    static float lerp(float a, float b, float e) { return a + (b - a) * e; }
    static Vector3 lerp(Vector3 a, Vector3 b, float e) { return new Vector3(lerp(a.x, b.x, e), lerp(a.y, b.y, e), lerp(a.z, b.z, e)); }
    static Color lerp(Color a, Color b, float e) { return new Color(lerp(a.r, b.r, e), lerp(a.g, b.g, e), lerp(a.b, b.b, e), lerp(a.a, b.a, e)); }
    static Color withAlpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

    // The end angle nearest `from` that equals `to` modulo 360 (LeanTween's closestRot).
    static float closestRot(float from, float to)
    {
        float d = (to - from) % 360f;
        if (d > 180f) d -= 360f; else if (d < -180f) d += 360f;
        return from + d;
    }

    static float easeValue(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeOutQuad: return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
            case LeanTweenType.easeInOutCubic: if (t < 0.5f) return 4f * t * t * t; else { float u = -2f * t + 2f; return 1f - u * u * u / 2f; }
            case LeanTweenType.easeInSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
            case LeanTweenType.easeOutSine: return MathF.Sin(t * MathF.PI / 2f);
            case LeanTweenType.easeOutElastic:
                if (t <= 0f) return 0f;
                return MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
            default: return t;
        }
    }
}
