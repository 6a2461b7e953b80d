// Stand-in for the LeanTween engine asset: tweens on GameObjects, advanced each frame by a hidden runner.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static LeanTweenRunner runner;

    /// <summary>
    /// maxSimultaneousTweens is ignored here and tweens are unlimited, whereas LeanTween sizes its
    /// tween pool by it and logs an error when more tweens run at once.
    /// </summary>
    public static void init(int maxSimultaneousTweens) { }

    public static void cancel(GameObject gameObject) { tweens.RemoveAll(t => t.target == gameObject); }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, time, V(to), () => V(gameObject.transform.position), v => gameObject.transform.position = new Vector3(v[0], v[1], v[2]));

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time) =>
        Add(gameObject, time, V(to), () => V(gameObject.transform.localScale), v => gameObject.transform.localScale = new Vector3(v[0], v[1], v[2]));

    public static LTDescr rotateZ(GameObject gameObject, float to, float time) =>
        Add(gameObject, time, new[] { to }, () => new[] { gameObject.transform.eulerAngles.z }, v =>
        {
            Vector3 e = gameObject.transform.eulerAngles;
            gameObject.transform.eulerAngles = new Vector3(e.x, e.y, v[0]);
        });

    public static LTDescr color(GameObject gameObject, Color to, float time) =>
        Add(gameObject, time, C(to), () => C(GetColor(gameObject)), v => SetColor(gameObject, new Color(v[0], v[1], v[2], v[3])));

    public static LTDescr alpha(GameObject gameObject, float to, float time) =>
        Add(gameObject, time, new[] { to }, () => new[] { GetColor(gameObject).a }, v =>
        {
            Color c = GetColor(gameObject);
            c.a = v[0];
            SetColor(gameObject, c);
        });

    static float[] V(Vector3 v) => new[] { v.x, v.y, v.z };
    static float[] C(Color c) => new[] { c.r, c.g, c.b, c.a };

    // The colour of a sprite, else of a UI graphic, on the tweened object.
    // (GetComponents: looks without adding one to a blank object.)
    static Color GetColor(GameObject go)
    {
        SpriteRenderer[] sr = go.GetComponents<SpriteRenderer>();
        if (sr.Length > 0) return sr[0].color;
        Graphic[] g = go.GetComponents<Graphic>();
        return g.Length > 0 ? g[0].color : Color.white;
    }

    static void SetColor(GameObject go, Color c)
    {
        SpriteRenderer[] sr = go.GetComponents<SpriteRenderer>();
        if (sr.Length > 0) { sr[0].color = c; return; }
        Graphic[] g = go.GetComponents<Graphic>();
        if (g.Length > 0) g[0].color = c;
    }

    static LTDescr Add(GameObject target, float time, float[] to, Func<float[]> get, Action<float[]> set)
    {
        if (runner == null)
        {
            GameObject go = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<LeanTweenRunner>();
        }
        LTDescr d = new LTDescr { target = target, time = time, to = to, get = get, set = set };
        tweens.Add(d);
        return d;
    }

    internal static void Update(float dt)
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d)) continue;
            if (d.target == null) { tweens.Remove(d); continue; }
            if (d.Step(dt))
            {
                tweens.Remove(d);
                d.onComplete?.Invoke();
            }
        }
    }
}

// One tween: from its start value to its end value over time, eased, optionally looped.
public class LTDescr
{
    internal GameObject target;
    internal float time, passed;
    internal float[] from, to;
    internal Func<float[]> get;
    internal Action<float[]> set;
    internal Action onComplete;
    Func<float, float> ease = t => t;
    float? fromValue;
    int loops;
    bool pingPong, backwards;

    public LTDescr setEaseOutCubic() { ease = t => 1f - Mathf.Pow(1f - t, 3f); return this; }
    public LTDescr setEaseInQuart() { ease = t => t * t * t * t; return this; }
    public LTDescr setEaseOutQuint() { ease = t => 1f - Mathf.Pow(1f - t, 5f); return this; }
    public LTDescr setEaseInBack() { ease = t => t * t * (2.70158f * t - 1.70158f); return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setLoopPingPong() { pingPong = true; if (loops == 0) loops = -1; return this; }
    public LTDescr setRepeat(int repeat) { loops = repeat; return this; }
    public LTDescr setFrom(float from) { fromValue = from; return this; }

    // Advances by dt seconds and sets the target's value; true once the tween (and its loops) ended.
    internal bool Step(float dt)
    {
        if (from == null)
        {
            from = get();
            if (fromValue.HasValue) from[0] = fromValue.Value;
        }
        passed += dt;
        float t = time <= 0f ? 1f : Mathf.Clamp01(passed / time);
        float e = ease(backwards ? 1f - t : t);
        float[] v = new float[to.Length];
        for (int i = 0; i < v.Length; i++) v[i] = e == 1f ? to[i] : from[i] + (to[i] - from[i]) * e;
        set(v);
        if (t < 1f) return false;
        if (loops < 0 || --loops > 0)
        {
            passed = 0f;
            if (pingPong) backwards = !backwards;
            return false;
        }
        return true;
    }
}

// The hidden object's behaviour: the engine calls its Update every frame.
public class LeanTweenRunner : MonoBehaviour
{
    void Update() { LeanTween.Update(Time.deltaTime); }
}
