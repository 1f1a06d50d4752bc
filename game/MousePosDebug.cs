/*
 * Shows the mouse position each frame as canvas-local coordinates shifted by half the canvas size.
 * With a centred pivot, the origin moves to the bottom-left corner, so the centre of a 1920×1080
 * canvas reads "X: 960  Y: 540".
 */
using UnityEngine;
using TMPro;


public class MousePosDebug : MonoBehaviour
{
    private TextMeshProUGUI text;
    [SerializeField] private Canvas myCanvas;
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((myCanvas.transform as RectTransform), Input.mousePosition, myCanvas.worldCamera, out pos);
        pos = new Vector2(pos.x + (myCanvas.transform.GetComponent<RectTransform>().rect.width)/2, pos.y + (myCanvas.transform.GetComponent<RectTransform>().rect.height) / 2);
        text.text = string.Format("X: {0}  Y: {1}", pos.x, pos.y);
    }
}
