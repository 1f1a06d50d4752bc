using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    /// <summary>
    /// Stretches and rotates its Image every frame so it runs from the parent element to
    /// endTransform.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class UI_Line : MonoBehaviour
    {
        #region Private Vars
        Image arrow;
        #endregion
        #region Public Vars
        public RectTransform startTransform;
        public Vector2 startPosition;
        public RectTransform endTransform;
        public Vector2 endPosition;
        #endregion

        void Start()
        {
            arrow = GetComponent<Image>();

            DrawArrow();
        }
        void DrawArrow()
        {
            // Runs once in Start; after that Update only sets rotation and length, never position.
            arrow.rectTransform.anchoredPosition = new Vector2(startTransform.rect.xMin, 0);
        }
        void Update()
        {
            var canvas = Cube.GameController.Instance.GetComponent<Canvas>();
            //set line's start position to arrow's current world position, convert to local canvas position then adjust to be relative to the centre of the canvas rather than the canvas edge
            startPosition = arrow.transform.position;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, startPosition, canvas.worldCamera, out startPosition);
            // The local point is measured from the canvas centre; adding half the width and height
            // moves the origin to the bottom-left corner.
            startPosition = new Vector2(startPosition.x + (canvas.transform as RectTransform).rect.width/2, startPosition.y + (canvas.transform as RectTransform).rect.height/2);

            //set line's end position to end button's current world position, convert to local canvas position then adjust with offset, then to be relative to the centre of the canvas rather than the canvas edge
            //adding offset by adjusting world position prior to local conversion negates difference in screen resolution/dpi in final build mkaing the offset weighted the same regardless of screen resolution
            endPosition = endTransform.position;
            // offsetMax.y lifts the end point to the top edge of the target.
            endPosition = new Vector2(endPosition.x, endPosition.y + endTransform.offsetMax.y);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, endPosition, canvas.worldCamera, out endPosition);
            endPosition = new Vector2(endPosition.x + (canvas.transform as RectTransform).rect.width/2, endPosition.y + (canvas.transform as RectTransform).rect.height/2);

            // Atan2 gives the angle from start to end in degrees; a target straight above gives
            // 90.
            Vector3 diff = endPosition - startPosition;
            float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
            arrow.rectTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

            //set arrow length to equal distance between line's start position and end position
            float distance = Vector2.Distance(endPosition, startPosition - arrow.rectTransform.anchorMin);
            arrow.rectTransform.sizeDelta = new Vector2(distance, arrow.rectTransform.sizeDelta.y);
        }

        internal void SetStartAndEnd(RectTransform start, RectTransform end)
        {
            startTransform = start;
            // Parenting to the start element without keeping world position makes the arrow move
            // with it.
            transform.SetParent(startTransform, false);
            endTransform = end;
        }
    }
}
