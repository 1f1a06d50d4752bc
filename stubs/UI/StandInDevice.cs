// Stand-in for the player's keyboard and pointer: the host presses keys, clicks, drags and types through it.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class StandInDevice
    {
        const int DragSteps = 4;
        static readonly List<KeyCode> _pressed = new List<KeyCode>();
        static GameObject _hovered;

        public static void PressKey(KeyCode key) => _pressed.Add(key);

        internal static void BeginFrame()
        {
            Input.NextFrame(_pressed);
            _pressed.Clear();
            InControl.InputManager.Update();
        }

        internal static void EndFrame() => UIScreen.Apply();

        public static void Click(GameObject target)
        {
            PointerEventData ped = Press(target);
            Send<IPointerUpHandler>(ped.pointerPress, ped, (h, e) => h.OnPointerUp(e));
            GameObject click = Handler<IPointerClickHandler>(target);
            if (click && ped.eligibleForClick) Send<IPointerClickHandler>(click, ped, (h, e) => h.OnPointerClick(e));
        }

        public static void Drag(GameObject from, GameObject to)
        {
            PointerEventData ped = Press(from);
            // Dragging starts at once here, with no OnInitializePotentialDrag on press and no
            // drag-threshold check; Unity's input module begins a drag only after the pointer
            // moves past the event system's threshold.
            GameObject drag = Handler<IDragHandler>(from) ?? Handler<IBeginDragHandler>(from);
            ped.pointerDrag = drag;
            ped.eligibleForClick = false;
            Vector2 dropPoint = ped.position;
            if (drag)
            {
                ped.dragging = true;
                Send<IBeginDragHandler>(drag, ped, (h, e) => h.OnBeginDrag(e));
                UIScreen.Apply();
                Vector2 startPoint = ped.position;
                dropPoint = UIScreen.ScreenPoint(to);
                for (int i = 1; i <= DragSteps; i++)
                {
                    float k = (float)i / DragSteps;
                    MoveTo(ped, new Vector2(startPoint.x + (dropPoint.x - startPoint.x) * k, startPoint.y + (dropPoint.y - startPoint.y) * k));
                    Send<IDragHandler>(drag, ped, (h, e) => h.OnDrag(e));
                }
            }
            Send<IPointerUpHandler>(ped.pointerPress, ped, (h, e) => h.OnPointerUp(e));
            if (!drag) return;
            var under = new List<RaycastResult>();
            UIScreen.Raycast(dropPoint, under);
            List<GameObject> candidates = under.ConvertAll(r => r.gameObject);
            // Unity's input module sends the drop only to the topmost hit and its parents; here
            // each hit is tried in order and then the target itself, so a drop handler on it is
            // reached even when nothing over it is hit.
            candidates.Add(to);
            foreach (GameObject go in candidates)
            {
                GameObject drop = Handler<IDropHandler>(go);
                if (!drop) continue;
                Send<IDropHandler>(drop, ped, (h, e) => h.OnDrop(e));
                break;
            }
            ped.dragging = false;
            Send<IEndDragHandler>(drag, ped, (h, e) => h.OnEndDrag(e));
            UIScreen.Apply();
        }

        // Text typed into an InputField (focus, new text, end of edit); on a TMP_Dropdown it picks the option with that text.
        public static void Type(GameObject target, string text)
        {
            InputField field = target.GetComponent<InputField>();
            if (!field) field = target.GetComponentInChildren<InputField>();
            if (field)
            {
                field.ActivateInputField();
                if (!field.isFocused) return;
                field.text = text;
                field.DeactivateInputField();
                return;
            }
            TMPro.TMP_Dropdown dropdown = target.GetComponent<TMPro.TMP_Dropdown>();
            if (dropdown && dropdown.IsActive() && dropdown.IsInteractable())
            {
                int index = dropdown.options.FindIndex(o => o.text == text);
                if (index >= 0) dropdown.value = index;
            }
        }

        // Pointer moved onto the target's screen point and pressed, as Unity's input module does on a press.
        static PointerEventData Press(GameObject target)
        {
            UIScreen.Apply();
            var ped = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            MoveTo(ped, UIScreen.ScreenPoint(target));
            // The press goes straight to the target without a raycast at its screen point, so an
            // object covered by other UI still gets it; Unity's input module presses whatever its
            // raycast hits.
            ped.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = ped.position };
            Hover(target, ped);
            ped.pressPosition = ped.position;
            ped.pointerPressRaycast = ped.pointerCurrentRaycast;
            ped.eligibleForClick = true;
            EventSystem es = EventSystem.current;
            if (es && Handler<Selectable>(target) != es.currentSelectedGameObject) es.SetSelectedGameObject(null, ped);
            ped.pointerPress = Send<IPointerDownHandler>(Handler<IPointerDownHandler>(target), ped, (h, e) => h.OnPointerDown(e))
                ?? Handler<IPointerClickHandler>(target);
            ped.rawPointerPress = target;
            ped.pointerClick = Handler<IPointerClickHandler>(target);
            return ped;
        }

        static void MoveTo(PointerEventData ped, Vector2 point)
        {
            ped.delta = new Vector2(point.x - ped.position.x, point.y - ped.position.y);
            ped.position = point;
            Input.mousePosition = new Vector3(point.x, point.y, 0f);
        }

        // Exit on the old hovered chain and enter on the new one, each up to their common ancestor.
        static void Hover(GameObject target, PointerEventData ped)
        {
            if (_hovered == target) return;
            List<GameObject> now = Chain(target), before = _hovered ? Chain(_hovered) : new List<GameObject>();
            foreach (GameObject go in before)
            {
                if (now.Contains(go)) break;
                Send<IPointerExitHandler>(go, ped, (h, e) => h.OnPointerExit(e));
            }
            foreach (GameObject go in now)
            {
                if (before.Contains(go)) break;
                Send<IPointerEnterHandler>(go, ped, (h, e) => h.OnPointerEnter(e));
            }
            _hovered = target;
            ped.pointerEnter = target;
        }

        static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (Transform t = go.transform; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        static bool Receives<T>(Component c) => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled);

        // The first object from go upwards with an active handler of T, as ExecuteEvents.GetEventHandler.
        static GameObject Handler<T>(GameObject go)
        {
            if (!go) return null;
            for (Transform t = go.transform; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (Receives<T>(c)) return t.gameObject;
            return null;
        }

        // Calls every active handler of T on go, as ExecuteEvents.Execute; returns go when one was called.
        static GameObject Send<T>(GameObject go, PointerEventData ped, Action<T, PointerEventData> call)
        {
            if (!go) return null;
            bool sent = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!Receives<T>(c)) continue;
                // A handler's exception is logged and the event goes on, as in Unity.
                try { call((T)(object)c, ped); } catch (Exception e) { Debug.LogException(e); }
                sent = true;
            }
            return sent ? go : null;
        }
    }
}
