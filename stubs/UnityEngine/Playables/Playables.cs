// Stand-in for the Unity engine (UnityEngine.Playables): src/ only names the namespace in a using directive (a namespace needs one type to exist).
namespace UnityEngine.Playables { internal static class NamespaceMarker { } }
