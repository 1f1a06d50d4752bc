// Stand-in for UnityEngine.UI: graphics, selectables (Button, Toggle, Slider, InputField), scroll and layout components.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        /// <summary>
        /// The value is stored as given; Unity's Image clamps fillAmount to the 0 to 1 range.
        /// </summary>
        [field: SerializeField] public float fillAmount { get; set; } = 1f;
    }

    public class RawImage : MaskableGraphic
    {
        [field: SerializeField] public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        /// <summary>
        /// A null assigned here stays null; Unity's Text setter stores an empty string instead.
        /// </summary>
        [field: SerializeField] public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        // Interactable when its own flag and every CanvasGroup above it (up to one ignoring its parents) allow it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g && g.enabled)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        /// <summary>
        /// Any mouse button selects here; Unity's Selectable ignores presses other than the left
        /// button and also skips selection when navigation is off.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable()) Select();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group { get => m_Group; set => m_Group = value; }
        public bool isOn { get => m_IsOn; set => Set(value); }

        // Unity's rule: in an active group a toggle turned on turns the others off, and the last one on stays on
        // unless the group allows switching off.
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    foreach (Toggle other in m_Group.Members())
                        if (other != this) other.Set(false);
                }
            }
            onValueChanged.Invoke(m_IsOn);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [field: SerializeField] public bool allowSwitchOff { get; set; }

        // Members are the active toggles naming this group, as Unity registers them on enable.
        internal List<Toggle> Members()
        {
            var list = new List<Toggle>();
            foreach (Toggle t in FindObjectsOfType<Toggle>())
                if (t.group == this && t.IsActive()) list.Add(t);
            return list;
        }

        public bool AnyTogglesOn() => Members().Exists(t => t.isOn);
    }

    public class Slider : Selectable, IDragHandler
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        public float normalizedValue
        {
            get => m_MaxValue == m_MinValue ? 0f : (m_Value - m_MinValue) / (m_MaxValue - m_MinValue);
            set => this.value = m_MinValue + (m_MaxValue - m_MinValue) * System.Math.Clamp(value, 0f, 1f);
        }

        void Set(float input)
        {
            float v = System.Math.Min(System.Math.Max(input, m_MinValue), m_MaxValue);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }

        // A press or drag sets the value from the pointer's place along the slider, left to right.
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            OnDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            Rect r = UIScreen.ScreenRect(transform);
            // The pointer is measured against the slider's whole rectangle and the value jumps
            // straight to it, with no slider direction, whole-number rounding or handle offset;
            // Unity measures along the handle or fill area and keeps the grab offset when the
            // handle itself is pressed.
            if (r.width > 0) normalizedValue = (eventData.position.x - r.x) / r.width;
        }
    }

    public class InputField : Selectable
    {
        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [System.Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public bool isFocused { get; private set; }

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                onValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            // Focus is taken at once here; in Unity the field becomes focused only on its next
            // update, so isFocused is still false right after this call.
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            onEndEdit.Invoke(m_Text);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            ActivateInputField();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [field: SerializeField] public RectTransform content { get; set; }
        [field: SerializeField] public RectTransform viewport { get; set; }
        [field: SerializeField] public bool horizontal { get; set; } = true;
        [field: SerializeField] public bool vertical { get; set; } = true;
        /// <summary>
        /// These positions are only stored and never move the content; in Unity setting them
        /// scrolls the content and reading them measures it.
        /// </summary>
        [field: SerializeField] public float horizontalNormalizedPosition { get; set; }
        [field: SerializeField] public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }

        internal abstract void Place();
    }

    // The stand-in layout: active children one after another in sibling order from the top (vertical) or the
    // left (horizontal) edge, each its own size (UIScreen.Size), spacing between; the other axis is centred.
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public float spacing { get; set; }
        protected abstract bool IsVertical { get; }

        internal override void Place()
        {
            Vector2 size = UIScreen.Size(transform);
            float pos = IsVertical ? size.y / 2f - m_Padding.top : -size.x / 2f + m_Padding.left;
            float other = IsVertical ? (m_Padding.left - m_Padding.right) / 2f : (m_Padding.bottom - m_Padding.top) / 2f;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                Vector2 s = UIScreen.Size(child);
                float z = child.localPosition.z;
                if (IsVertical)
                {
                    child.localPosition = new Vector3(other, pos - s.y / 2f, z);
                    pos -= s.y + spacing;
                }
                else
                {
                    child.localPosition = new Vector3(pos + s.x / 2f, other, z);
                    pos += s.x + spacing;
                }
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical => true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override bool IsVertical => false;
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Only stored: no scaling is applied here, unlike Unity's CanvasScaler, which scales the
        /// canvas to the screen.
        /// </summary>
        [field: SerializeField] public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
