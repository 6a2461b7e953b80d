// Stand-in for the Unity engine (UnityEngine.SceneManagement): SceneManager, Scene, LoadSceneMode, through the host's scene loader.
using System;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly Scenes.Def def;
        internal Scene(Scenes.Def def) { this.def = def; }
        public string name => def?.name;
        public int buildIndex => def?.index ?? -1;
        public bool Equals(Scene o) => def == o.def;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => def?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        internal static void RaiseLoaded(Scene s, LoadSceneMode m)
        {
            if (sceneLoaded == null) return;
            foreach (Action<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                try { h(s, m); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static void ClearListeners() { sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; }

        public static Scene GetActiveScene() => Scenes.active;
        public static void LoadScene(string sceneName) => Scenes.Request(sceneName, null);
        /// <summary>
        /// Unity loads this overload by build index; this stub hands the index to the scene loader
        /// as its decimal text, through the same call that names use.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Scenes.Request(sceneBuildIndex.ToString(), null);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Scenes.Request(sceneBuildIndex.ToString(), new AsyncOperation());
    }
}
