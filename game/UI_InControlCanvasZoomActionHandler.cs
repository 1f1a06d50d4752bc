using UnityEngine;

/// <summary>
/// Starts the inherited ToggleNextFrame coroutine on a zoom click, but only while IsZooming is
/// false.
/// </summary>
public class UI_InControlCanvasZoomActionHandler : UI_InControlCanvasButtonActionHandler
{
    [SerializeField] private UI_AnimationVariableSetter _variableSetter;
    public BoolVariable IsZooming;

    public void ZoomButtonClicked()
    {
        if (!IsZooming)
        {
            StartCoroutine(ToggleNextFrame());
        }
    }
}
