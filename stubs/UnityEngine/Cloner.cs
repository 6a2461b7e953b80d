// Stand-in for the Unity engine (Object.Instantiate): a deep copy of an object, its components and children, with references inside the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal sealed class Cloner
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        readonly List<(Component from, Component to)> pairs = new List<(Component, Component)>();

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null)
            {
                var copy = (Object)memberwise.Invoke(original, null);
                copy.id = ++Object.nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var c = new Cloner();
            var root = c.Copy(src, null);
            foreach (var (from, to) in c.pairs) c.CopyFields(from, to);
            var st = src.tr;
            if (parent != null)
            {
                root.tr._parent = parent;
                parent.children.Add(root.tr);
            }
            if (pos.HasValue) { root.tr.position = pos.Value; root.tr.rotation = rot ?? Quaternion.identity; }
            else if ((parent != null && worldStays) || (parent == null && st._parent != null)) { root.tr.position = st.position; root.tr.rotation = st.rotation; }
            root.name = src.name + "(Clone)";
            if (root.activeInHierarchy) Runtime.Activate(root);
            return c.map[original];
        }

        GameObject Copy(GameObject s, Transform parent)
        {
            var g = new GameObject(s.name, false, s.tr is RectTransform) { active = s.active, tag = s.tag, layer = s.layer, blank = s.blank };
            map[s] = g;
            map[s.tr] = g.tr;
            g.tr.lpos = s.tr.lpos; g.tr.lrot = s.tr.lrot; g.tr.lscale = s.tr.lscale;
            if (s.tr is RectTransform)
                foreach (var f in typeof(RectTransform).GetFields(Inst)) f.SetValue(g.tr, f.GetValue(s.tr));
            if (parent != null) { g.tr._parent = parent; parent.children.Add(g.tr); }
            foreach (var c in s.comps)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var ch in s.tr.children) Copy(ch.go, g.tr);
            return g;
        }

        void CopyFields(Component from, Component to)
        {
            if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
            Type stop = from is Behaviour ? typeof(Behaviour) : typeof(Component);
            CopyObjectFields(from, to, from.GetType(), stop, 0);
        }

        void CopyObjectFields(object from, object to, Type t, Type stop, int depth)
        {
            for (var x = t; x != null && x != stop && x != typeof(object); x = x.BaseType)
                foreach (var f in x.GetFields(Inst))
                {
                    if (f.IsStatic || f.IsLiteral) continue;
                    bool project = f.DeclaringType.Assembly != stubs;
                    if (project && !Wiring.Serialized(f)) continue;
                    if (Copy(f.GetValue(from), f.FieldType, project, depth, out var v)) f.SetValue(to, v);
                }
        }

        static bool Serializable(Type t) =>
            t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        // false: keep the copy's own (fresh) value.
        bool Copy(object v, Type ft, bool project, int depth, out object result)
        {
            result = v;
            if (v == null) return true;
            if (v is Object o) { result = map.TryGetValue(o, out var m) ? m : o; return true; }
            if (v is string || ft.IsValueType && !ft.IsGenericType || v.GetType().IsPrimitive || v.GetType().IsEnum) return true;
            if (v is Delegate) { result = null; return true; }
            var vt = v.GetType();
            if (vt.IsArray && vt.GetArrayRank() != 1) return !project;
            if (vt.IsArray)
            {
                var et = vt.GetElementType();
                var a = (Array)v;
                var n = Array.CreateInstance(et, typeof(Delegate).IsAssignableFrom(et) ? 0 : a.Length);
                for (int i = 0; i < n.Length; i++) { Copy(a.GetValue(i), et, project, depth + 1, out var e); n.SetValue(e, i); }
                result = n;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = vt.GetGenericArguments()[0];
                var n = (IList)Activator.CreateInstance(vt);
                if (!typeof(Delegate).IsAssignableFrom(et))
                    foreach (var e in (IList)v) { Copy(e, et, project, depth + 1, out var ce); n.Add(ce); }
                result = n;
                return true;
            }
            // Nested serializable objects are copied only below depth 8 in this stub, whereas
            // Unity's serializer goes to a depth of 10.
            if (vt.IsClass && Serializable(vt) && depth < 8)
            {
                var n = Activator.CreateInstance(vt, true);
                CopyObjectFields(v, n, vt, null, depth + 1);
                result = n;
                return true;
            }
            // Other objects are not serialized: a project field keeps its fresh value, as does a stand-in's collection.
            return !project && !(v is IEnumerable);
        }
    }
}
