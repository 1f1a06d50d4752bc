using UnityEngine;
using UnityEngine.UI;

namespace CodeBlocks
{
    /// <summary>
    /// The run pointer: shown only while a block runs, its pointer image sits just left of that
    /// block and follows it as the sequence scrolls.
    /// </summary>
    public class CodeBlockHighlightPanel : MonoBehaviour
    {
        public Image pointerImage;
        CodeBlockPanel codeBlockPanel;

        internal CodeBlockPanel CodeBlockPanel
        {
            get => codeBlockPanel;
            set
            {
                codeBlockPanel = value;
                gameObject.SetActive(value);
                LateUpdate();
            }
        }

        void LateUpdate()
        {
            if (codeBlockPanel)
            {
                pointerImage.transform.position = codeBlockPanel.image.transform.position + Vector3.left * pointerImage.rectTransform.rect.width;
            }
        }
    }
}
