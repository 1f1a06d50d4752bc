using Cube;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CodeBlocks
{
    /// <summary>
    /// One code block on screen: a stacked library copy, a block placed in a sequence, a loop's
    /// condition or a function. Blocks are dragged from the library onto a sequence's dividers and
    /// back; a click fast-adds or fast-removes them, or cycles a condition's colour.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CodeBlockPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        internal static CodeBlockPanel blockBeingDragged;

        public Image image;
        [SerializeField] Image symbolImage;
        public TextMeshProUGUI upperDisplayText;
        public TextMeshProUGUI numOfBlocksText;
        public Color placeHolderColor = new Color(1f, 1f, 1f, 0.3f);
        public LoopCodeBlockSection loopSection;
        public ConditionCodeBlockSection conditionSection;
        public FunctionCodeBlockSection functionSection;

        internal CodeBlockHolder holder;
        internal Divider bottomDivider;
        internal CodeBlock codeBlock;
        internal CodeBlock.CodeBlockType codeBlockType;
        internal bool isPlaceholder;

        bool inLibrary = true;
        /// <summary>
        /// The stock count is only shown while the block sits in the library.
        /// </summary>
        internal bool InLibrary
        {
            get => inLibrary;
            set
            {
                inLibrary = value;
                if (numOfBlocksText)
                {
                    numOfBlocksText.gameObject.SetActive(value);
                }
            }
        }

        static CodeInterfacePanel Interface => GameController.Instance.currentCodeInterfacePanel;

        /// <summary>
        /// The nearest divider of a shown sequence within the detection distance of the screen
        /// point, or null. Dividers already taken out of their holder's list do not count.
        /// </summary>
        internal static Divider GetClosestDivider(Vector3 screenPos)
        {
            Divider closest = null;
            float closestDistance = float.MaxValue;
            foreach (Divider divider in FindObjectsOfType<Divider>())
            {
                CodeBlockHolder dividerHolder = divider.codeBlockHolder;
                if (!dividerHolder || !dividerHolder.sequencePanel || !dividerHolder.dividerList.Contains(divider))
                {
                    continue;
                }
                float distance = Vector2.Distance(screenPos, divider.transform.position);
                if (distance < closestDistance && distance <= dividerHolder.sequencePanel.interfacePanel._codeBlockDetectionDistance)
                {
                    closestDistance = distance;
                    closest = divider;
                }
            }
            return closest;
        }

        internal void Init(CodeBlock block)
        {
            codeBlock = block;
            codeBlockType = block.type;
            upperDisplayText.text = block.upperDisplayName;
            if (conditionSection)
            {
                image.color = ((ConditionCodeBlock)block).color;
                conditionSection.Init();
            }
        }

        internal void SetSymbol()
        {
            CodeBlockLibraryPanel library = Interface.library;
            Sprite symbol = codeBlock is MoveForwardCommand ? library.forwardSymbol
                : codeBlock is RotateLeftCommand ? library.leftSymbol
                : codeBlock is RotateRightCommand ? library.rightSymbol : null;
            if (symbol)
            {
                symbolImage.sprite = symbol;
            }
        }

        internal void AddLocalisation()
        {
            LeanLocalizedTextMeshPro localized = upperDisplayText.GetComponent<LeanLocalizedTextMeshPro>();
            if (!localized)
            {
                localized = upperDisplayText.gameObject.AddComponent<LeanLocalizedTextMeshPro>();
            }
            localized.PhraseName = codeBlock.upperDisplayName;
            localized.UpdateLocalization();
        }

        /// <summary>
        /// From the library: takes this block (a copy for functions, while uses are left) off its
        /// stack, unless it is the placeholder, its type is locked or the program runs. From a
        /// sequence: takes it out with its divider, and a loop with its body and end block, unless
        /// removal is barred or the program runs. A null event (a forced return) skips those bars
        /// and leaves library blocks alone.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (codeBlockType == CodeBlock.CodeBlockType.Condition)
            {
                return;
            }
            CodeBlockSequencePanel sequence = Interface.sequence;
            if (InLibrary)
            {
                if (eventData == null || isPlaceholder || sequence.isExecuting)
                {
                    return;
                }
                if (functionSection)
                {
                    // A call takes one of the function uses collected.
                    if (functionSection.isDraggable && Interface.library.functionsUsed < Interface.library.functionUses)
                    {
                        CodeBlockPanel call = Instantiate(this, Interface.transform);
                        if (call.functionSection.slotHolder != functionSection.slotHolder)
                        {
                            Destroy(call.functionSection.slotHolder.gameObject);
                        }
                        call.functionSection.slotHolder = functionSection.slotHolder;
                        call.StartDrag();
                    }
                    return;
                }
                CodeBlockTypePanel typePanel = transform.parent.GetComponent<CodeBlockTypePanel>();
                if (typePanel.Locked)
                {
                    return;
                }
                StartDrag();
                typePanel.SetNumOfBlocksText();
                return;
            }
            if (eventData != null && (sequence.isExecuting || !sequence.RemovalAllowed))
            {
                return;
            }
            TakeOutOfHolder();
            StartDrag();
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!blockBeingDragged)
            {
                return;
            }
            blockBeingDragged.transform.position = eventData.position;
            Divider.SetHighlightedDivider(GetClosestDivider(eventData.position));
        }

        /// <summary>
        /// Drops the dragged block on the divider nearest the pointer, or returns it to the library
        /// when none is in reach or the event is null.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            CodeBlockPanel panel = blockBeingDragged;
            if (!panel)
            {
                return;
            }
            if (eventData != null)
            {
                Divider.SetHighlightedDivider(GetClosestDivider(eventData.position));
            }
            if (eventData != null && Divider.Highlighted_Divider)
            {
                Drop(Divider.Highlighted_Divider.codeBlockHolder);
            }
            else
            {
                blockBeingDragged = null;
                panel.ReturnBlockToLibrary();
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (codeBlockType == CodeBlock.CodeBlockType.Condition)
            {
                if (conditionSection.image.raycastTarget)
                {
                    conditionSection.ToggleBetweenColours();
                }
                return;
            }
            if (InLibrary && functionSection)
            {
                if (functionSection.slotHolder)
                {
                    Interface.DisplayFunction(functionSection);
                }
                return;
            }
            if (InLibrary && GameController.Instance.allowFastAdd)
            {
                OnBeginDrag(eventData);
                if (blockBeingDragged == this)
                {
                    if (Divider.Highlighted_Divider)
                    {
                        Divider.ClearHighlightedDivider();
                    }
                    Drop(Interface.sequence.codeBlockHolder);
                }
            }
            else if (!InLibrary && GameController.Instance.allowFastRemove)
            {
                OnBeginDrag(eventData);
                OnEndDrag(null);
            }
        }

        /// <summary>
        /// Puts the block back on its type's stack; a loop takes its body back too and its condition
        /// returns to the default colour. A function call is simply removed.
        /// </summary>
        internal void ReturnBlockToLibrary()
        {
            if (loopSection)
            {
                loopSection.ReturnBlocksToLibrary();
                loopSection.RemoveConditionImages();
                if (loopSection.conditionsCodeBlock)
                {
                    loopSection.conditionsCodeBlock.conditionSection.ResetColourAndInteractability();
                }
            }
            if (functionSection)
            {
                Destroy(gameObject);
                return;
            }
            CodeBlockTypePanel typePanel = Interface.library.GetTypePanelForCodeBlock(codeBlock);
            transform.SetParent(typePanel.transform, false);
            image.rectTransform.anchoredPosition = Vector2.zero;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
            InLibrary = true;
            typePanel.SetNumOfBlocksText();
        }

        void StartDrag()
        {
            transform.SetParent(Interface.transform);
            GetComponent<CanvasGroup>().blocksRaycasts = false;
            blockBeingDragged = this;
        }

        void Drop(CodeBlockHolder target)
        {
            target.OnDrop();
            if (Divider.Highlighted_Divider)
            {
                Divider.ClearHighlightedDivider();
            }
        }

        /// <summary>
        /// Removes the block and its divider from its holder. A loop first gathers its body, which
        /// travels under it, and drops its end block, so that CodeBlockHolder.OnDrop can lay it out
        /// again from containedCodeBlockPanelList.
        /// </summary>
        void TakeOutOfHolder()
        {
            if (loopSection)
            {
                loopSection.containedCodeBlockPanelList = loopSection.GetContainedCodeBlockPanels();
                foreach (CodeBlockPanel panel in loopSection.containedCodeBlockPanelList)
                {
                    panel.TakeOutOfHolder();
                    panel.transform.SetParent(transform);
                }
                holder.dividerList.Remove(loopSection.endLoopPanel.loopEndDivider);
                loopSection.RemoveEndBlock();
                loopSection.endLoopPanel = null;
            }
            if (functionSection)
            {
                Interface.library.functionsUsed--;
            }
            holder.codeBlockPanelList.Remove(this);
            holder.dividerList.Remove(bottomDivider);
            Destroy(bottomDivider.gameObject);
            holder = null;
        }
    }
}
