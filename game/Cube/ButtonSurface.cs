/*
 * Shows an on/off button on a surface by setting its mesh to green or red and its local z offset
 * to 0.525 when on or 0.6 when off. Every assignment to IsOn goes through SetButton, so the flag,
 * color and offset stay together, and Start resets the button to off.
 */
using UnityEngine;

namespace Cube
{
    public class ButtonSurface : MonoBehaviour
    {
        public Animator animator;
        public MeshRenderer buttonMesh;
        private static Color offColor = Color.red;
        private static Color onColor = Color.green;

        private bool _isOn;

        public bool IsOn
        {
            get => _isOn;
            set => SetButton(value);
        }

        private void SetButton(bool value)
        {
            _isOn = value;

            if (value == true)
            {
                buttonMesh.material.color = onColor;
                buttonMesh.transform.localPosition = new Vector3(0f, 0f, 0.525f);
            }

            else
            {
                buttonMesh.material.color = offColor;
                buttonMesh.transform.localPosition = new Vector3(0f, 0f, 0.6f);
            }
        }

        private void Start()
        {
            IsOn = false;
        }
    }
}
