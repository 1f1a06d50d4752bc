/*
 * Builds the block library: the supply of draggable code blocks plus the function slots. OnEnable
 * reads the current player cube's stored function-use limit and block counts. DisplayCodeBlocks
 * turns each count into a type slot and then empties that map. ClearCodeBlocks later writes each
 * slot's remaining count back into the same map and destroys the slot, so block counts make a
 * round trip between the cube and this panel. Functions are kept in a dictionary keyed by name
 * text, whose size also supplies the next function number.
 */
using Cube;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace CodeBlocks
{
    public class CodeBlockLibraryPanel : MonoBehaviour
    {
        internal enum BlockType { MoveLeft, MoveUp, MoveRight, MoveDown, RotateLeft, RotateRight }

        [SerializeField] internal List<CodeBlockTypePanel> blockTypePanelList = new List<CodeBlockTypePanel>();
        [SerializeField] internal CodeInterfacePanel interfacePanel;
        [SerializeField] Transform blockTypesArea;
        [SerializeField] Transform functionArea;
        [SerializeField] internal GameObject blockTypePanelPrefab;
        [SerializeField] internal GameObject codeBlockPanelPrefab;
        [SerializeField] internal GameObject conditionCodeBlockPanelPrefab;
        [SerializeField] internal GameObject ifCodeBlockPanelPrefab;
        [SerializeField] internal GameObject whileLoopCodeBlockPanelPrefab;
        [SerializeField] internal GameObject endLoopCodeBlockPanelPrefab;
        [SerializeField] internal GameObject nTimesLoopCodeBlockPanelPrefab;
        [SerializeField] internal GameObject functionCodeBlockPanelPrefab;
        [SerializeField] internal Sprite forwardSymbol;
        [SerializeField] internal Sprite leftSymbol;
        [SerializeField] internal Sprite rightSymbol;
        /// <summary>
        /// Keyed by the input field text at the time of registration, for example "Function #2".
        /// Count + 1 gives the next number, so after Start's three calls the next function is
        /// "Function #4".
        /// </summary>
        private Dictionary<string, FunctionCodeBlockSection> functionNamePanelMap = new Dictionary<string, FunctionCodeBlockSection>();
        /// <summary>
        /// Limit shown beside the functions; DisplayFunctionUses sets it from the player cube.
        /// </summary>
        public int functionUses; // When the exercise start, this will be changed in Terminal (BeginSetup)
        // The counter beside the functions shows each change.
        public int functionsUsed { get => _functionsUsed; set { _functionsUsed = value; functionsUsedText.text = "" + value; } }
        private int _functionsUsed;
        [SerializeField] TextMeshProUGUI functionsUsedText;
        [SerializeField] TextMeshProUGUI functionUsesTotalText;

        public void Start()
        {
            // Each call adds one entry to functionNamePanelMap, so these three slots get numbers
            // 1, 2 and 3 in order.
            AddBlankFunction();
            AddBlankFunction();
            AddBlankFunction();
        }
        public void OnEnable()
        {
            // Needs both a terminal and a player cube; if either is missing, the library is left
            // as it was.
            if (interfacePanel.terminal && interfacePanel.terminal.currentPlayerCube)
            {
                DisplayFunctionUses(interfacePanel.terminal.currentPlayerCube.numOfFunctionUses);
                DisplayCodeBlocks(interfacePanel.terminal.currentPlayerCube.codeBlockNumMap);
            }
        }

        // Display previously stored function uses
        private void DisplayFunctionUses(int numOfFunctionUses)
        {
            // Resets the used counter to 0 each time the panel is enabled, while the total comes
            // from the cube.
            functionUses = numOfFunctionUses;
            functionsUsed = 0;
            functionUsesTotalText.text = "" + functionUses;
        }

        public void DisplayCodeBlocks(Dictionary<CodeBlock, int> codeBlockMap)
        {
            // Sorting by libraryOrder gives the slots a fixed order no matter how the dictionary
            // enumerates its entries.
            foreach (KeyValuePair<CodeBlock, int> blockNumPair in codeBlockMap.OrderBy(blockNumPair => blockNumPair.Key.libraryOrder))
            {
                // Create a new code block type panel based on the number 
                CodeBlock codeBlock = blockNumPair.Key;
                int blockCount = blockNumPair.Value;
                CreateCodeBlockTypeSlot(codeBlock, blockCount);
            }
            // Emptying the map hands the counts over to the slots. ClearCodeBlocks refills the map
            // with Dictionary.Add, which would throw on any key still left in it.
            codeBlockMap.Clear();
            // Forces layout to be recalculated now, so the newly created slots have correct sizes
            // before the next frame.
            Canvas.ForceUpdateCanvases();
        }

        void CreateCodeBlockTypeSlot(CodeBlock codeBlock, int blockCount)
        {
            GameObject blockTypeHolder = Instantiate(blockTypePanelPrefab, blockTypesArea);
            CodeBlockTypePanel typePanelScript = blockTypeHolder.GetComponent<CodeBlockTypePanel>();
            typePanelScript.library = this;
            typePanelScript.blockType = codeBlock;
            blockTypePanelList.Add(typePanelScript);
            CreateCodeBlocksForSlot(typePanelScript, blockCount);
            typePanelScript.SetNumOfBlocksText();
        }

        private void CreateCodeBlocksForSlot(CodeBlockTypePanel typePanelScript, int blockCount)
        {
            GameObject prefab;
            // Loops split into repeat-N-times and every other loop kind. If and Condition blocks
            // have their own prefabs, and all other types use the generic block prefab.
            if (typePanelScript.blockType.type == CodeBlock.CodeBlockType.Loop)
            {
                if (typePanelScript.blockType is RepeatNTimesLoop)
                {
                    prefab = nTimesLoopCodeBlockPanelPrefab;
                } else
                {
                    prefab = whileLoopCodeBlockPanelPrefab;
                }
            }
            else if (typePanelScript.blockType.type == CodeBlock.CodeBlockType.If)
            {
                prefab = ifCodeBlockPanelPrefab;
            }
            else if (typePanelScript.blockType.type == CodeBlock.CodeBlockType.Condition)
            {
                prefab = conditionCodeBlockPanelPrefab;
            } else
            {
                prefab = codeBlockPanelPrefab;
            }
            CodeBlockPanel panelScript = prefab.GetComponent<CodeBlockPanel>();
            // Setting the spacing to minus the prefab width pulls each panel back over the
            // previous one, so the slot's panels sit in one spot as a pile instead of a row.
            typePanelScript.layoutGroup.spacing = -panelScript.transform.GetComponent<RectTransform>().rect.width;
            // blockCount + 1 panels are made because the first one is a placeholder that stays behind
            // when the others are dragged out.
            for (int i = 0; i < blockCount + 1; i++)
            {
                CodeBlockPanel panel = Instantiate(prefab, typePanelScript.transform).GetComponent<CodeBlockPanel>();
                panel.InLibrary = true;
                panel.codeBlockType = typePanelScript.blockType.type;
                panel.codeBlock = typePanelScript.blockType;
                panel.SetSymbol();
                panel.upperDisplayText.text = typePanelScript.blockType.upperDisplayName;
                panel.AddLocalisation();
                LoopCodeBlockSection loopSection = panel.GetComponent<LoopCodeBlockSection>();
                if (loopSection)
                {
                    // Loop panels need a reference to this library before they are used.
                    loopSection.Init(this);
                }

                if (i == 0)
                {
                    //Make this a placeholder and store the reference
                    panel.isPlaceholder = true;
                    panel.image.color = panel.placeHolderColor;
                    typePanelScript.placeholderPanel = panel;
                }
            }
        }

        internal void AddBlankFunction()
        {
            GameObject functionHolder = Instantiate(functionCodeBlockPanelPrefab, functionArea);
            FunctionCodeBlockSection functionScript = functionHolder.GetComponent<FunctionCodeBlockSection>();
            functionScript.libraryPanel = this;
            // The number is taken before Add, so it is one more than the functions already
            // registered.
            functionScript.functionNumber = functionNamePanelMap.Count+1;
            functionScript.inputField.text = "Function #" + functionScript.functionNumber;
            // Dictionary.Add throws if this name text is already a key.
            functionNamePanelMap.Add(functionScript.inputField.text, functionScript);
        }
        internal void AddFunction(CodeBlockHolder slotHolder)
        {
            GameObject functionHolder = Instantiate(functionCodeBlockPanelPrefab, functionArea);
            FunctionCodeBlockSection functionScript = functionHolder.GetComponent<FunctionCodeBlockSection>();
            functionScript.libraryPanel = this;
            functionScript.slotHolder = slotHolder;
            // Remove the 'draggable' functionality and make this not interactable
            functionScript.slotHolder.transform.SetParent(functionScript.transform);
            functionScript.slotHolder.tag = "FunctionSequence";
            functionScript.slotHolder.gameObject.SetActive(false);
            // Put the text cursor in and select all text field of function name
            functionScript.inputField.ActivateInputField();
            // Uses the same Count + 1 numbering as AddBlankFunction, so blank and saved functions
            // share one sequence.
            functionScript.inputField.text = "Function #" + (functionNamePanelMap.Count + 1);
            functionNamePanelMap.Add(functionScript.inputField.text, functionScript);
        }

        internal void SaveToFunction(string functionName, CodeBlockHolder slotHolder)
        {
            FunctionCodeBlockSection function = null;
            // If the name is not registered, function stays null and nothing is replaced.
            functionNamePanelMap.TryGetValue(functionName, out function);
            if (function)
            {
                // The parent is read before Destroy so the replacement can be put in the same
                // place under the function.
                Transform parent = function.slotHolder.gameObject.transform.parent;
                Destroy(function.slotHolder.gameObject);
                // Instantiate a new copy of the CodeBlockHolder, which will bear all the sequence of code blocks
                CodeBlockHolder newHolder = Instantiate(slotHolder.gameObject, parent).GetComponent<CodeBlockHolder>();
                function.slotHolder = newHolder;
                // Kept inactive like the holder in AddFunction, so the stored sequence is not
                // shown or interactive.
                newHolder.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// This method populates the list of CodeBlocks for the player Cube
        /// </summary>
        internal void ClearCodeBlocks()
        {
            // Iterates over a copy because blockTypePanelList is changed inside the loop, and
            // changing a List during its own enumeration throws.
            foreach (CodeBlockTypePanel blockTypePanel in blockTypePanelList.ToList())
            {
                // Stores how many blocks this slot still holds, keyed by its block type, for
                // DisplayCodeBlocks to rebuild later.
                interfacePanel.terminal.currentPlayerCube.codeBlockNumMap.Add(blockTypePanel.blockType, blockTypePanel.GetNumOfCodeBlocks());
                Destroy(blockTypePanel.gameObject);
                blockTypePanelList.Remove(blockTypePanel);
            }
        }

        internal CodeBlockTypePanel GetTypePanelForCodeBlock(CodeBlock codeBlock)
        {
            // Linear search that returns the first slot whose block type matches, or null when no
            // slot exists for that block.
            foreach (CodeBlockTypePanel typePanel in blockTypePanelList)
            {
                if (typePanel.blockType == codeBlock)
                {
                    return typePanel;
                }
            }
            return null;
        }
    }
}
