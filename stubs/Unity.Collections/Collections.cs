// Stand-in for the Unity engine (Unity.Collections): src/ only names the namespace in a using directive (a namespace needs one type to exist).
namespace Unity.Collections { internal static class NamespaceMarker { } }
