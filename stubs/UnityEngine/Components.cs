// Stand-in for the Unity engine (Renderer, SpriteRenderer, LineRenderer, Camera, AudioSource, Animator, CanvasGroup, Collider2D, Light …): components that keep their values and render nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        Material[] mats;
        public Material material { get => mats != null && mats.Length > 0 ? mats[0] : (material = new Material(Shader.Find("Sprites/Default"))); set => mats = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => mats ?? new[] { material }; set => mats = value; }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
    }
    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] pts = new Vector3[2];
        public int positionCount { get => pts.Length; set => Array.Resize(ref pts, Math.Max(0, value)); }
        public int numPositions { get => positionCount; set => positionCount = value; }
        public void SetPosition(int index, Vector3 p)
        {
            if (index < 0 || index >= pts.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            pts[index] = p;
        }
        public Vector3 GetPosition(int index) => pts[index];
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < Math.Min(positions.Length, pts.Length); i++) pts[i] = positions[i]; }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, pts.Length); Array.Copy(pts, positions, n); return n; }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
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
                var g = new GameObject("Main Camera") { tag = "MainCamera" };
                g.transform.position = new Vector3(0f, 0f, -10f);
                return g.AddComponent<Camera>();
            }
        }
        public static Camera current => main;
        public static Camera[] allCameras => FindObjectsOfType<Camera>();
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public float aspect => (float)pixelWidth / pixelHeight;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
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
        public Vector3 ViewportToWorldPoint(Vector3 p) => ScreenToWorldPoint(ViewportToScreenPoint(p));
        public Ray ScreenPointToRay(Vector3 p) { var w = ScreenToWorldPoint(p); w.z = transform.position.z; return new Ray(w, Vector3.forward); }
        public Ray ViewportPointToRay(Vector3 p) => ScreenPointToRay(ViewportToScreenPoint(p));
        public void Render() { }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing, paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float time { get; set; }
        public bool isPlaying => playing && !paused;
        public void Play() { playing = clip != null; paused = false; time = 0f; }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
        public void Stop() { playing = false; paused = false; time = 0f; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public class RuntimeAnimatorController : Object { }
    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float time;
        public bool IsName(string name) => hash == Animator.StringToHash(name);
        public int shortNameHash => hash;
        public int fullPathHash => hash;
        public float normalizedTime => time;
        public float length => 1f;
    }
    public sealed class Animator : Behaviour
    {
        readonly Dictionary<int, object> pars = new Dictionary<int, object>();
        int state;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public bool keepAnimatorStateOnDisable { get; set; }
        public bool applyRootMotion { get; set; }
        public string lastPlayed { get; private set; }
        public static int StringToHash(string name) { unchecked { int h = 17; foreach (char c in name ?? "") h = h * 31 + c; return h; } }
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime) { lastPlayed = stateName; state = StringToHash(stateName); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) => state = stateNameHash;
        public void SetTrigger(string name) => pars[StringToHash(name)] = true;
        public void SetTrigger(int id) => pars[id] = true;
        public void ResetTrigger(string name) => pars.Remove(StringToHash(name));
        public void SetBool(string name, bool v) => pars[StringToHash(name)] = v;
        public bool GetBool(string name) => pars.TryGetValue(StringToHash(name), out var v) && v is bool b && b;
        public void SetInteger(string name, int v) => pars[StringToHash(name)] = v;
        public int GetInteger(string name) => pars.TryGetValue(StringToHash(name), out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float v) => pars[StringToHash(name)] = v;
        public float GetFloat(string name) => pars.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { hash = state, time = 1f };
        public void Rebind() { }
        public void Update(float deltaTime) { }
    }

    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string animation) { isPlaying = true; return true; }
        public void Stop() => isPlaying = false;
        public void Stop(string name) => isPlaying = false;
        public bool IsPlaying(string name) => isPlaying;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component
    {
        public bool cull { get; set; }
        public void SetAlpha(float a) { }
        public float GetAlpha() => 1f;
        public void SetColor(Color c) { }
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2 }
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}
