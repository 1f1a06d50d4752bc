using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chooses CanvasScaler matching once on Awake. Screens wider than about 16:9 match height (1);
/// others match width (0).
/// </summary>
public class UI_CanvasScalarMatchFlipper : MonoBehaviour
{
    [SerializeField] private CanvasScaler canvasScalar;
    private float _baseRatio = 1.77777778F;

    private void Awake()
    {
        canvasScalar.matchWidthOrHeight = IsScreenWiderThanBaseRatio() ? 1 : 0;
    }

    private bool IsScreenWiderThanBaseRatio()
    {
        // A 2340x1080 screen gives 2.17 and matches height. A 1024x768 screen gives 1.33, matches
        // width and logs "Ratio False".
        float screenRatio = (float) Screen.width / Screen.height;
        if (screenRatio > _baseRatio)
        {
            return true;
        }

        Debug.Log("Ratio False");
        return false;
    }
}
