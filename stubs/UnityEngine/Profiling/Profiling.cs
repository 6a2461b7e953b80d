// Stand-in for the Unity engine (UnityEngine.Profiling): src/ only names the namespace in a using directive (a namespace needs one type to exist).
namespace UnityEngine.Profiling { internal static class NamespaceMarker { } }
