/*
 * Makes a condition block panel cycle through the three current-tile colour conditions. It also
 * shows the RGB symbol that matches the chosen one. The condition a panel holds is identified by
 * its position in the static array, which also sets the cycle order.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CodeBlocks
{
    [RequireComponent(typeof (CodeBlockPanel))]
    public class ConditionCodeBlockSection : MonoBehaviour
    {
        /// <summary>
        /// The order is red, green, blue. The rgbSymbolImages entries must follow the same order,
        /// because Init indexes them by position here.
        /// </summary>
        internal static CodeBlock[] conditionCodeBlocks = new CodeBlock[]
        {
            CurrentTileRedCondition.Instance,
            CurrentTileGreenCondition.Instance,
            CurrentTileBlueCondition.Instance
        };

        public CodeBlockPanel codeBlockPanel;
        public LoopCodeBlockSection holdingCodeBlockPanel;
        [SerializeField] internal Image image;
        [SerializeField] Image[]rgbSymbolImages = new Image[3];

        internal void ToggleBetweenColours()
        {
            int currentColourIndex = Array.IndexOf(conditionCodeBlocks, codeBlockPanel.codeBlock);
            if ( currentColourIndex < 0)
            {
                throw new System.NullReferenceException();
            }  
            // Wraps around: blue at index 2 becomes 3, which equals Length, so the colour goes
            // back to 0, red.
            int newColourIndex = currentColourIndex + 1;
            if (newColourIndex == conditionCodeBlocks.Length)
            {
                newColourIndex = 0;
            }

            codeBlockPanel.Init(conditionCodeBlocks[newColourIndex]);
        }

        internal void ResetColourAndInteractability()
        {
            Debug.Log("Reset Colour");
            codeBlockPanel.Init(conditionCodeBlocks[0]);
            // Also turns off raycasts on the image, so it stops taking pointer clicks.
            image.raycastTarget = false;
        }

        internal void Init()
        {
            foreach(Image symbolImage in rgbSymbolImages)
            {
                symbolImage.gameObject.SetActive(false);
            }
            // A block outside the array gives -1, and the array access on the next line then
            // throws.
            int index = conditionCodeBlocks.ToList().IndexOf(codeBlockPanel.codeBlock);
            Debug.Log("Colour Index: " + index);
            rgbSymbolImages[index].gameObject.SetActive(true);
        }
    }
}
