// Stand-in for the Unity engine (UnityEngine.SocialPlatforms): src/ only names the namespace in a using directive (a namespace needs one type to exist).
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
