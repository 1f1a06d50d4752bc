/*
 * Shows a paused warning panel containing a fresh copy of the HUD's blocks-remaining animation.
 * Init and Close are a pair: Init pauses the game and hides tutorial hints, and Close restores
 * both, so each Init should be followed by one Close.
 */
using UnityEngine;

namespace Cube
{
    public class CollectableWarningPanel : MonoBehaviour
    {
        [SerializeField] private RectTransform imageArea;


        private GameObject imageObj;
        private UIController _uiController;

        protected virtual void Awake()
        {
            _uiController = GetComponent<UIController>();
        }

        public void Init()
        {
            GameController.Pause();
            if (_uiController) _uiController.Show();

            // Any copy from an earlier Init is destroyed first, so repeated calls leave exactly
            // one image in imageArea.
            if (imageObj)
            {
                Destroy(imageObj);
            }

            imageObj = Instantiate(SpawnDependencies.Instance.levelHUDScript.blocksRemainingAnimationHelper.gameObject, imageArea);
            // First sibling draws behind the panel's other children in imageArea.
            imageObj.transform.SetAsFirstSibling();

            RectTransform imageRect = (RectTransform) imageObj.transform;
            // Centred anchors with a zero anchoredPosition place the copy at the middle of
            // imageArea, whatever the source's anchors were.
            imageRect.anchorMin = new Vector2(0.5f, 0.5f);
            imageRect.anchorMax = new Vector2(0.5f, 0.5f);
            imageRect.anchoredPosition = default;

            TutorialControl.Instance.HideHints();
        }

        public void Close()
        {
            // Without a UIController the panel is simply deactivated instead.
            if (_uiController) _uiController.Hide();
            else gameObject.SetActive(false);
            TutorialControl.Instance.ShowHints();
            GameController.UnPause(true);
        }
    }
}
