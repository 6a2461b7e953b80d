// Stand-in for the Unity engine (Renderer, SpriteRenderer, LineRenderer, Plane, Ray, Camera, AudioSource, Animator): components that keep their values and render nothing.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        Material mat;
        public Material material { get => mat ??= new Material(Shader.Find("Sprites/Default")); set => mat = value; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }
    public sealed class LineRenderer : Renderer
    {
        Vector3[] pts = new Vector3[2];
        public int positionCount { get => pts.Length; set => Array.Resize(ref pts, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 p)
        {
            if (index < 0 || index >= pts.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            pts[index] = p;
        }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < Math.Min(positions.Length, pts.Length); i++) pts[i] = positions[i]; }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, pts.Length); Array.Copy(pts, positions, n); return n; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1f;
        public bool loop { get; set; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal), ndot = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    // A camera looking down +z; orthographic maths: the screen centre is the camera's x/y, orthographicSize is half the screen height in world units.
    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                var all = FindObjectsOfType<Camera>();
                foreach (var c in all) if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                // Scene files are not read, so no camera carries the tag: the scene's first camera stands for the main one.
                foreach (var c in all) if (c.enabled) return c;
                // With no enabled camera at all, this stub makes a tagged one at z -10 and returns
                // it, where Unity's Camera.main gives null; the loop above also returns an enabled
                // untagged camera, which Unity would not.
                var g = new GameObject("Main Camera") { tag = "MainCamera" };
                g.transform.position = new Vector3(0f, 0f, -10f);
                return g.AddComponent<Camera>();
            }
        }
        public float orthographicSize { get; set; } = 5f;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float UnitsPerPixel => orthographicSize * 2f / pixelHeight;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3((w.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (w.y - c.y) / UnitsPerPixel + pixelHeight / 2f, w.z - c.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth, p.y * pixelHeight, p.z);
        public Vector3 WorldToViewportPoint(Vector3 w) => ScreenToViewportPoint(WorldToScreenPoint(w));
        public Ray ScreenPointToRay(Vector3 p) { var w = ScreenToWorldPoint(p); w.z = transform.position.z; return new Ray(w, Vector3.forward); }
        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(ViewportToScreenPoint(p));
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => playing && !paused;
        public void Play() { playing = clip != null; paused = false; }
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
        public void Stop() { playing = false; paused = false; }
        /// <summary>
        /// PlayOneShot ignores its clip and changes no state in this stub, while Unity plays the
        /// clip once on this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public sealed class Animator : Behaviour
    {
        public bool keepAnimatorStateOnDisable { get; set; }
        /// <summary>
        /// Play ignores the state name in this stub, while Unity's Animator switches to that state.
        /// </summary>
        public void Play(string stateName) { }
    }
}
