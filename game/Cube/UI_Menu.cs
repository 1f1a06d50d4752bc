/*
 * Base for menu components on a UIController object. Awake caches the required CanvasRenderer and
 * UIController, OpenMenu and CloseMenu do nothing unless overridden, and CloseRoutine waits for
 * the main menu controller to hide whichever menu it holds as current.
 */
using System.Collections;
using UnityEngine;

namespace Cube
{
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(UIController))]
    public class UI_Menu : MonoBehaviour
    {
        protected CanvasRenderer canvasRenderer;
        protected UIController uiController;

        protected virtual void Awake()
        {
            canvasRenderer = GetComponent<CanvasRenderer>();
            uiController = GetComponent<UIController>();
        }

        public virtual void OpenMenu()
        {

        }
        public virtual void CloseMenu()
        {

        }

        protected virtual IEnumerator CloseRoutine()
        {
            yield return StartCoroutine(UI_MainMenuController.CloseCurrentMenu());
        }
    }
}
