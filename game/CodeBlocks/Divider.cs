using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CodeBlocks
{
    [System.Serializable]
    public class Divider : MonoBehaviour
    {
        public GameObject nullObject;
        public GameObject placeholderObject; //GameObject to be extended to show the Codeblock dragging over area has been selected
        public RectTransform indentTransform;
        public CodeBlockHolder codeBlockHolder; 
        internal static Divider Highlighted_Divider; //Highlighted Divider, initially null until Divider was highlighting
        public bool loopFirstPlaceholder = false;

        public void Update()
        {
            
            
        }

        /// <summary>
        /// Only one divider is highlighted at a time; the old one is cleared before any check on
        /// the new one.
        /// </summary>
        internal static void SetHighlightedDivider(Divider divider)
        {
            if (Highlighted_Divider)
            { //If a  Highlighted Placeholder already exists, clear it
                ClearHighlightedDivider();
            }
            // Passing null just clears the current highlight.
            if (!divider)
            { //If placeholder parameter is null , return 
                return;
            }
            if (Highlighted_Divider == divider)
            {
                return;
            }
            divider.placeholderObject.SetActive(true);
            Highlighted_Divider = divider; //Set the current Highlighted Placeholder
            divider.indentTransform.GetComponentInChildren<Image>().color = Color.yellow;
        }

        internal static void ClearHighlightedDivider()
        {
            Highlighted_Divider.indentTransform.GetComponentInChildren<Image>().color = Color.white;
            // A loop's first placeholder stays visible after un-highlighting, so an empty loop
            // still shows a drop slot.
            if(!Highlighted_Divider.loopFirstPlaceholder)
            {
                Highlighted_Divider.placeholderObject.SetActive(false);
            }
            Highlighted_Divider = null; //Set Highlighted Placeholder to null
        }

        internal void SetXIndent(float indent)
        {
            indentTransform.anchoredPosition = new Vector2(indent, 0);
        }

        /// <summary>
        /// Removes itself from its holder's list so the holder does not keep a destroyed divider.
        /// </summary>
        public void OnDestroy()
        {   
            if(codeBlockHolder)
            {
                codeBlockHolder.dividerList.Remove(this);
            }
        }

    }
}
