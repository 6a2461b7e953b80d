// Stand-in for the Unity engine (Resources, Physics2D, Collider2D, ScreenCapture, JsonUtility, RectTransformUtility): blank assets, no physics hits, JSON of serialized fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        internal static void Reset() => cache.Clear();
        static string Leaf(string path) => path.Substring(path.LastIndexOf('/') + 1);

        public static Object Load(string path) => Load(path, typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Unity returns null when no asset exists at the path. This stub instead makes a blank
        /// object named after the part of the path after its last slash. Later loads of the same
        /// path and type give that object back until it is destroyed.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var o) && !o.destroyed) return o;
            return cache[(path, type)] = Blank(Leaf(path), type);
        }
        internal static Object Blank(string name, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return Wiring.Blank(name, null, true);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var g = Wiring.Blank(name, null, true);
                return g.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
        /// <summary>
        /// Unity unloads unused assets in the background and completes later. Here nothing is
        /// unloaded, and the operation is done before it is returned.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class Collider2D : Behaviour
    {
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public static class Physics2D
    {
        // No shapes are rebuilt: a collider counts as the point at its object's position (a circle collider as its circle).
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && Vector2.Distance(c.transform.position, point) <= radius + (c is CircleCollider2D cc ? cc.radius : 0f)).ToArray();
    }

    public static class ScreenCapture
    {
        /// <summary>
        /// Unity writes the rendered frame, scaled up by superSize. This stub ignores superSize and
        /// writes the bytes from Png.Blank at Screen.width by Screen.height.
        /// </summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            try
            {
                var dir = Path.GetDirectoryName(filename);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) { Debug.LogError("Failed to store screen shot (" + filename + ")"); return; }
                File.WriteAllBytes(filename, Png.Blank(Screen.width, Screen.height));
            }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public static class RectTransformUtility
    {
        // Screen-space overlay: world units are screen pixels.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        /// <summary>
        /// The camera is ignored here, so every rect is treated as if on a screen-space overlay
        /// canvas; Unity projects the point through the camera when one is given.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            Vector2 local = rect.InverseTransformPoint(screenPoint);
            return rect.rect.Contains(local);
        }
        /// <summary>
        /// This always returns true here; Unity returns false when the screen point cannot be
        /// projected onto the rectangle's plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }

    // Public fields and [SerializeField] private fields, as the engine's JsonUtility; no properties.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions opts = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { Fields } }
        };
        static void Fields(JsonTypeInfo ti)
        {
            if (ti.Kind != JsonTypeInfoKind.Object) return;
            ti.Properties.Clear();
            // Base class fields first, each class in declaration order.
            foreach (var f in Wiring.Fields(ti.Type, null).Where(Wiring.Serialized).GroupBy(f => f.DeclaringType).Reverse().SelectMany(g => g))
            {
                var p = ti.CreateJsonPropertyInfo(f.FieldType, f.Name);
                var fi = f;
                p.Get = o => fi.GetValue(o);
                p.Set = (o, v) => fi.SetValue(o, v);
                ti.Properties.Add(p);
            }
        }
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? new JsonSerializerOptions(opts) { WriteIndented = true } : opts);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, opts);
    }
}
