using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    /// <summary>
    /// Base of the menu buttons: a press of the Button calls OnPress. The Button keeps the
    /// interactable state its prefab gives it, so level buttons, whose prefabs have it off, stay
    /// locked until EnableButton.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonHelper : MonoBehaviour
    {
        protected Button _button;
        protected TextMeshProUGUI _buttonLabel;

        protected virtual void Awake()
        {
            _button = GetComponent<Button>();
            _buttonLabel = GetComponentInChildren<TextMeshProUGUI>();
            _button.onClick.AddListener(OnPress);
        }

        protected virtual void OnPress()
        {
        }

        protected void SetLabel(string text)
        {
            _buttonLabel.text = text;
        }

        public void EnableButton()
        {
            _button.interactable = true;
        }
    }
}
