// Stand-in for the Unity engine (UnityEngine.Transform, RectTransform): hierarchy, positions, rotations, scales.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 lpos, lscale = Vector3.one;
        internal Quaternion lrot = Quaternion.identity;

        internal void TakeOver(Transform old)
        {
            lpos = old.lpos; lscale = old.lscale; lrot = old.lrot; _parent = old._parent;
            if (_parent != null) _parent.children[_parent.children.IndexOf(old)] = this;
            foreach (var c in old.children) { c._parent = this; children.Add(c); }
            old.children.Clear();
            old._parent = null;
        }

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            // Only parenting to itself is refused here; Unity also refuses a new parent that is
            // one of this transform's own descendants, while this stub accepts it and forms a
            // loop.
            if (p == this) return;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = wp; rotation = wr; var ps = p == null ? Vector3.one : p.lossyScale; lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z)); }
            if (go.asset && p != null && !p.go.asset) Runtime.MakeLive(go);
            bool now = go.activeInHierarchy;
            if (!was && now) Runtime.Activate(go); else if (was && !now) Runtime.Deactivate(go);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        public int childCount => children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in cur.children) if (c.go.name == part) { next = c; break; }
                // A blank object (a placeholder prefab or scene object) holds the child it is asked for, as the prefab would have.
                if (next == null && cur.go.blank && !cur.go.destroyed) next = Wiring.Blank(part, cur.go, cur.go.asset).tr;
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public Vector3 localPosition { get => lpos; set => lpos = value; }
        public Quaternion localRotation { get => lrot; set => lrot = value; }
        public Vector3 localScale { get => lscale; set => lscale = value; }
        public Vector3 position
        {
            get => _parent == null ? lpos : _parent.TransformPoint(lpos);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? lrot : _parent.rotation * lrot;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? lscale : Vector3.Scale(_parent.lossyScale, lscale);

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = lrot * Vector3.Scale(lscale, p) + lpos;
            return _parent == null ? v : _parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 w)
        {
            var v = _parent == null ? w : _parent.InverseTransformPoint(w);
            v = Quaternion.Inverse(lrot) * (v - lpos);
            return new Vector3(Div(v.x, lscale.x), Div(v.y, lscale.y), Div(v.z, lscale.z));
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f), _sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get => _anchorMin; set => _anchorMin = value; }
        public Vector2 anchorMax { get => _anchorMax; set => _anchorMax = value; }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }
        public Vector2 anchoredPosition
        {
            // Unity measures anchoredPosition from the anchors' reference point, so it equals
            // localPosition only when the anchors sit at the parent's pivot; this stub always
            // takes localPosition's x and y.
            get => new Vector2(lpos.x, lpos.y);
            set => localPosition = new Vector3(value.x, value.y, lpos.z);
        }
        Vector2 ParentSize => _parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
        public Rect rect
        {
            get
            {
                var ps = ParentSize;
                var size = new Vector2(ps.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, ps.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(_sizeDelta, pivot);
            set { var d = value - offsetMin; _sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; _sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize;
            int i = (int)axis;
            var sd = _sizeDelta;
            sd[i] = size - ps[i] * (_anchorMax[i] - _anchorMin[i]);
            _sizeDelta = sd;
        }
        /// <summary>
        /// Unity recomputes cached rects here; the empty body loses nothing in this stub, because
        /// rect is worked out afresh from the parent's size on each read.
        /// </summary>
        public void ForceUpdateRectTransforms() { }
    }
}
