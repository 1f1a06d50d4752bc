/*
 * Handles a loop block in a code sequence. Its contained blocks are the siblings that follow it in
 * the same holder, up to the matching end-loop panel that SpawnLoopEnd creates. Every LateUpdate
 * it refreshes that contents list and stretches the side indent bar to cover the loop's contents
 * and placeholders, nested loops included. Evaluate decides whether the body runs again. It uses
 * an iteration counter when an iterations panel exists, and otherwise a single colour condition
 * created by Init. A tick or cross image shows each result. An empty loop keeps a placeholder
 * divider visible so blocks can be dropped into it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cube;

namespace CodeBlocks
{
    [RequireComponent(typeof(CodeBlockPanel))]
    [RequireComponent(typeof(CodeBlockHolder))]
    public class LoopCodeBlockSection : MonoBehaviour
    {
        [SerializeField]
        private Sprite tickSprite;
        [SerializeField]
        private Sprite crossSprite;

        public Image tickOrCrossImage;

        internal EndLoopPanel endLoopPanel;
        /// <summary>
        /// Never assigned in this class, so it stays at the enum's default, AND.
        /// </summary>
        internal BooleanType booleanMode;

        public TMP_Dropdown iterationsDropDown;
        public Image iterationsPanel;
        public TextMeshProUGUI iterationsPanelCurrentText;
        public TextMeshProUGUI iterationsPanelTargetText;

        public int currentIteration;
        public int maxIterations;
        
        //Conditionals
        public CodeBlockPanel codeBlockPanel;
        public Transform conditionsArea;
        public CodeBlockPanel conditionsCodeBlock;
        public RectTransform indentHandleRect;
        public Divider placeholder;
        /// <summary>
        /// Refreshed every LateUpdate and read by ReturnBlocksToLibrary and SetFirstPlaceholder.
        /// </summary>
        public List<CodeBlockPanel> containedCodeBlockPanelList = new List<CodeBlockPanel>();
        internal enum BooleanType
        {
            AND,
            OR,
            NOT
        }

        internal void Init(CodeBlockLibraryPanel library)
        {
            // Only loops with a conditions area get a condition, and only once. It starts as the
            // first colour, red.
            if (!conditionsCodeBlock && conditionsArea)
            {
                GameObject condition = Instantiate(library.conditionCodeBlockPanelPrefab, conditionsArea);
                CodeBlockPanel conditionPanel = condition.GetComponent<CodeBlockPanel>();
                conditionsCodeBlock = conditionPanel;
                conditionPanel.conditionSection.holdingCodeBlockPanel = this;
                conditionPanel.Init(ConditionCodeBlockSection.conditionCodeBlocks[0]);
                conditionsCodeBlock.AddLocalisation();

            }
        }

        public void Start()
        {
        }

        void Update()
        {
            if(iterationsDropDown)
            {
                // The dropdown is zero-based, so option 0 means 1 iteration and option 2 means 3.
                maxIterations = iterationsDropDown.value + 1;
            }
        }

        void LateUpdate()
        {
            if(indentHandleRect)
            {
                // Without an end panel, the bar collapses to zero height.
                float yScale = 0;
                if (endLoopPanel)
                {
                    yScale = 0;
                    containedCodeBlockPanelList = GetContainedCodeBlockPanels();
                    yScale = GetYScale(containedCodeBlockPanelList, yScale);
                    // Example: two plain blocks plus a nested loop holding one block give 1 + 1 +
                    // 1.41 + 1 = 4.41. Adding 0.25 gives 4.66, plus one for each placeholder.
                    yScale += 0.25f;
                    yScale += GetNumOfPlaceholders();
                }
                indentHandleRect.transform.localScale = new Vector2(indentHandleRect.transform.localScale.x, yScale);
            }
        }

        private float GetYScale(List<CodeBlockPanel> containedCodeBlockPanelList, float yScale)
        {
            foreach(CodeBlockPanel panel in containedCodeBlockPanelList)
            {
                if(panel.loopSection)
                {
                    yScale += 1.41f;
                    // Nested loops refresh their own lists here as well, and their contents add to
                    // this loop's height.
                    panel.loopSection.containedCodeBlockPanelList = panel.loopSection.GetContainedCodeBlockPanels();
                    yScale += GetYScale(panel.loopSection.containedCodeBlockPanelList, 0);
                } else
                {
                    yScale++;
                }
            }
            return yScale;
        }

        internal void RemoveConditionImages()
        {
            tickOrCrossImage.sprite = null;
            tickOrCrossImage.enabled = false;

            if(iterationsPanel)
            {
                iterationsPanel.gameObject.SetActive(false);
            }
        }

        int GetNumOfPlaceholders()
        {
            int numOfPlaceholders = 0;
            GameObject child = null;
            Divider divider = null;
            // Starts at 1 to count this loop itself, so the scan stops at its own end. Nested Loop
            // tags raise the target. For Loop, Loop, EndLoop, EndLoop, the scan stops at the
            // second EndLoop. Placeholders inside nested loops are counted too.
            int numOfLoopsAfterIndex = 1;
            int numOfEndLoopsAfterIndex = 0;
            for(int i = transform.GetSiblingIndex() + 1; i < transform.parent.childCount; i++)
            {
                child = transform.parent.GetChild(i).gameObject;
                divider = child.GetComponent<Divider>();
                if(divider)
                {
                       // Counts empty-loop placeholders and the divider currently highlighted for
                       // a drop.
                       if (divider.loopFirstPlaceholder == true ||  divider == Divider.Highlighted_Divider)
                    {
                        numOfPlaceholders++;
                    }
                    
                }
                if (child.tag == "Loop")
                {
                    numOfLoopsAfterIndex++;
                }
                else if (child.tag == "EndLoop")
                {
                    numOfEndLoopsAfterIndex++;
                    if (numOfEndLoopsAfterIndex == numOfLoopsAfterIndex)
                    {
                        break;
                    }
                }
            }
           
            
             
            
            return numOfPlaceholders;
        }


        internal void ReturnBlocksToLibrary()
        {
           
            foreach (CodeBlockPanel panel in containedCodeBlockPanelList)
            {
                // Works from the list cached by the last refresh, not from a fresh scan.
                panel.ReturnBlockToLibrary();
            }
            containedCodeBlockPanelList.Clear();
        }

        internal List<CodeBlockPanel> GetContainedCodeBlockPanels()
        {
            List<CodeBlockPanel> containedPanels = new List<CodeBlockPanel>();
            GameObject child = null;
            CodeBlockPanel panel = null;
            int numOfLoopsAfterIndex = 1;
            int numOfEndLoopsAfterIndex = 0;
            for (int i = transform.GetSiblingIndex() + 1; i < transform.parent.childCount; i++)
            {
                child = transform.parent.GetChild(i).gameObject;
                panel = child.GetComponent<CodeBlockPanel>();
                if(panel)
                {
                    containedPanels.Add(panel);
                }
                if(child.tag == "Loop")
                {
                    numOfLoopsAfterIndex++;
                    // Skips a nested loop's contents by jumping to just before its end panel. The
                    // next step meets that EndLoop, which matches the raised loop count, so the
                    // scan goes on. Only the nested loop's own panel is added. A child tagged Loop
                    // must carry a CodeBlockPanel with a loop section.
                    i = panel.loopSection.endLoopPanel.transform.GetSiblingIndex() - 1;
                } else if (child.tag == "EndLoop")
                {
                    numOfEndLoopsAfterIndex++;
                    if(numOfEndLoopsAfterIndex == numOfLoopsAfterIndex)
                    {
                        break;
                    }
                }
            }
            if (containedPanels.Count == 0)
            {
                // The flag keeps ClearHighlightedDivider from hiding this placeholder when
                // highlighting moves elsewhere.
                codeBlockPanel.bottomDivider.placeholderObject.SetActive(true);
                codeBlockPanel.bottomDivider.loopFirstPlaceholder = true;
            }

            return containedPanels;
        }

        internal bool Evaluate()
        {
            //For each codeBlock in list, treat evaluation as a boolean. Apply NOT, OR or AND Statement on list
            int truesOccured = 0;
            int falseOccured = 0;

            if(iterationsPanel)
            {
                iterationsPanel.gameObject.SetActive(true);
                // Shows a 1-based count. With maxIterations 3, currentIteration values 0, 1 and 2
                // return true. At 3 the panel reads "4 / 3" and returns false.
                iterationsPanelCurrentText.text = "" + (currentIteration + 1);
                iterationsPanelTargetText.text = "" + maxIterations;
                if (currentIteration < maxIterations)
                {
                    DisplayTick();
                    return true;
                }
                else
                {
                    DisplayCross();
                    return false;
                }
            } else
            {
                // Only one condition is evaluated, so each counter ends at 0 or 1. AND and OR both
                // return the condition's result, and NOT returns its inverse.
                if (((ConditionCodeBlock)conditionsCodeBlock.codeBlock).Evaluate())
                {
                    DisplayTick();
                    truesOccured++;
                }
                else
                {
                    DisplayCross();
                    falseOccured++;
                }
                if (booleanMode == BooleanType.OR && truesOccured >= 1)
                {
                    return true;
                }
                else if (booleanMode == BooleanType.AND && (falseOccured == 0))
                {
                    return true;
                }
                else if (booleanMode == BooleanType.NOT && (truesOccured == 0))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        }


        internal void SetFirstPlaceholder()
        {
            
            // Shows the drop placeholder only when the cached contents list is empty.
            if (containedCodeBlockPanelList.Count <= 0)
            {
                Divider divider = codeBlockPanel.bottomDivider;
                divider.placeholderObject.SetActive(true);
                divider.loopFirstPlaceholder = true;
            }
        }

        internal void RemoveEndBlock()
        {
            if(endLoopPanel)
            {
                Destroy(endLoopPanel.gameObject);
                // Destroy waits until the end of the frame, so loopEndDivider can still be read
                // after the panel's Destroy call.
                Destroy(endLoopPanel.loopEndDivider.gameObject);
            }
        }

        internal EndLoopPanel SpawnLoopEnd(int index)
        {
            // Inserts the end panel at the given index in this loop's holder, with the loop's
            // colour. Its image is set to the loop's indent, and a divider with the same indent is
            // added just after it. Example: index 5 puts the end panel at 5 and the divider at 6.
            GameObject endLoopGameObject = Instantiate(GameController.Instance.currentCodeInterfacePanel.library.endLoopCodeBlockPanelPrefab, codeBlockPanel.holder.transform);
            EndLoopPanel endLoopPanel = endLoopGameObject.GetComponent<EndLoopPanel>();
            endLoopPanel.transform.SetSiblingIndex(index);
            this.endLoopPanel = endLoopPanel;
            endLoopPanel.loopStart = this;
            endLoopPanel.image.color = codeBlockPanel.image.color;

            RectTransform rect = (RectTransform)codeBlockPanel.image.transform;

            float indentX = rect.anchoredPosition.x;

            Divider divider = codeBlockPanel.holder.AddDivider(index + 1, indentX);

            endLoopPanel.loopEndDivider = divider;

            RectTransform endLoopRect = (RectTransform)endLoopPanel.image.transform;

            endLoopRect.anchoredPosition = new Vector2(indentX, 0);
            return endLoopPanel;
        }

        internal void DisplayTick()
        {
            tickOrCrossImage.enabled = true;
            tickOrCrossImage.sprite = tickSprite;
        }

        internal void DisplayCross()
        {
            tickOrCrossImage.enabled = true;
            tickOrCrossImage.sprite = crossSprite;
        }


    }
    
}
