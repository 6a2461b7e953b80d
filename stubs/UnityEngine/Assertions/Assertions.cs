// Stand-in for the Unity engine (UnityEngine.Assertions): src/ only names the namespace in a using directive (a namespace needs one type to exist).
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
