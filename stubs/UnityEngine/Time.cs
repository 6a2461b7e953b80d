// Stand-in for the Unity engine (UnityEngine.Time): a fixed 1/30 s per frame, scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 1f / 30f;
        static float _timeScale = 1f;
        public static float timeScale { get => _timeScale; set => _timeScale = value < 0f ? 0f : value; }
        public static float deltaTime { get; private set; } = Step;
        public static float unscaledDeltaTime => Step;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// In Unity this is wall-clock time, but in this stub it advances only by the fixed step at
        /// each frame, so it stands still within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            deltaTime = Step * _timeScale;
            time += deltaTime;
            unscaledTime += Step;
        }
        internal static void Reset() { time = 0f; unscaledTime = 0f; frameCount = 0; _timeScale = 1f; deltaTime = Step; }
    }
}
