using Cube;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CodeBlocks
{
    /// <summary>
    /// Holds one vertical sequence of code blocks with a divider above each drop slot.
    /// codeBlockPanelList and dividerList are kept in step by OnDrop and Clear, and the first
    /// divider is never removed.
    /// </summary>
    [System.Serializable]
    [RequireComponent(typeof(VerticalLayoutGroup))]
    public class CodeBlockHolder : MonoBehaviour
    {
        [SerializeField] internal List<CodeBlockPanel> codeBlockPanelList = new List<CodeBlockPanel>();
        [SerializeField] internal List<Divider> dividerList = new List<Divider>();
        [SerializeField] internal GameObject newDividerPrefab;
        public CodeBlockSequencePanel sequencePanel;
        VerticalLayoutGroup layoutGroup;
        Divider topDivider;
        int lastNumOfCodeBlocks;

        // Gets the value from GameController
        static float Indent_Width
        {
            get
            {
                return GameController.Instance.Indent_Width;
            }
        }

        /// <summary>
        /// Holders inside a function sequence and the conditions area return early, so they never
        /// get a top divider; a function sequence gets one like the main sequence.
        /// </summary>
        public void Start()
        {
            layoutGroup = GetComponent<VerticalLayoutGroup>();
            // Skip actions for holders inside functions and for the conditions area
            if (transform.parent.tag == "FunctionSequence" || name == "ConditionsArea")
            {
                return;
            }
            else if (tag == "BlockSequence")
            {
                // If the holder does not partian any function or loop, do nothing
            }
            else // First placeholder of loops should not be visible
            {
                // Loop bodies keep their first placeholder panel hidden and use the top divider as
                // the visible drop target instead.
                if (codeBlockPanelList.Count > 0)
                {
                    // Make sure the first placeholder of loops are not visible
                    codeBlockPanelList[0].gameObject.SetActive(false);
                }
            }
            // Add the top divider
            topDivider = AddDivider(0, 0);
            // The top divider starts as the visible first placeholder so an empty holder still
            // offers a drop target.
            topDivider.placeholderObject.SetActive(true);
            topDivider.loopFirstPlaceholder = true;
        }

        void Update()
        {
            // Once the sequence is emptied, the top divider becomes the first placeholder again,
            // since every other divider has gone with its block.
            if (codeBlockPanelList.Count == 0 && topDivider)
            {
                topDivider.placeholderObject.SetActive(true);
                topDivider.loopFirstPlaceholder = true;
            }
            // The scroll runs once per change in block count, so a holder that stays the same size
            // does not fight the user's own scrolling.
            if (GameController.Instance.Placement_Auto_Scroll_To_New_Indent && lastNumOfCodeBlocks != codeBlockPanelList.Count)
            {
                if (codeBlockPanelList.Count > 0)
                {
                    // Scroll to the latest block
                    ScrollXToBlock(codeBlockPanelList.Last());
                }
                lastNumOfCodeBlocks = codeBlockPanelList.Count;
            }
        }

        // Gets the maximum width of all code blocks placed
        internal float GetMaxWidthNeeded()
        {
            // Only the rightmost block end counts; indented blocks inside loops start further
            // right because of their anchored x.
            float blockEnd;
            float maxPos = 0;
            foreach (CodeBlockPanel panel in codeBlockPanelList)
            {
                // Distance from beginning to end of this code block:
                // anchoredPosition to get distance from 0 to start of code block
                // + rect.width to get the rest of the distance
                blockEnd = panel.image.rectTransform.anchoredPosition.x + panel.image.rectTransform.rect.width;
                if (blockEnd > maxPos)
                {
                    maxPos = blockEnd;
                }
            }
            // Current width + 50 for spacing between end of blocks and container + 50 for half the pointer at the beginning
            float maxWidth = maxPos + 50 + 50 + layoutGroup.padding.left + layoutGroup.padding.right;
            return maxWidth;
        }

        // Scroll to the given code block horizontally
        internal void ScrollXToBlock(CodeBlockPanel panel)
        {
            if (sequencePanel)
            {
                float containerLength = sequencePanel.scrollRect.viewport.rect.width;
                float blockBegin = panel.image.rectTransform.anchoredPosition.x;
                // Add extra offset for loops and for placeholders
                // To compensate for the fact that position gets stored BEFORE the indent is added:
                // if the block is a loop and the loop sequence area is NOT being executed (i.e. the box is empty)
                // extend the size of the "box" by one more unit to compensate for a blank placeholder
                // that didn't have a chance to get calculated
                if (panel.loopSection && sequencePanel && !(sequencePanel.isExecuting))
                {
                    blockBegin += Indent_Width;
                }
                // If the loop body is shown, include it in the width
                if (panel.loopSection && panel.loopSection.iterationsPanel && panel.loopSection.iterationsPanel.gameObject.activeSelf)
                {
                    blockBegin += panel.loopSection.iterationsPanel.rectTransform.rect.width;
                }
                // The pointer image sits in front of the highlighted block, so its width is added
                // to the block's begin.
                if (sequencePanel.highlightPanel.CodeBlockPanel == panel)
                {
                    blockBegin += sequencePanel.highlightPanel.pointerImage.rectTransform.rect.width;
                }
                int layoutPadding = layoutGroup.padding.left + layoutGroup.padding.right;
                float blockEnd = panel.image.rectTransform.rect.width + blockBegin + layoutPadding;

                // Extend the width of the code interface panel if the block's end is behind the current container width
                sequencePanel.scrollRect.content.sizeDelta = new Vector2(Mathf.Max(blockEnd, sequencePanel.scrollRect.content.sizeDelta.x),
                    sequencePanel.scrollRect.content.sizeDelta.y);
                // If the expanded end is still not smaller than the width, do the normal scroll action
                if (blockEnd > containerLength)
                {
                    // Not enough room; scroll to the end of the sequence
                    ScrollToXPos(1);
                }
            }
        }

        void LateUpdate()
        {
        }
        internal int GetNumberOfBlocks()
        {
            return codeBlockPanelList.Count();
        }

        internal void ReturnBlocksToLibrary()
        {
            // The loop works on a copy because each begin and end drag pair can take the panel out
            // of codeBlockPanelList while the loop runs.
            foreach (CodeBlockPanel panel in codeBlockPanelList.ToList())
            {
                panel.OnBeginDrag(null);
                panel.OnEndDrag(null);
            }
        }

        internal void Clear(bool returnBlocksToLibrary)
        {
            if (returnBlocksToLibrary)
            {
                ReturnBlocksToLibrary();
            }
            else
            {
                // Without a return, panels are destroyed outright and never go back to the library
                // counts.
                foreach (CodeBlockPanel panel in codeBlockPanelList)
                {
                    Destroy(panel.gameObject);
                }
                codeBlockPanelList.Clear();
            }
            ClearDividers();
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }

        private void ClearDividers()
        {
            // Everything but the first divider is removed; an empty dividerList would throw when
            // index 0 is read below.
            while (dividerList.Count > 1)
            {
                Destroy(dividerList.Last().gameObject);
                dividerList.Remove(dividerList.Last());
            }
            dividerList[0].indentTransform.anchoredPosition = new Vector2(0, 0);
        }

        internal void RemoveConditionImages()
        {
            foreach (CodeBlockPanel panel in codeBlockPanelList)
            {
                if (panel.loopSection)
                {
                    panel.loopSection.RemoveConditionImages();
                }
            }
        }

        public void OnDrop()
        {
            // With no blocks, the drop always goes under the top divider, whatever divider was
            // highlighted.
            if (codeBlockPanelList.Count == 0)
            {
                Divider.Highlighted_Divider = topDivider;
            }
            float dividerXindent = 0;
            if (Divider.Highlighted_Divider)
            {
                dividerXindent = Divider.Highlighted_Divider.indentTransform.anchoredPosition.x;
            }
            // The first placeholder flag is cleared on the target divider because a block now sits
            // under it.
            if (Divider.Highlighted_Divider && Divider.Highlighted_Divider.loopFirstPlaceholder)
            {
                Divider.Highlighted_Divider.loopFirstPlaceholder = false;
            }
            CodeBlockPanel panel = CodeBlockPanel.blockBeingDragged;
            if (!panel) { return; }
            panel.GetComponent<CanvasGroup>().blocksRaycasts = true;
            // Set parent to script holder
            panel.transform.SetParent(transform);
            // Index of placement: selected divider index +1
            int index = transform.childCount - 1;
            if (Divider.Highlighted_Divider)
            {
                index = Divider.Highlighted_Divider.transform.GetSiblingIndex() + 1;
            }
            else // Placed at the end of the holder
            {
                StartCoroutine(ScrollToEnd());
            }
            // The sibling index must be set before AddDivider so that index + 1 puts the new
            // divider directly under the block.
            panel.transform.SetSiblingIndex(index);
            codeBlockPanelList.Add(panel);
            panel.holder = this;
            // Highlighted_Divider is set so that the loop handling below always has a previous
            // divider to restore.
            if (!Divider.Highlighted_Divider)
            {
                Divider.Highlighted_Divider = dividerList.Last();
            }
            panel.image.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(dividerXindent, 0);
            Divider bottomDivider = AddDivider(index + 1, dividerXindent);
            panel.bottomDivider = bottomDivider;

            panel.InLibrary = false;
            // If the panel is a loop, add an end bracket and divider
            if (panel.loopSection)
            {
                Divider selectedDivider = Divider.Highlighted_Divider;
                Divider.Highlighted_Divider = bottomDivider;
                // The divider under a loop header is indented one step further, so blocks dropped
                // there are nested inside the loop.
                bottomDivider.SetXIndent(dividerXindent + Indent_Width);
                panel.loopSection.SpawnLoopEnd(index + 2);
                // Blocks already held by the loop are dropped again one at a time through a
                // recursive OnDrop. Each is placed under the previous block, or after the loop end
                // when that block is itself a loop, so their order is kept.
                foreach (CodeBlockPanel loopPanel in panel.loopSection.containedCodeBlockPanelList)
                {
                    // Put this code block into the loop area
                    CodeBlockPanel.blockBeingDragged = loopPanel;
                    OnDrop();
                    Divider.Highlighted_Divider = loopPanel.bottomDivider;
                    if (loopPanel.loopSection)
                    {
                        Divider.Highlighted_Divider = loopPanel.loopSection.endLoopPanel.loopEndDivider;
                    }
                }
                // The divider the user picked is restored once the nested drops have moved the
                // highlight.
                Divider.Highlighted_Divider = selectedDivider;
                panel.loopSection.SetFirstPlaceholder();
                if (panel.loopSection.iterationsDropDown)
                {
                    panel.loopSection.iterationsDropDown.interactable = true;
                }
                if (panel?.loopSection?.conditionsCodeBlock?.conditionSection)
                {
                    panel.loopSection.conditionsCodeBlock.conditionSection.image.raycastTarget = true;
                }
            }
            if (CodeBlockPanel.blockBeingDragged && CodeBlockPanel.blockBeingDragged.functionSection)
            {
                GameController.Instance.currentCodeInterfacePanel.library.functionsUsed++;
            }
            CodeBlockPanel.blockBeingDragged = null;

            AudioController.PlaySFX(AudioClipList.GetSFXClip(SFXEnum.CodeBlockDrop), false);
        }

        internal void ScrollYToBlock(CodeBlockPanel panel)
        {
            if (codeBlockPanelList.Count == 0) { return; }
            float viewLength = GetComponent<RectTransform>().rect.height;
            // Block location plus half codeblock height
            float blockLocation = panel.GetComponent<RectTransform>().anchoredPosition.y +
            panel.transform.GetComponent<RectTransform>().rect.height / 2;
            // Block location in new 0-1 range
            float blockLocPercentage = blockLocation / viewLength + 1;
            sequencePanel.scrollRect.verticalNormalizedPosition = blockLocPercentage;
        }

        internal void SetIterationDropdownsIteractable(bool interactable)
        {
            foreach (CodeBlockPanel panel in codeBlockPanelList)
            {
                if (panel.loopSection && panel.loopSection.iterationsDropDown)
                {
                    panel.loopSection.iterationsDropDown.interactable = interactable;
                }
            }
        }

        internal void SetConditionImageClickable(bool clickable)
        {
            foreach (CodeBlockPanel panel in codeBlockPanelList)
            {
                if (panel?.loopSection?.conditionsCodeBlock?.conditionSection)
                {
                    panel.loopSection.conditionsCodeBlock.conditionSection.image.raycastTarget = clickable;
                }
            }
        }

        void ScrollToXPos(float xFraction)
        {
            sequencePanel.scrollRect.horizontalNormalizedPosition = xFraction;
        }
        internal void ScrollToStartExternal()
        {
            StartCoroutine(ScrollToStart());
        }
        internal void ScrollToEndExternal()
        {
            StartCoroutine(ScrollToEnd());
        }
        IEnumerator ScrollToStart()
        {
            yield return new WaitForSeconds(0.01f);
            // The wait lets the layout settle before scrolling. With 8 or fewer blocks the list
            // needs no scrolling.
            if (sequencePanel && codeBlockPanelList.Count > 8)  // Do this only when the current block will be visible after scrolling
            {
                float newPosition = sequencePanel.scrollRect.verticalNormalizedPosition;
                // Each frame moves the view by newBlockScrollSpeed until the top is reached. A
                // speed of 0 or less would never end the loop.
                while (newPosition < 1)
                {
                    if (CodeBlockPanel.blockBeingDragged) // Repeatedly update in case of mouse movement
                    {
                        // Set the highlighted divider to be closest to mouse position to correct positions in between normal scrolling
                        Divider selectedDivider = CodeBlockPanel.GetClosestDivider(Input.mousePosition);
                        Divider.SetHighlightedDivider(selectedDivider);

                    }
                    newPosition += sequencePanel.newBlockScrollSpeed;
                    sequencePanel.scrollRect.verticalNormalizedPosition = newPosition;
                    yield return null;
                }
            }
        }

        IEnumerator ScrollToEnd()
        {
            yield return new WaitForSeconds(0.01f);
            if (sequencePanel && codeBlockPanelList.Count > 8)  // Do this only when the current block will be visible after scrolling
            {
                float newPosition = sequencePanel.scrollRect.verticalNormalizedPosition;
                // This scrolls down step by step until the bottom is reached. A speed of 0 or less
                // would keep it looping every frame.
                while (newPosition > 0)
                {
                    if (CodeBlockPanel.blockBeingDragged) // Repeatedly update in case of mouse movement
                    {
                        // Set the highlighted divider to be closest to mouse position to correct positions in between normal scrolling
                        Divider selectedDivider = CodeBlockPanel.GetClosestDivider(Input.mousePosition);
                        Divider.SetHighlightedDivider(selectedDivider);

                    }
                    newPosition -= sequencePanel.newBlockScrollSpeed;
                    sequencePanel.scrollRect.verticalNormalizedPosition = newPosition;
                    yield return null;
                }
            }
        }

        /// <summary>
        /// The divider is added to the end of dividerList whatever its sibling index, so the list
        /// order is creation order, not display order.
        /// </summary>
        internal Divider AddDivider(int index, float extraXIndent)
        {
            Divider divider = Instantiate(newDividerPrefab, transform).GetComponent<Divider>();
            divider.transform.SetSiblingIndex(index);
            dividerList.Add(divider);
            divider.codeBlockHolder = this;
            divider.indentTransform.anchoredPosition = new Vector2(divider.indentTransform.anchoredPosition.x + extraXIndent, divider.indentTransform.anchoredPosition.y);
            // The name number counts every divider under the parent, nested holders included, so
            // names are not indexes within this holder.
            int count = transform.parent.GetComponentsInChildren<Divider>().Count();
            divider.gameObject.name = "Divider_" + (count);
            return divider;
        }
    }
}
