// Stand-in for the Unity engine (UnityEngine.Rendering): src/ only names the namespace in a using directive (a namespace needs one type to exist).
namespace UnityEngine.Rendering { internal static class NamespaceMarker { } }
