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
        public string path => def == null ? "" : "Assets/Scenes/" + def.name + ".unity";
        public bool isLoaded => def != null && Scenes.active.def == def;
        public bool IsValid() => def != null;
        public int rootCount => UnityEngine.StandIn.Runtime.objects.FindAll(g => g.tr.parent == null).Count;
        public static bool operator ==(Scene a, Scene b) => a.def == b.def;
        public static bool operator !=(Scene a, Scene b) => a.def != b.def;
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

        public static int sceneCount => Scenes.active.def == null ? 0 : 1;
        public static int sceneCountInBuildSettings => Scenes.Count;
        public static Scene GetActiveScene() => Scenes.active;
        public static Scene GetSceneAt(int index) => Scenes.active;
        public static Scene GetSceneByBuildIndex(int index) => new Scene(Scenes.ByIndex(index));
        public static void LoadScene(string sceneName) => Scenes.Request(sceneName, null);
        public static void LoadScene(int sceneBuildIndex) => Scenes.Request(sceneBuildIndex.ToString(), null);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadScene(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Scenes.Request(sceneName, new AsyncOperation());
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Scenes.Request(sceneBuildIndex.ToString(), new AsyncOperation());
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex);
    }
}
