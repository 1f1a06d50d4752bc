// Stand-in for UnityEngine.EventSystems: the event system, pointer event data, raycast results and handler interfaces.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;

        public static EventSystem current
        {
            get
            {
                if (!_current) _current = FindObjectOfType<EventSystem>();
                return _current;
            }
            set => _current = value;
        }

        GameObject _selected;

        public GameObject currentSelectedGameObject => _selected;

        protected virtual void OnEnable()
        {
            _current = this;
        }

        /// <summary>
        /// Both overloads here only store the object, and the second ignores its pointer data.
        /// Unity's EventSystem also sends deselect and select events to the old and new objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => _selected = selected;
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => _selected = selected;

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Hits come only from UIScreen here. Unity's EventSystem queries every active
            // raycaster and sorts the results.
            UIScreen.Raycast(eventData.position, raycastResults);
        }
    }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
