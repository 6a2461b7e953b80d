// Stand-in for the Unity engine (the player): scenes, the scene loader that wires inspector fields, frames, input and text output for the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        public static event Action<Object, string> TextShown;
        /// <summary>Raised when a scene's objects are made and wired, before Awake: the scene's name, its behaviours, and the set of objects that start inactive.</summary>
        public static Action<string, IReadOnlyList<MonoBehaviour>, HashSet<GameObject>> SceneWired;
        public static bool QuitRequested { get; internal set; }
        public static Vector3 MousePosition { get => Input.mouse; set => Input.mouse = value; }

        public static void RegisterScene(string name, int buildIndex, params Type[] behaviours) => Scenes.Register(name, buildIndex, behaviours);
        public static void LoadScene(string nameOrIndex) => MainThread.With(() => Scenes.Request(nameOrIndex, null, true));
        public static void RunFrames(int n) => MainThread.With(() => { for (int i = 0; i < n; i++) Runtime.Frame(); });
        public static void RunSeconds(float s) => MainThread.With(() =>
        {
            // Counted in unscaled time, so that a paused game (timeScale 0) still ends the run.
            float end = Time.unscaledTime + s - Time.Step / 2f;
            do Runtime.Frame(); while (Time.unscaledTime < end && !QuitRequested);
        });
        /// <summary>The engine's main-thread context: the host sets it while it calls the game's methods, so that their awaits go on in the frames.</summary>
        public static System.Threading.SynchronizationContext MainThreadContext => MainThread.Context;
        public static void PressKey(KeyCode k) => Input.Press(k);
        /// <summary>Turns the mouse wheel by that many notches (up is positive) for the next frame.</summary>
        public static void TurnWheel(float notches) => Input.TurnWheel(notches);
        public static void RaiseTextShown(Object source, string text) => TextShown?.Invoke(source, text);

        public static GameObject FindObject(string path)
        {
            var live = Runtime.LiveObjects().ToList();
            foreach (var active in new[] { true, false })
                foreach (var g in live)
                    if ((!active || g.activeInHierarchy) && (g.name == path || PathOf(g) == path || PathOf(g).EndsWith("/" + path))) return g;
            return null;
        }
        public static Component FindComponent(Type t) => (Component)Runtime.FindObjects(t, true).FirstOrDefault(o => o is Component);
        public static string PathOf(GameObject go)
        {
            if (go is null) return "";
            var parts = new List<string>();
            for (var t = go.tr; t != null; t = t._parent) parts.Insert(0, t.gameObject.name);
            return string.Join("/", parts);
        }
        public static void Reset()
        {
            Runtime.Reset();
            Scenes.Reset();
            Time.Reset();
            Input.Reset();
            Resources.Reset();
            QuitRequested = false;
        }
        internal static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            Runtime.QuitAll();
        }
    }

    internal static class Scenes
    {
        internal class Def { public string name; public int index; public Type[] types; }
        static readonly List<Def> defs = new List<Def>();
        internal static Scene active = new Scene(null);
        static (Def def, AsyncOperation op, int frame)? pending;
        static Wiring wiring = new Wiring(new List<MonoBehaviour>());
        // A project component added to a blank object gets its inspector fields as the prefab would have held them.
        internal static void WireAdded(Component c) { if (c.GetType().Assembly != typeof(Object).Assembly) wiring.WireBehaviour(c); }
        internal static Component Instance(Type t) => wiring.Instance(t);

        internal static void Register(string name, int index, Type[] types)
        {
            defs.RemoveAll(d => d.name == name || d.index == index);
            defs.Add(new Def { name = name, index = index, types = types });
        }
        internal static Def Get(string nameOrIndex)
        {
            var d = defs.FirstOrDefault(x => x.name == nameOrIndex)
                 ?? defs.FirstOrDefault(x => nameOrIndex.Contains('/') && x.name == nameOrIndex.Substring(nameOrIndex.LastIndexOf('/') + 1).Replace(".unity", ""))
                 ?? (int.TryParse(nameOrIndex, out int i) ? defs.FirstOrDefault(x => x.index == i) : null);
            if (d == null) throw new ArgumentException("Scene '" + nameOrIndex + "' couldn't be loaded because it has not been added to the build settings");
            return d;
        }
        // The game's SceneManager.LoadScene loads at the end of the frame, as in Unity; the host's own load is at once.
        internal static AsyncOperation Request(string nameOrIndex, AsyncOperation op, bool now = false)
        {
            var d = Get(nameOrIndex);
            if (op == null && now && !Runtime.inFrame && !loading) { Load(d); return null; }
            pending = (d, op, Time.frameCount);
            return op;
        }
        internal static void EndFrame()
        {
            if (pending is var (d, op, frame))
            {
                if (op != null && (Time.frameCount <= frame || !op.allowSceneActivation)) return;
                pending = null;
                Load(d);
                op?.Complete();
            }
        }
        internal static void Reset() { active = new Scene(null); pending = null; wiring = new Wiring(new List<MonoBehaviour>()); SceneManager.ClearListeners(); }

        static bool loading;
        internal static void Load(Def d)
        {
            loading = true;
            try { LoadNow(d); } finally { loading = false; }
        }
        static void LoadNow(Def d)
        {
            Runtime.DestroyScene();
            active = new Scene(d);
            var made = new List<MonoBehaviour>();
            var roots = new List<GameObject>();
            foreach (var t in d.types)
            {
                // Blank like the objects it is wired to: a component the scene would have given it is added when asked for.
                var g = new GameObject(t.Name, false, true) { active = false, blank = true, sceneBlank = true };
                roots.Add(g);
                made.Add((MonoBehaviour)g.AddComponent(t));
            }
            wiring = new Wiring(made);
            foreach (var b in made) wiring.WireBehaviour(b);
            // What the scene file itself held beside the scripts' own fields (the objects that panel
            // fields name, panels closed at start): the host gives it here, before Awake.
            var closed = new HashSet<GameObject>();
            Engine.SceneWired?.Invoke(d.name, made, closed);
            foreach (var g in roots) g.active = true;
            foreach (var b in made) if (!b.destroyed && !b.awoken) { b.awoken = true; Runtime.Call(b, "Awake"); }
            // A closed panel has run Awake (its singleton is set) but not OnEnable: opening it does that.
            foreach (var g in closed) g.active = false;
            foreach (var b in made) if (!b.destroyed && b._enabled && !b.enabledState && b.go.activeInHierarchy) Runtime.Enable(b);
            foreach (var g in roots) if (!g.destroyed && g.activeInHierarchy) Runtime.Activate(g);
            SceneManager.RaiseLoaded(active, LoadSceneMode.Single);
            // Objects destroyed in Awake or OnEnable are gone before the first frame.
            Runtime.FlushDestroys();
        }
    }

    // Gives the inspector fields of new scene objects what deserialising the scene would.
    internal sealed class Wiring
    {
        readonly List<MonoBehaviour> scene;
        readonly Dictionary<Type, Component> prefabs = new Dictionary<Type, Component>();
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly stubs = typeof(Object).Assembly;
        internal Wiring(List<MonoBehaviour> scene) { this.scene = scene; }

        internal static bool Serialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        internal static IEnumerable<FieldInfo> Fields(Type t, Type stop)
        {
            for (var x = t; x != null && x != stop && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(Inst)) yield return f;
        }
        internal static bool PlainSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
            && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(Type.EmptyTypes) != null;

        internal void WireBehaviour(Component b) => WireObject(b, b.GetType(), b.go, 0);
        // The scene's instance of a project type (none for the stand-ins' own types).
        internal Component Instance(Type t) => t.Assembly == stubs ? null : scene.FirstOrDefault(s => !s.destroyed && s.GetType() == t) ?? scene.FirstOrDefault(s => !s.destroyed && t.IsInstanceOfType(s));

        void WireObject(object target, Type t, GameObject owner, int depth)
        {
            foreach (var f in Fields(t, typeof(MonoBehaviour)).Where(Serialized).ToList())
            {
                if (f.DeclaringType.Assembly == stubs) continue;
                var ft = f.FieldType;
                object v = f.GetValue(target);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if (v is Object o && !(o is null)) continue;
                    try { f.SetValue(target, Make(ft, f.Name, owner, depth)); }
                    catch (Exception e) { Debug.LogWarning("Scene loader: " + t.Name + "." + f.Name + " left empty: " + (e.InnerException ?? e).Message); }
                }
                // The engine deserialises a string field that the scene left unset as "", not null.
                else if (ft == typeof(string)) { if (v == null) f.SetValue(target, ""); }
                else if (ft.IsArray && ft.GetArrayRank() == 1 && !ft.GetElementType().IsArray)
                {
                    if (v == null) f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    if (v == null) f.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (PlainSerializable(ft) && depth < 3)
                {
                    if (v == null) { v = Activator.CreateInstance(ft, true); f.SetValue(target, v); }
                    WireObject(v, ft, owner, depth + 1);
                }
            }
        }

        internal static GameObject Blank(string name, GameObject parent, bool asset)
        {
            var g = new GameObject(name, asset, true) { blank = true, sceneBlank = parent != null && parent.sceneBlank };
            if (parent != null) { g.tr._parent = parent.tr; parent.tr.children.Add(g.tr); }
            return g;
        }

        object Make(Type ft, string name, GameObject owner, int depth)
        {
            if (ft == typeof(GameObject)) return Blank(name, owner, owner.asset);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                // A prefab holds no link to a scene object; its links to the project's behaviours (a tile's units, a unit's tile) are set at run time.
                if (owner.asset && ft.Assembly != stubs && typeof(MonoBehaviour).IsAssignableFrom(ft)) return null;
                var inScene = Instance(ft);
                if (inScene != null) return inScene;
                if (ft.IsAbstract) return null;
                bool project = ft.Assembly != stubs && typeof(MonoBehaviour).IsAssignableFrom(ft);
                if (project)
                {
                    if (prefabs.TryGetValue(ft, out var p)) return p;
                    if (depth > 2) return null;
                    var pg = Blank(name, null, true);
                    var pc = pg.AddComponent(ft);
                    prefabs[ft] = pc;
                    WireObject(pc, ft, pg, depth + 1);
                    return pc;
                }
                var g = Blank(name, owner, owner.asset);
                return g.GetComponent(ft);
            }
            if (ft.IsAbstract) return null;
            var o = (Object)Activator.CreateInstance(ft, true);
            o.name = name;
            return o;
        }
    }
}
