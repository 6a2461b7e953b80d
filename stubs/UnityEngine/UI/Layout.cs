// Stand-in for Unity UI layout (UnityEngine.UI.LayoutRebuilder, ContentSizeFitter) and UnityEngine.Canvas: nothing is laid out or drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class ContentSizeFitter : UIBehaviour { }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}
