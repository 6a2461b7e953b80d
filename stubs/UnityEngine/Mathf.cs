// Stand-in for the Unity engine (UnityEngine.Mathf, Random, AnimationCurve, Keyframe): maths helpers with Unity's results.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = 3.14159274f;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 57.29578f;
        public static readonly float Epsilon = float.Epsilon;
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int v) => Math.Abs(v);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
        public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
        public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
    }

    // Xorshift128, as the engine's Random.
    public static class Random
    {
        static uint x, y, z, w;
        static Random() => InitState(Environment.TickCount);
        public static void InitState(int seed)
        {
            unchecked
            {
                x = (uint)seed;
                y = x * 1812433253u + 1u;
                z = y * 1812433253u + 1u;
                w = z * 1812433253u + 1u;
            }
        }
        static uint Next()
        {
            uint t = x ^ (x << 11);
            x = y; y = z; z = w;
            return w = w ^ (w >> 19) ^ t ^ (t >> 8);
        }
        public static float value => (Next() & 0x7FFFFF) / 8388607f;
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (maxExclusive < minInclusive) return maxExclusive + 1 + (int)(Next() % (uint)(minInclusive - maxExclusive));
            return minInclusive + (int)(Next() % (uint)((long)maxExclusive - minInclusive));
        }
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * (1f - value);
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }


    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] k;
        public AnimationCurve() { k = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { k = (keys ?? new Keyframe[0]).OrderBy(x => x.time).ToArray(); }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>
        /// Unity blends between keys with a Hermite curve shaped by each key's tangents, and keys
        /// made from only a time and value get flat tangents. This stub instead interpolates in a
        /// straight line between the two keys around the time. For a two-key Linear curve both give
        /// the same result: keys (0,0) and (2,10) at time 1 give 5.
        /// </summary>
        public float Evaluate(float time)
        {
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            for (int i = 1; i < k.Length; i++)
                if (time <= k[i].time)
                {
                    var a = k[i - 1]; var b = k[i];
                    float dt = b.time - a.time;
                    return dt <= 0f ? b.value : Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / dt);
                }
            return k[k.Length - 1].value;
        }
    }
}
