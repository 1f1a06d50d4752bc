/*
 * Static entry points that switch the touch-control camera and the gameplay buttons on or off, all
 * routed through the registered Instance. Awake registers the first instance, hides the controls,
 * then collects its stick controls. ShowControls and HideControls read Instance, so they can only
 * be called after that Awake has run.
 */
using System.Collections.Generic;
using InControl;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Cube
{
    /// <summary>
    /// Keeps one instance that shows or hides the touch controls; a second instance logs an error
    /// and does nothing more.
    /// </summary>
    public class InControlSingletonManager : MonoBehaviour
    {
        public static InControlSingletonManager Instance;

        [SerializeField]
        private List<TouchControl> _touchControls;
        private List<TouchControl> _joystickControls = new List<TouchControl>();
        private List<TouchControl.ButtonTarget> _originalButtonTargets;

        [SerializeField]
        private Camera _inControlCamera;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Debug.LogError("There are two instances of the InControlSingletonManager in the scene.");
                return;
            }
            HideControls();
            FillJoystickControlsList();
        }

        /// <summary>
        /// Passing false leaves the InControl camera as it is and only starts the button-showing
        /// coroutine. That coroutine runs on the instance, so it lasts as long as that object.
        /// </summary>
        public static void ShowControls(bool showFullControls = true)
        {
            if (showFullControls)
                Instance._inControlCamera.enabled = true;
            Instance.StartCoroutine(UI_MainMenuController.ShowGamePlayButtons());
        }

        public static void HideControls()
        {
            Instance._inControlCamera.enabled = false;
            Instance.StartCoroutine(UI_MainMenuController.HideGamePlayButtons());
        }

      

        /// <summary>
        /// Keeps only the TouchStickControl entries of the serialized list, appending them to
        /// _joystickControls.
        /// </summary>
        private static void FillJoystickControlsList()
        {
            foreach (TouchControl touchControl in Instance._touchControls)
            {
                if (touchControl is TouchStickControl)
                    Instance._joystickControls.Add(touchControl);
            }
        }
    }
}
