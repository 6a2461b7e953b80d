// Stand-in for the Unity engine (the player loop): object registry, lifecycle messages, frames, coroutines, Invoke, Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Behaviour> startQueue = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Inv> invokes = new List<Inv>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> timedDestroys = new List<(Object, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static bool inFrame;
        class Inv { public MonoBehaviour owner; public string method; public float at; }

        internal static void Register(GameObject g) => objects.Add(g);
        internal static IEnumerable<GameObject> LiveObjects() { foreach (var g in objects.ToArray()) if (!g.destroyed) yield return g; }
        internal static void MakeLive(GameObject g)
        {
            foreach (var x in g.Walk(true)) if (x.asset) { x.asset = false; Register(x); }
        }
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var g in LiveObjects())
            {
                if (!includeInactive && !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) yield return g;
                foreach (var c in g.comps.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // Messages
        internal static MethodInfo FindMethod(Type t, string name, int nparams)
        {
            var key = (t, name, nparams);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var x = t; x != null && x != typeof(object) && m == null; x = x.BaseType)
                m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == nparams);
            return methods[key] = m;
        }
        internal static object Call(Object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // Lifecycle
        internal static void ActivateComponent(Component c)
        {
            if (!(c is Behaviour b) || c.go.asset || c.destroyed) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b._enabled && !b.enabledState && !b.destroyed && b.go.activeInHierarchy) Enable(b);
        }
        internal static void Enable(Behaviour b)
        {
            b.enabledState = true;
            Call(b, "OnEnable");
            if (!b.started && !b.startQueued) { b.startQueued = true; startQueue.Add(b); }
        }
        internal static void Disable(Behaviour b)
        {
            if (!b.enabledState) return;
            b.enabledState = false;
            Call(b, "OnDisable");
        }
        internal static void Activate(GameObject root)
        {
            if (root.asset) return;
            foreach (var g in root.Walk(false).ToArray())
                foreach (var c in g.comps.ToArray())
                    if (g.activeInHierarchy) ActivateComponent(c);
        }
        internal static void Deactivate(GameObject root)
        {
            if (root.asset) return;
            foreach (var g in root.Walk(true).ToArray())
                foreach (var c in g.comps.ToArray())
                    if (c is Behaviour b)
                    {
                        Disable(b);
                        if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                    }
        }

        // Destroy
        static readonly HashSet<Object> queued = new HashSet<Object>(ReferenceEqualityComparer.Instance);
        internal static void QueueDestroy(Object o) { if (queued.Add(o)) destroyQueue.Add(o); }
        internal static void DestroyLater(Object o, float t) => timedDestroys.Add((o, Time.time + t));
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject g)
            {
                var all = g.Walk(true).ToArray();
                if (!g.asset && g.activeInHierarchy) Deactivate(g);
                foreach (var x in all)
                    foreach (var c in x.comps.ToArray())
                        if (c is Behaviour b && b.awoken && !x.asset && !b.destroyed) { b.awoken = false; Call(b, "OnDestroy"); }
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.comps) { c.destroyed = true; if (c is MonoBehaviour mb) Forget(mb); }
                }
                if (g.tr._parent != null)
                {
                    if (batching) dirtyParents.Add(g.tr._parent); else g.tr._parent.children.Remove(g.tr);
                }
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.go); return; }
                if (c is Behaviour b && !c.go.asset)
                {
                    Disable(b);
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.destroyed = true;
                c.go.comps.RemoveAll(x => ReferenceEquals(x, c));
                if (c is MonoBehaviour mb) Forget(mb);
            }
            else o.destroyed = true;
        }
        static void Forget(MonoBehaviour mb)
        {
            StopCoroutines(mb, x => true);
            invokes.RemoveAll(i => i.owner == (object)mb);
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.go == null || owner.go.asset || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, Routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == (object)owner && !c.done && which(c)) { c.done = true; coroutines.Remove(c); }
        }
        static bool Ready(Coroutine c, bool endPhase)
        {
            if (c.atEndOfFrame) return endPhase;
            if (endPhase) return false;
            if (c.waitFrame >= 0) return Time.frameCount > c.waitFrame;
            if (c.waitTime >= 0f) return Time.time >= c.waitTime;
            if (c.waitFor is Coroutine w) return w.done;
            if (c.waitFor is AsyncOperation op) return op.isDone;
            return true;
        }
        static void Step(Coroutine c)
        {
            c.atEndOfFrame = false; c.waitFrame = -1; c.waitTime = -1f; c.waitFor = null;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object cur = top.Current;
                switch (cur)
                {
                    case null: c.waitFrame = Time.frameCount; return;
                    case WaitForSeconds ws: c.waitTime = Time.time + ws.seconds; return;
                    case WaitForEndOfFrame _: c.atEndOfFrame = true; return;
                    case IEnumerator e: c.stack.Push(e); continue;
                    case Coroutine w: if (w.done) continue; c.waitFor = w; return;
                    case AsyncOperation op: if (op.isDone) continue; c.waitFor = op; return;
                    default: c.waitFrame = Time.frameCount; return;
                }
            }
        }
        static void Finish(Coroutine c) { c.done = true; coroutines.Remove(c); }
        static void RunCoroutines(bool endPhase)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || c.owner.go == null || !c.owner.go.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, endPhase)) Step(c);
            }
        }

        // Invoke
        internal static void AddInvoke(MonoBehaviour owner, string method, float time) =>
            invokes.Add(new Inv { owner = owner, method = method, at = Time.time + time });
        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.at) continue;
                invokes.Remove(i);
                if (i.owner.destroyed) continue;
                if (FindMethod(i.owner.GetType(), i.method, 0) == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.owner, i.method);
            }
        }

        // Frames
        static readonly string[] frameMessages = { "FixedUpdate", "Update", "LateUpdate" };
        static readonly Dictionary<Type, MethodInfo[]> frameMethods = new Dictionary<Type, MethodInfo[]>();
        static MethodInfo[] FrameMethods(Type t)
        {
            if (!frameMethods.TryGetValue(t, out var m))
                frameMethods[t] = m = Array.ConvertAll(frameMessages, n => FindMethod(t, n, 0));
            return m;
        }
        // The started, enabled behaviours of active objects that have a frame message.
        static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            for (int i = 0; i < objects.Count; i++)
            {
                var g = objects[i];
                if (g.destroyed || !g.activeInHierarchy) continue;
                for (int j = 0; j < g.comps.Count; j++)
                    if (g.comps[j] is MonoBehaviour b && b.enabledState && b.started && !b.destroyed && Array.Exists(FrameMethods(b.GetType()), x => x != null)) list.Add(b);
            }
            return list;
        }
        static void Phase(List<MonoBehaviour> list, int i)
        {
            foreach (var b in list)
            {
                b.frameCalls ??= Array.ConvertAll(FrameMethods(b.GetType()), m => m == null ? null : (Action)Delegate.CreateDelegate(typeof(Action), b, m));
                var call = b.frameCalls[i];
                if (call == null || b.destroyed || !b.enabledState || !b.go.activeInHierarchy) continue;
                try { call(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                var list = startQueue.ToArray();
                startQueue.Clear();
                foreach (var b in list)
                {
                    b.startQueued = false;
                    if (b.destroyed || b.started) continue;
                    if (!b.enabledState) continue;
                    b.started = true;
                    Call(b, "Start");
                }
            }
        }
        internal static void Frame()
        {
            // A scene load asked for between frames (by a step's click, which stands for one inside the
            // frame just ended) happens before this frame's updates, as at the end of that frame.
            Scenes.EndFrame();
            inFrame = true;
            try
            {
                MainThread.AwaitReplies();
                Time.BeginFrame();
                Input.BeginFrame();
                foreach (var d in timedDestroys.ToArray()) if (Time.time >= d.at) { timedDestroys.Remove(d); QueueDestroy(d.obj); }
                RunStarts();
                var running = Running();
                // Unity calls FixedUpdate zero or more times per frame, depending on the fixed
                // timestep. Here it runs exactly once per frame, before Update, on the behaviours
                // gathered at the start of the frame.
                Phase(running, 0);
                Phase(running, 1);
                MainThread.Run();
                RunStarts();
                RunCoroutines(false);
                RunInvokes();
                Phase(running, 2);
                RunCoroutines(true);
                FlushDestroys();
            }
            finally { inFrame = false; }
            Input.EndFrame();
            Scenes.EndFrame();
        }
        internal static void Reset()
        {
            foreach (var g in objects.ToArray()) if (g.tr.parent == null) DestroyNow(g);
            objects.Clear(); startQueue.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); queued.Clear(); timedDestroys.Clear();
        }
        static bool batching;
        static readonly HashSet<Transform> dirtyParents = new HashSet<Transform>(ReferenceEqualityComparer.Instance);
        internal static void FlushDestroys()
        {
            batching = true;
            try
            {
                while (destroyQueue.Count > 0)
                {
                    var list = destroyQueue.ToArray();
                    destroyQueue.Clear();
                    queued.Clear();
                    foreach (var o in list) DestroyNow(o);
                }
            }
            finally
            {
                batching = false;
                foreach (var p in dirtyParents) p.children.RemoveAll(c => c.destroyed);
                dirtyParents.Clear();
            }
            Compact();
        }
        internal static void Compact() => objects.RemoveAll(x => x.destroyed);
        internal static void DestroyScene()
        {
            foreach (var g in objects.ToArray()) if (!g.destroyed && g.tr.parent == null && !g.dontDestroy) DestroyNow(g);
            Compact();
            destroyQueue.RemoveAll(o => o.destroyed);
            queued.RemoveWhere(o => o.destroyed);
        }
        internal static void QuitAll()
        {
            foreach (var g in objects.ToArray())
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour b && !b.destroyed && FindMethod(b.GetType(), "OnApplicationQuit", 0) != null) Call(b, "OnApplicationQuit");
        }
    }
}
