/*
 * Writes Application.version into the assigned text once on Awake. It logs a warning instead when
 * no text object is set.
 */
using TMPro;
using UnityEngine;

namespace Cube
{
    public class UI_DisplayVersionNumber : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI text;

        private void Awake()
        {
            if (text)
            {
                text.text = Application.version;
            }
            else
            {
                Debug.LogWarning("No text object assigned.");
            }
        }
    }
}
