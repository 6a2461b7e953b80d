// Stand-in for Unity's event system (UnityEngine.EventSystems): EventSystem.current, the selected object, pointer data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_current;
        // Set by the host when its steps say the pointer is over a UI element.
        public static bool StandInPointerOverUI;

        // Never null: a scene without one gets one on first access.
        public static EventSystem current
        {
            get
            {
                if (s_current == null) s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_current;
            }
            set => s_current = value;
        }

        GameObject m_Selected;
        public GameObject currentSelectedGameObject => m_Selected;
        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;
        public bool IsPointerOverGameObject() => StandInPointerOverUI;
        // Nothing is drawn, so a raycast hits nothing.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => raycastResults.Clear();

        void Awake() { if (s_current == null) s_current = this; }
    }

    public class BaseEventData
    {
        protected EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult { }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}
