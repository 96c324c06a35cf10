// Stand-in for the LeanTween tweening library: real tweens over engine time.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public enum LeanTweenType
{
    notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
    easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
    easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
    easeInCirc, easeOutCirc, easeInOutCirc, easeInBounce, easeOutBounce, easeInOutBounce,
    easeInBack, easeOutBack, easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic,
    punch, once, clamp, pingPong, animationCurve
}

public static class LeanTween
{
    private static readonly List<LTDescr> s_Tweens = new List<LTDescr>();
    private static LeanTweenRunner s_Runner;
    private static int s_NextId;

    static LeanTween()
    {
        EngineLoop.OnReset += () =>
        {
            foreach (var t in s_Tweens) t.m_Removed = true;
            s_Tweens.Clear();
            s_Runner = null;
        };
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(go, time, () => from = go.transform.position, k => go.transform.position = L(from, to, k));
    }

    public static LTDescr move(RectTransform rt, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(rt.gameObject, time, () => from = rt.anchoredPosition3D, k => rt.anchoredPosition3D = L(from, to, k));
    }

    // A bezier path: groups of 4 points (start, control 1, control 2, end), walked at even speed.
    public static LTDescr move(GameObject go, Vector3[] path, float time)
    {
        var pts = SamplePath(path);
        var lengths = new float[pts.Count];
        for (int i = 1; i < pts.Count; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
        LTDescr d = null;
        d = Add(go, time, null, k =>
        {
            var p = PathPoint(pts, lengths, k);
            go.transform.position = p;
            if (d.m_OrientToPath)
            {
                var dir = k < 1f ? PathPoint(pts, lengths, k + 0.001f) - p : p - PathPoint(pts, lengths, 0.999f);
                if (dir.sqrMagnitude > 1e-10f) go.transform.rotation = Quaternion.LookRotation(dir);
            }
        });
        return d;
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero;
        return Add(go, time, () => from = go.transform.localPosition, k => go.transform.localPosition = L(from, to, k));
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        float from = 0f;
        return Add(go, time, () => from = go.transform.localPosition.x, k =>
        {
            var p = go.transform.localPosition;
            p.x = L(from, to, k);
            go.transform.localPosition = p;
        });
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        float from = 0f;
        return Add(go, time, () => from = go.transform.localPosition.y, k =>
        {
            var p = go.transform.localPosition;
            p.y = L(from, to, k);
            go.transform.localPosition = p;
        });
    }

    // Rotations take the shorter way round on each euler component.
    public static LTDescr rotateLocal(GameObject go, Vector3 to, float time)
    {
        Vector3 from = Vector3.zero, end = to;
        return Add(go, time, () =>
        {
            from = go.transform.localEulerAngles;
            end = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
        }, k => go.transform.localEulerAngles = L(from, end, k));
    }

    public static LTDescr rotateY(GameObject go, float to, float time) { return RotateAxis(go, 1, to, time); }
    public static LTDescr rotateZ(GameObject go, float to, float time) { return RotateAxis(go, 2, to, time); }

    private static LTDescr RotateAxis(GameObject go, int axis, float to, float time)
    {
        float from = 0f, end = to;
        return Add(go, time, () =>
        {
            from = go.transform.localEulerAngles[axis];
            end = from + Mathf.DeltaAngle(from, to);
        }, k =>
        {
            var e = go.transform.localEulerAngles;
            e[axis] = L(from, end, k);
            go.transform.localEulerAngles = e;
        });
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        Vector3 from = Vector3.one;
        return Add(go, time, () => from = go.transform.localScale, k => go.transform.localScale = L(from, to, k));
    }

    public static LTDescr scaleX(GameObject go, float to, float time)
    {
        float from = 1f;
        return Add(go, time, () => from = go.transform.localScale.x, k =>
        {
            var s = go.transform.localScale;
            s.x = L(from, to, k);
            go.transform.localScale = s;
        });
    }

    public static LTDescr scaleY(GameObject go, float to, float time)
    {
        float from = 1f;
        return Add(go, time, () => from = go.transform.localScale.y, k =>
        {
            var s = go.transform.localScale;
            s.y = L(from, to, k);
            go.transform.localScale = s;
        });
    }

    public static LTDescr alpha(RectTransform rt, float to, float time) { return alpha(rt.gameObject, to, time); }

    public static LTDescr alpha(GameObject go, float to, float time)
    {
        List<IColorTarget> targets = null;
        var from = new List<float>();
        return Add(go, time, () =>
        {
            targets = ColorTargets(go);
            foreach (var c in targets) from.Add(c.TargetColor.a);
        }, k =>
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if ((targets[i] as Object) == null) continue;
                var c = targets[i].TargetColor;
                c.a = L(from[i], to, k);
                targets[i].TargetColor = c;
            }
        });
    }

    public static LTDescr color(GameObject go, Color to, float time)
    {
        List<IColorTarget> targets = null;
        var from = new List<Color>();
        return Add(go, time, () =>
        {
            targets = ColorTargets(go);
            foreach (var c in targets) from.Add(c.TargetColor);
        }, k =>
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if ((targets[i] as Object) == null) continue;
                var f = from[i];
                targets[i].TargetColor = new Color(L(f.r, to.r, k), L(f.g, to.g, k), L(f.b, to.b, k), L(f.a, to.a, k));
            }
        });
    }

    /// <summary>
    /// This overload applies nothing, and LTDescr here has no setOnUpdate to take a handler, so the
    /// tween only lasts for its time and then calls its onComplete. In LeanTween the values run
    /// from from to to and go to the handler that setOnUpdate gives.
    /// </summary>
    public static LTDescr value(GameObject go, float from, float to, float time) { return Add(go, time, null, k => { }); }

    public static LTDescr value(GameObject go, Action<float> onUpdate, float from, float to, float time)
    {
        return Add(go, time, null, k => onUpdate(L(from, to, k)));
    }

    public static LTDescr value(GameObject go, Action<Vector3> onUpdate, Vector3 from, Vector3 to, float time)
    {
        return Add(go, time, null, k => onUpdate(L(from, to, k)));
    }

    public static LTDescr delayedCall(float delay, Action callback)
    {
        var d = Add(null, delay, null, k => { });
        d.onComplete = callback;
        return d;
    }

    public static void cancel(GameObject go)
    {
        foreach (var t in s_Tweens.ToArray()) if (!ReferenceEquals(go, null) && ReferenceEquals(t.m_Target, go)) Remove(t);
    }

    public static bool isTweening(GameObject go)
    {
        foreach (var t in s_Tweens) if (!ReferenceEquals(go, null) && ReferenceEquals(t.m_Target, go)) return true;
        return false;
    }

    public static void pause(GameObject go) { SetPaused(t => ReferenceEquals(t.m_Target, go), true); }
    public static void resume(GameObject go) { SetPaused(t => ReferenceEquals(t.m_Target, go), false); }
    public static void pause(int uniqueId) { SetPaused(t => t.uniqueId == uniqueId, true); }
    public static void resume(int uniqueId) { SetPaused(t => t.uniqueId == uniqueId, false); }

    private static void SetPaused(Predicate<LTDescr> match, bool paused)
    {
        foreach (var t in s_Tweens) if (match(t)) t.m_Paused = paused;
    }

    private static LTDescr Add(GameObject go, float time, Action init, Action<float> apply)
    {
        if (s_Runner == null)
        {
            var host = new GameObject("~LeanTween");
            Object.DontDestroyOnLoad(host);
            s_Runner = host.AddComponent<LeanTweenRunner>();
        }
        // Ids here count up from 1, one for each new tween. LeanTween's uniqueId instead packs a
        // slot index together with a counter for how often that slot has been reused.
        var d = new LTDescr(++s_NextId, go, time, init, apply);
        s_Tweens.Add(d);
        return d;
    }

    private static void Remove(LTDescr t)
    {
        t.m_Removed = true;
        s_Tweens.Remove(t);
    }

    internal static void Tick()
    {
        foreach (var t in s_Tweens.ToArray())
        {
            if (t.m_Removed) continue;
            if (t.m_HasTarget && t.m_Target == null) { Remove(t); continue; }
            if (t.m_Paused) continue;
            try
            {
                if (t.Advance(t.m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime))
                {
                    Remove(t);
                    t.onComplete?.Invoke();
                    t.m_OnCompleteParam?.Invoke(t.m_Param);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Remove(t);
            }
        }
    }

    private static List<IColorTarget> ColorTargets(GameObject go)
    {
        var list = new List<IColorTarget>();
        foreach (var c in go.GetComponentsInChildren<Component>(true)) if (c is IColorTarget t) list.Add(t);
        return list;
    }

    // Exact at the ends, so a finished tween lands on its target value.
    private static float L(float a, float b, float k) { return k == 1f ? b : k == 0f ? a : a + (b - a) * k; }
    private static Vector3 L(Vector3 a, Vector3 b, float k) { return new Vector3(L(a.x, b.x, k), L(a.y, b.y, k), L(a.z, b.z, k)); }

    private static List<Vector3> SamplePath(Vector3[] path)
    {
        var pts = new List<Vector3>();
        if (path == null || path.Length == 0) return pts;
        pts.Add(path[0]);
        for (int s = 0; s + 3 < path.Length; s += 4)
        {
            Vector3 a = path[s], b = path[s + 1], c = path[s + 2], e = path[s + 3];
            if (pts[pts.Count - 1] != a) pts.Add(a);
            for (int i = 1; i <= 24; i++)
            {
                float u = i / 24f, v = 1f - u;
                pts.Add(v * v * v * a + 3f * v * v * u * b + 3f * v * u * u * c + u * u * u * e);
            }
        }
        if (path.Length % 4 != 0) pts.Add(path[path.Length - 1]);
        return pts;
    }

    private static Vector3 PathPoint(List<Vector3> pts, float[] lengths, float k)
    {
        if (pts.Count == 0) return Vector3.zero;
        int last = pts.Count - 1;
        float total = lengths[last];
        if (k >= 1f || total <= 0f) return k <= 0f ? pts[0] : pts[last];
        if (k <= 0f) return pts[0];
        float dist = k * total;
        int i = 1;
        while (i < last && lengths[i] < dist) i++;
        float seg = lengths[i] - lengths[i - 1];
        return seg <= 0f ? pts[i] : Vector3.LerpUnclamped(pts[i - 1], pts[i], (dist - lengths[i - 1]) / seg);
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float pi = (float)Math.PI;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return Out(t, 2);
            case LeanTweenType.easeInOutQuad: return InOut(t, 2);
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return Out(t, 3);
            case LeanTweenType.easeInOutCubic: return InOut(t, 3);
            case LeanTweenType.easeInQuart: return Pow(t, 4);
            case LeanTweenType.easeOutQuart: return Out(t, 4);
            case LeanTweenType.easeInOutQuart: return InOut(t, 4);
            case LeanTweenType.easeInQuint: return Pow(t, 5);
            case LeanTweenType.easeOutQuint: return Out(t, 5);
            case LeanTweenType.easeInOutQuint: return InOut(t, 5);
            case LeanTweenType.easeInSine: return 1f - (float)Math.Cos(t * pi / 2f);
            case LeanTweenType.easeOutSine: return (float)Math.Sin(t * pi / 2f);
            case LeanTweenType.easeInOutSine: return -((float)Math.Cos(pi * t) - 1f) / 2f;
            case LeanTweenType.easeInExpo: return t <= 0f ? 0f : Pow(2f, 10f * t - 10f);
            case LeanTweenType.easeOutExpo: return t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
            case LeanTweenType.easeInCirc: return 1f - Sqrt(1f - t * t);
            case LeanTweenType.easeOutCirc: return Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f ? (1f - Sqrt(1f - 4f * t * t)) / 2f : (Sqrt(1f - Pow(-2f * t + 2f, 2)) + 1f) / 2f;
            case LeanTweenType.easeInBounce: return 1f - BounceOut(1f - t);
            case LeanTweenType.easeOutBounce: return BounceOut(t);
            case LeanTweenType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case LeanTweenType.easeInBack: return 2.70158f * t * t * t - 1.70158f * t * t;
            case LeanTweenType.easeOutBack: return 1f + 2.70158f * Pow(t - 1f, 3) + 1.70158f * Pow(t - 1f, 2);
            case LeanTweenType.easeInOutBack:
            {
                const float c = 1.70158f * 1.525f;
                return t < 0.5f
                    ? Pow(2f * t, 2) * ((c + 1f) * 2f * t - c) / 2f
                    : (Pow(2f * t - 2f, 2) * ((c + 1f) * (2f * t - 2f) + c) + 2f) / 2f;
            }
            case LeanTweenType.easeInElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return -Pow(2f, 10f * t - 10f) * (float)Math.Sin((10f * t - 10.75f) * (2f * pi / 3f));
            case LeanTweenType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                return Pow(2f, -10f * t) * (float)Math.Sin((10f * t - 0.75f) * (2f * pi / 3f)) + 1f;
            case LeanTweenType.easeInOutElastic:
            {
                if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                float s = (float)Math.Sin((20f * t - 11.125f) * (2f * pi / 4.5f));
                return t < 0.5f ? -(Pow(2f, 20f * t - 10f) * s) / 2f : Pow(2f, -20f * t + 10f) * s / 2f + 1f;
            }
            // The other types (notUsed, punch, once, clamp, pingPong, animationCurve) run linearly
            // in this stub. In LeanTween, punch follows its own shaking curve.
            default: return t;
        }
    }

    private static float Pow(float x, float p) { return (float)Math.Pow(x, p); }
    private static float Sqrt(float x) { return (float)Math.Sqrt(Math.Max(0f, x)); }
    private static float Out(float t, int p) { return 1f - Pow(1f - t, p); }
    private static float InOut(float t, int p) { return t < 0.5f ? Pow(2f, p - 1) * Pow(t, p) : 1f - Pow(-2f * t + 2f, p) / 2f; }

    private static float BounceOut(float t)
    {
        const float n = 7.5625f, d = 2.75f;
        if (t < 1f / d) return n * t * t;
        if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
        if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
        t -= 2.625f / d;
        return n * t * t + 0.984375f;
    }
}

