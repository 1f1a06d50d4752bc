/*
 * Lets a UI button press and release an InControl touch button. Pointer down writes 1 to the
 * control matching buttonTarget, and pointer up or exit writes 0; each value is stamped with
 * InputManager's current tick.
 */
using System.Collections;
using InControl;
using UnityEngine;

public class UI_InControlCanvasButtonActionHandler : MonoBehaviour
{
    public TouchControl.ButtonTarget buttonTarget;

    private InputControl control;

    // Start is called before the first frame update
    void Start()
    {
        // The cast to InputControlType goes by numeric value, so the two enums must match value
        // for value. The control is looked up only once, here.
        control = TouchManager.Device.GetControl((InputControlType) buttonTarget);
    }

    public void OnPointerDown()
    {
        InvokeButtonTargetAction();
    }

    private void InvokeButtonTargetAction()
    {
        // Logs an error and does nothing when there is no touch device or no target.
        if (TouchManager.Device == null || buttonTarget == TouchControl.ButtonTarget.None)
        {
            Debug.LogError("Either no touch manager or no action set for this button.");
        }
        else if (control != null && control != InputControl.Null)
        {
            control.UpdateWithValue(1, InputManager.CurrentTick, Time.deltaTime);
        }
        else
        {
            Debug.LogError("There's something wrong with the controls, follow this log");
        }
    }

    public void OnPointerUpOrExit()
    {
        TurnOffButtonTargetAction();
    }

    private void TurnOffButtonTargetAction()
    {
        if (TouchManager.Device == null || buttonTarget == TouchControl.ButtonTarget.None)
        {
            Debug.LogError("Either no touch manager or no action set for this button.");
            return;
        }

        if (control != null && control != InputControl.Null)
        {
            control.UpdateWithValue(0, InputManager.CurrentTick, Time.deltaTime);
        }
        else
        {
            Debug.LogError("There's something wrong with the controls, follow this log");
        }
    }

    /// <summary>
    /// Presses the button for one frame: on, one yielded frame, then off.
    /// </summary>
    protected IEnumerator ToggleNextFrame()
    {
        InvokeButtonTargetAction();
        yield return null;
        TurnOffButtonTargetAction();
    }
}
