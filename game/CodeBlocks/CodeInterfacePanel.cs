/*
 * Runs the terminal's coding screen, which is made up of the block library, the sequence being
 * built and a side panel of functions. LoadPuzzle binds a terminal, plays the opening animations
 * and shows the library and sequence. Awake hides those panels, so LoadPuzzle has to run before
 * they appear. The wait-time properties shorten every execution delay by the fast-forward
 * multiplier whenever the sequence is fast-forwarding. Each frame, Update forces this object to
 * stay the EventSystem's selected object. The functions panel is toggled from a button whose label
 * shows which way it will open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cube;

namespace CodeBlocks
{
    [RequireComponent(typeof(AnimationHelper))]
    [RequireComponent(typeof(CanvasGroup))]
    public class CodeInterfacePanel : MonoBehaviour
    {
        /// <summary>
        /// Fraction of each wait kept during fast-forward, limited in the inspector to 0.1–0.9.
        /// </summary>
        [SerializeField][Range( 0.1f,0.9f)] internal float fastForwardWaitMultiplier = 0.5f;
        [SerializeField] float executeWaitTime;
        [SerializeField] internal float scrollSpeed = 10f;
        [SerializeField] float startLoopSuccessWaitTime;
        [SerializeField] float startLoopFailureWaitTime;
        [SerializeField] internal float endLoopWaitTime;
        [SerializeField] internal float expandSpeed;
        [SerializeField] internal float _codeBlockDetectionDistance = 100f;
        [SerializeField] internal Terminal terminal;
        [SerializeField] internal CodeBlockLibraryPanel library;
        [SerializeField] internal CodeBlockSequencePanel sequence;

        [SerializeField] internal CodeBlockSequencePanel functions;
        [SerializeField] Text functionsButtonText;

        /// <summary>
        /// Example: with executeWaitTime 1 and the default multiplier 0.5, each step waits 0.5
        /// while fast-forwarding and 1 otherwise.
        /// </summary>
        public float ExecuteWaitTime => sequence.IsFastForward ? executeWaitTime * fastForwardWaitMultiplier :  executeWaitTime;
        public float StartLoopSuccessWaitTime => sequence.IsFastForward ? startLoopSuccessWaitTime * fastForwardWaitMultiplier : startLoopSuccessWaitTime;
        public float StartLoopFailureWaitTime => sequence.IsFastForward ? startLoopFailureWaitTime * fastForwardWaitMultiplier : startLoopFailureWaitTime;
        public float EndLoopWaitTime => sequence.IsFastForward ? endLoopWaitTime * fastForwardWaitMultiplier : endLoopWaitTime;
        public AnimationHelper AnimHelper => animationHelper;

        [SerializeField]
        public static Transform area;
        AnimationHelper animationHelper;
        [SerializeField] internal AnimationHelper executeButtonAnimationHelper;

        internal CanvasGroup canvasGroup;
        internal Canvas canvas;

        public void Awake()
        {
            // The CanvasGroup is taken from the parent object, not from the one RequireComponent
            // adds to this object.
            canvasGroup = transform.parent.gameObject.GetComponent<CanvasGroup>();
            canvas = GetComponent<Canvas>();
            animationHelper = GetComponent<AnimationHelper>();
            // Static, so with several panels the one whose Awake ran last is the one stored here.
            area = transform;
            functionsButtonText.text = ">>";

            library.gameObject.SetActive(false);
            sequence.gameObject.SetActive(false);
            functions.gameObject.SetActive(false);
        }

        private void Update()
        {
            // Reselects this object whenever something else takes the selection, so focus keeps
            // returning to the coding screen.
            if(EventSystem.current.currentSelectedGameObject != gameObject)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
            if(CodeBlockPanel.blockBeingDragged)
            {
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = Input.mousePosition;

                List<RaycastResult> _raycastResults = new List<RaycastResult>();

                EventSystem.current.RaycastAll(pointerEventData, _raycastResults);

                if (_raycastResults.Count > 0)
                {
                    foreach (RaycastResult result in _raycastResults)
                    {
                        if (result.gameObject.tag == "PointerDetector")
                        {
                            break;
                        }
                    }
                }
            }
        }

        public void OpenAnimationFinished()
        {
            TutorialControl.Instance.SetTutorial(GameController.Instance._currentLevel, Trigger.Terminal);
        }

        public void LoadPuzzle(Terminal terminal)
        {
            // A null terminal throws before any animation or state change happens.
            if(terminal == null)
            {
                throw new System.NullReferenceException();
            }
            animationHelper.PlayAnimationByName("Open");
            executeButtonAnimationHelper.PlayAnimationByName("Expand");
            this.terminal = terminal;
            library.gameObject.SetActive(true);
            sequence.gameObject.SetActive(true);
            sequence.executeButton.interactable = true;
        }

        public void ToggleFunctionsPanel()
        {
            functions.gameObject.SetActive(!functions.gameObject.activeSelf);
            // The label is read after the toggle, so "<<" shows while the panel is open and ">>"
            // while it is closed.
            functionsButtonText.text = functions.gameObject.activeSelf ? "<<" : ">>";
        }

        internal void DisplayFunction(FunctionCodeBlockSection functionSection)
        {
            // Makes sure the panel is open, and its label updated, before showing the function.
            if (!functions.gameObject.activeSelf)
            {
                ToggleFunctionsPanel();
            }
            functions.DisplayFunction(functionSection);
        }

        public void ExitTerminalInterface()
        {
            // Closing goes through the bound terminal, so LoadPuzzle must have set one.
            terminal.DeactivateTerminal(false, false);
        }
    }
}
