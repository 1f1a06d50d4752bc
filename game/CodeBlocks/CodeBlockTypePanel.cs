/*
 * Drives one row of the code-block library for a single block type. It holds references to the
 * row's layout, image, label, block container and placeholder panel. It also counts the real
 * blocks below it and writes that count onto the non-condition block panels it contains. The
 * Locked property stores a flag and calls a matching lock or unlock routine.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CodeBlocks
{
    public class CodeBlockTypePanel : MonoBehaviour
    {
        internal CodeBlockLibraryPanel library;
        internal CodeBlock blockType;

        [SerializeField]
        internal HorizontalLayoutGroup layoutGroup;

        [SerializeField]
        internal Image image;

        [SerializeField]
        internal Text text;

        [SerializeField]
        internal Transform blocksHolder;

        [SerializeField]
        internal CodeBlockPanel placeholderPanel;

        bool _locked = false;
        internal bool Locked
        {
            get => _locked;
            set
            {
                _locked = value;
                if (_locked)
                {
                    Lock();
                }
                else { Unlock(); }
            }
        }

        void Unlock()
        {
        }

        void Lock()
        {
        }

        /// <summary>
        /// Counts CodeBlockPanels on this object and its active descendants, skipping placeholders
        /// and Condition blocks. For example, three action blocks, one placeholder and one
        /// condition give 3.
        /// </summary>
        internal int GetNumOfCodeBlocks()
        {
            CodeBlockPanel[] codeBlockPanelArray = GetComponentsInChildren<CodeBlockPanel>();
            int count = 0;
            foreach (CodeBlockPanel codeBlockPanel in codeBlockPanelArray)
            {
                if (!codeBlockPanel.isPlaceholder)
                {
                    if (codeBlockPanel.codeBlockType != CodeBlock.CodeBlockType.Condition)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Placeholders are excluded from the count but still receive the text. In the example
        /// above, "3" is written to four panels, and the condition panel is left alone.
        /// </summary>
        internal void SetNumOfBlocksText()
        {
            int numOfCodeBlocks = GetNumOfCodeBlocks();
            CodeBlockPanel[] codeBlockPanelArray = GetComponentsInChildren<CodeBlockPanel>();
            foreach (CodeBlockPanel codeBlockPanel in codeBlockPanelArray)
            {
                if (codeBlockPanel.codeBlockType != CodeBlock.CodeBlockType.Condition)
                {
                    codeBlockPanel.numOfBlocksText.text = "" + numOfCodeBlocks;
                }
            }
        }
    }
}
