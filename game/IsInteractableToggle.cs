/*
 * Keeps a Toggle interactable only while boolVariable is false. It applies the value at once on
 * enable, then follows changes while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class IsInteractableToggle : MonoBehaviour
{
    public Toggle toggle;
    public BoolVariable boolVariable;

    private void OnEnable()
    {
        // Applied before subscribing so the toggle is correct even if the variable never changes.
        SetInteractable();
        boolVariable.OnVariableChange += SetInteractable;
    }

    private void OnDisable()
    {
        boolVariable.OnVariableChange -= SetInteractable;
    }

    public void SetInteractable()
    {
        toggle.interactable = !boolVariable;
    }
}
