/*
 * Each frame reads keyboard, InControl device and scroll-wheel input and forwards it to the
 * IRotatable and IZoomable components on the same object. Nothing runs while the cursor is on or
 * past the screen edge. The pause toggle is checked first, and while paused no other input is
 * handled. Scroll zooming is suppressed while the pointer is over code block UI, which is found by
 * raycasting through the event system.
 */
using System.Collections.Generic;
using System.Linq;
using InControl;
using UnityEngine;

namespace Cube
{
    /// <summary>
    /// The required component supplies both interfaces that Awake looks up.
    /// </summary>
    [RequireComponent(typeof(CameraFollowTransform))]
    public class CameraInputControls : MonoBehaviour
    {
        public enum ZoomType { Out, In }

        InputKey _rotateLeft = new InputKey(new List<KeyCode>() { KeyCode.Q });
        InputKey _rotateRight = new InputKey(new List<KeyCode>() { KeyCode.E });

        internal IRotatable _rotatable;

        internal IZoomable _zoomable;
        InputKey _zoomOut = new InputKey(new List<KeyCode>() { KeyCode.Z });
        InputKey _zoomIn = new InputKey(new List<KeyCode>() { KeyCode.X });

        InputKey _pauseMenu = new InputKey(new List<KeyCode>() { KeyCode.Return });

        private CubePlayerActions playerActions;

        /// <summary>
        /// The action set is created on each enable and destroyed on the matching disable.
        /// </summary>
        private void OnEnable()
        {
            playerActions = CubePlayerActions.CreateWithDefaultBindings();
        }

        private void OnDisable()
        {
            playerActions.Destroy();
        }

        void Awake()
        {
            _rotatable = GetComponent<IRotatable>();
            _zoomable = GetComponent<IZoomable>();
        }

        void Update()
        {
            if(!MouseScreenCheck())
            {
                return;
            }

            InputDevice inputDevice = InputManager.ActiveDevice;

            // && binds tighter than ||, so Return toggles pause in either state, while Action4
            // only pauses when the game is not paused.
            if (_pauseMenu.KeyDown() || inputDevice.Action4.WasPressed && !GameController.Instance.IsPaused)
            {
                // The press is cleared so nothing else reads it this frame.
                inputDevice.Action4.ClearInputState();
                GameController.TogglePauseMenu();
                return;
            }

            if (GameController.Instance.IsPaused)
            {
                return;
            }

            // The keys use else-if, but the device checks below are separate ifs that may also
            // call Rotate; CameraFollowTransform ignores repeat calls once IsMoving is set.
            if (_rotateLeft.KeyDown())
            {
                _rotatable.Rotate(Direction.Left);
            }
            else if (_rotateRight.KeyDown())
            {
                _rotatable.Rotate(Direction.Right);
            }

            // Action1 and Action2 are tested as held state, not WasPressed, so holding them
            // rotates again each time the rotatable accepts a call.
            if (inputDevice.Action1 || playerActions.TurnLeft)
            {
                _rotatable.Rotate(Direction.Left);
            }
            if (inputDevice.Action2 || playerActions.TurnRight)
            {
                _rotatable.Rotate(Direction.Right);
            }

            float scrollValue = Input.GetAxis("Mouse ScrollWheel");
            bool isCodeBlockCanvasHovering = IsCodeBlockInterfaceUnderPointer();

            // Only the scroll test depends on hovering. Both branches call the same ZoomToggle, so
            // Z, X and either scroll direction all flip the zoom, and an Action3 press always
            // takes the first branch.
            if (_zoomIn.KeyDown() || inputDevice.Action3.WasPressed || scrollValue > 0.001f && !isCodeBlockCanvasHovering)
            {
                _zoomable.ZoomToggle();
                inputDevice.Action3.ClearInputState();
            }
            else if (_zoomOut.KeyDown() || inputDevice.Action3.WasPressed || scrollValue < -0.001f && !isCodeBlockCanvasHovering)
            {
                _zoomable.ZoomToggle();
                inputDevice.Action3.ClearInputState();
            } 
        }

        /// <summary>
        /// The strict bounds also reject the outermost pixels: x = 0 or x = width - 1 returns
        /// false.
        /// </summary>
        public bool MouseScreenCheck()
        {
            if (Input.mousePosition.x > 0 &&
                Input.mousePosition.y > 0 &&
                Input.mousePosition.x < Screen.width - 1 &&
                Input.mousePosition.y < Screen.height - 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any UI object under the pointer has a ScrollRect, or when its parent holds a
        /// code block sequence or library panel.
        /// </summary>
        private static bool IsCodeBlockInterfaceUnderPointer()
        {
            var objectsUnderPointer = GetObjectsUnderPointer();

            foreach (var obj in objectsUnderPointer)
            {
                if(obj.GetComponent<UnityEngine.UI.ScrollRect>() || obj.transform.parent &&
                    (obj.transform.parent.gameObject.GetComponent<CodeBlocks.CodeBlockSequencePanel>() || 
                    obj.transform.parent.gameObject.GetComponent<CodeBlocks.CodeBlockLibraryPanel>()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a pointer event at the mouse position and raycasts it against every raycaster of
        /// the current EventSystem, returning the hit objects in result order.
        /// </summary>
        internal static GameObject[] GetObjectsUnderPointer()
        {
            var hitObjects = new List<GameObject>();
            var pointer = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)
            {
                position = Input.mousePosition
            };

            var raycastResults = new List<UnityEngine.EventSystems.RaycastResult>();
            UnityEngine.EventSystems.EventSystem.current.RaycastAll(pointer, raycastResults);

            foreach (var raycastResult in raycastResults)
            {
                hitObjects.Add(raycastResult.gameObject);
            }

            return hitObjects.ToArray();
        }
    }
}