public class LTDescr
{
    public Action onComplete;
    internal Action<object> m_OnCompleteParam;
    internal object m_Param;
    internal readonly GameObject m_Target;
    internal readonly bool m_HasTarget;
    internal bool m_Paused, m_Removed, m_IgnoreTimeScale, m_OrientToPath;
    private readonly float m_Time;
    private readonly Action m_Init;
    private readonly Action<float> m_Apply;
    private LeanTweenType m_Ease = LeanTweenType.linear;
    private float m_Delay, m_Passed;
    private bool m_Started, m_PingPong, m_Reverse;
    private int m_Loops, m_LegsDone;

    internal LTDescr(int id, GameObject target, float time, Action init, Action<float> apply)
    {
        uniqueId = id;
        m_Target = target;
        m_HasTarget = !ReferenceEquals(target, null);
        m_Time = Math.Max(0f, time);
        m_Init = init;
        m_Apply = apply;
    }

    public int uniqueId { get; private set; }

    public LTDescr setEase(LeanTweenType ease) { m_Ease = ease; return this; }
    public LTDescr setDelay(float delay) { m_Delay = delay; return this; }
    public LTDescr setIgnoreTimeScale(bool ignore) { m_IgnoreTimeScale = ignore; return this; }
    public LTDescr setOrientToPath(bool orient) { m_OrientToPath = orient; return this; }
    public LTDescr setOnComplete(Action callback) { onComplete = callback; return this; }
    public LTDescr setOnComplete(Action<object> callback) { m_OnCompleteParam = callback; return this; }
    public LTDescr setOnCompleteParam(object param) { m_Param = param; return this; }

