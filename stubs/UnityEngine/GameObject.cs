// Stand-in for the Unity engine (UnityEngine.GameObject): components, active state, tags, hierarchy look-ups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool active = true, dontDestroy, blank, asset;
        // A blank object of the loaded scene itself (not a prefab's, nor a copy): in the scene it may be the object of another of the scene's behaviours.
        internal bool sceneBlank;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            this.asset = asset;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            comps.Add(tr);
            if (!asset) Runtime.Register(this);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !asset && ActiveInTree;
        // Active along the parent chain; a prefab asset is active in its own tree but never in the scene.
        internal bool ActiveInTree => active && (tr._parent == null || tr._parent.go.ActiveInTree);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) Runtime.Activate(this);
            else if (was && !now) Runtime.Deactivate(this);
        }

        // Components
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => AddComponent(type, false);
        internal Component AddComponent(Type type, bool wire)
        {
            if (type == typeof(Transform)) return tr;
            if (type == typeof(RectTransform)) return MakeRect();
            // Only m_Type0 of each RequireComponent is added in this stub; Unity also adds the
            // attribute's second and third types.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && !rc.m_Type0.IsAbstract && Find(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            comps.Add(c);
            if (wire) Scenes.WireAdded(c);
            if (!asset && activeInHierarchy) Runtime.ActivateComponent(c);
            return c;
        }
        internal RectTransform MakeRect()
        {
            if (tr is RectTransform r) return r;
            r = new RectTransform();
            r.go = this;
            r.TakeOver(tr);
            comps[comps.IndexOf(tr)] = r;
            tr = r;
            return r;
        }
        internal Component Find(Type t)
        {
            foreach (var c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        internal Component FindOrAdd(Type t)
        {
            var c = Find(t);
            // On a blank object a missing component is made, or taken from the scene, instead of
            // giving null as Unity's GetComponent does; TryGetComponent calls Find, so it never
            // adds one.
            if (c == null && blank && !destroyed)
            {
                // A panel wired to a field is, in the scene, the object of the behaviour that runs it: give that one.
                if (sceneBlank && Scenes.Instance(t) is Component s) return s;
                if (t == typeof(RectTransform)) return MakeRect();
                if (!t.IsAbstract && !t.IsInterface && typeof(Component).IsAssignableFrom(t)) c = AddComponent(t, true);
            }
            return c;
        }
        public T GetComponent<T>() => (T)(object)FindOrAdd(typeof(T));
        public Component GetComponent(Type type) => FindOrAdd(type);
        public bool TryGetComponent<T>(out T component) { component = (T)(object)Find(typeof(T)); return component != null; }
        public T[] GetComponents<T>() => comps.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        internal IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !ActiveInTree) yield break;
            yield return this;
            foreach (var ch in tr.children.ToArray())
                foreach (var g in ch.gameObject.Walk(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type t) => GetComponentInChildren(t, false);
        public Component GetComponentInChildren(Type t, bool includeInactive)
        {
            foreach (var g in Walk(includeInactive)) { var c = g.Find(t); if (c != null) return c; }
            // When no object in the walk holds the type, a blank object adds it to itself, where
            // Unity gives null.
            return blank ? FindOrAdd(t) : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Walk(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type t)
        {
            for (var x = tr; x != null; x = x.parent) { var c = x.gameObject.Find(t); if (c != null) return c; }
            return null;
        }


        // Static look-ups
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains('/'))
            {
                string p = name.TrimStart('/');
                int i = p.IndexOf('/');
                string first = i < 0 ? p : p.Substring(0, i);
                foreach (var g in Runtime.LiveObjects())
                    if (g.tr.parent == null && g.name == first && g.activeInHierarchy)
                    {
                        if (i < 0) return g;
                        var t = g.tr.Find(p.Substring(i + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return Runtime.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

}