    // Number of passes (a ping-pong leg counts as one pass); -1 repeats forever.
    public LTDescr setRepeat(int repeat) { m_Loops = repeat; return this; }

    // Forever, or keeps a pass count already given by setRepeat.
    public LTDescr setLoopPingPong() { m_PingPong = true; if (m_Loops == 0) m_Loops = -1; return this; }

    // The given number of round trips (there and back); a negative count repeats forever.
    public LTDescr setLoopPingPong(int loops) { m_PingPong = true; m_Loops = loops < 0 ? -1 : loops * 2; return this; }

    // Moves the tween on by dt seconds; returns true once it has finished (final value applied).
    internal bool Advance(float dt)
    {
        if (!m_Started)
        {
            m_Delay -= dt;
            if (m_Delay > 1e-5f) return false;
            dt = -m_Delay;
            m_Started = true;
            m_Init?.Invoke();
        }
        m_Passed += dt;
        while (true)
        {
            if (m_Passed < m_Time - 1e-5f)
            {
                float r = m_Passed / m_Time;
                m_Apply(LeanTween.Ease(m_Ease, m_Reverse ? 1f - r : r));
                return false;
            }
            m_Apply(m_Reverse ? 0f : 1f);
            m_LegsDone++;
            if (m_Loops >= 0 && m_LegsDone >= Math.Max(1, m_Loops)) return true;
            if (m_PingPong) m_Reverse = !m_Reverse;
            if (m_Time <= 1e-5f)
            {
                m_Passed = 0f;
                return false;
            }
            m_Passed -= m_Time;
        }
    }
}

internal sealed class LeanTweenRunner : MonoBehaviour
{
    private void Update() { LeanTween.Tick(); }
}
