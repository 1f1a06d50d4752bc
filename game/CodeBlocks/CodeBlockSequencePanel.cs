using System.Collections;
using BraneZa.Scriptables;
using Cube;
using UnityEngine;
using UnityEngine.UI;

namespace CodeBlocks
{
    /// <summary>
    /// A program area (the terminal's main sequence, or the function editor) and the runner that
    /// plays the main sequence on the robot, block by block in on-screen order.
    /// </summary>
    public class CodeBlockSequencePanel : MonoBehaviour
    {
        public CodeBlockHolder codeBlockHolder;
        [SerializeField] internal CodeInterfacePanel interfacePanel;
        public ScrollRect scrollRect;
        public Button executeButton;
        public CodeBlockHighlightPanel highlightPanel;
        public float newBlockScrollSpeed = 0.05f;
        [SerializeField] ScriptableValueBool isTerminalExecuting;

        internal bool isExecuting;
        internal bool RemovalAllowed { get; set; } = true;
        public bool IsFastForward { get; private set; }
        Coroutine run;

        void Awake()
        {
            if (executeButton)
            {
                executeButton.onClick.AddListener(Execute);
            }
        }

        void OnEnable()
        {
            if (executeButton)
            {
                TutorialControl.Instance.executeButton = executeButton;
            }
        }

        /// <summary>
        /// The execute button: restores the puzzle and runs the program.
        /// </summary>
        public void Execute()
        {
            if (!isExecuting)
            {
                run = StartCoroutine(Run());
            }
        }

        /// <summary>
        /// The fast-forward button: scales every wait and speeds up the robot's animations.
        /// </summary>
        public void ToggleFastForward()
        {
            IsFastForward = !IsFastForward;
            Robot robot = interfacePanel.terminal.targetRobot;
            if (robot)
            {
                robot.animator.speed = IsFastForward ? 1f / interfacePanel.fastForwardWaitMultiplier : 1f;
            }
        }

        /// <summary>
        /// Stops a run and sends the program's blocks back to the library, ready for
        /// CodeBlockLibraryPanel.ClearCodeBlocks to count them back to the player.
        /// </summary>
        internal void StopExecution(bool puzzleCompleted, bool returningToMainMenu)
        {
            if (run != null)
            {
                StopCoroutine(run);
                run = null;
            }
            SetExecuting(false);
            codeBlockHolder.Clear(true);
        }

        /// <summary>
        /// Shows the function's blocks here for editing, in place of the holder shown before (if
        /// its function was not deleted).
        /// </summary>
        internal void DisplayFunction(FunctionCodeBlockSection functionSection)
        {
            if (codeBlockHolder)
            {
                codeBlockHolder.gameObject.SetActive(false);
            }
            codeBlockHolder = functionSection.slotHolder;
            codeBlockHolder.sequencePanel = this;
            codeBlockHolder.transform.SetParent(scrollRect.content, false);
            codeBlockHolder.gameObject.SetActive(true);
        }

        IEnumerator Run()
        {
            SetExecuting(true);
            TutorialControl.Instance.HideHints();
            interfacePanel.terminal.ResetAffectedObjects();
            // The respawned robot sets itself up in Start, on the next frame.
            yield return null;
            yield return RunBlocks(codeBlockHolder.transform, 0, codeBlockHolder.transform.childCount);
            if (!isExecuting)
            {
                yield break;
            }
            run = null;
            SetExecuting(false);
        }

        /// <summary>
        /// Runs the blocks among children first to end - 1. A loop or if repeats the children up to
        /// its end block while LoopCodeBlockSection.Evaluate holds (an if at most once); a function
        /// runs its own holder; a command goes to the terminal and, once the robot has acted, a
        /// bot exit ends the run.
        /// </summary>
        IEnumerator RunBlocks(Transform blocks, int first, int end)
        {
            for (int i = first; i < end; i++)
            {
                CodeBlockPanel panel = blocks.GetChild(i).GetComponent<CodeBlockPanel>();
                if (!panel)
                {
                    continue;
                }
                Highlight(blocks, panel);
                if (panel.loopSection)
                {
                    LoopCodeBlockSection loop = panel.loopSection;
                    int loopEnd = loop.endLoopPanel.transform.GetSiblingIndex();
                    bool once = panel.codeBlockType == CodeBlock.CodeBlockType.If;
                    loop.currentIteration = 0;
                    while (!(once && loop.currentIteration > 0) && loop.Evaluate())
                    {
                        yield return new WaitForSeconds(interfacePanel.StartLoopSuccessWaitTime);
                        yield return RunBlocks(blocks, i + 1, loopEnd);
                        if (!isExecuting)
                        {
                            yield break;
                        }
                        Highlight(blocks, panel);
                        yield return new WaitForSeconds(interfacePanel.EndLoopWaitTime);
                        loop.currentIteration++;
                    }
                    if (!once || loop.currentIteration == 0)
                    {
                        yield return new WaitForSeconds(interfacePanel.StartLoopFailureWaitTime);
                    }
                    i = loopEnd;
                }
                else if (panel.functionSection)
                {
                    Transform function = panel.functionSection.slotHolder ? panel.functionSection.slotHolder.transform : null;
                    if (function)
                    {
                        yield return RunBlocks(function, 0, function.childCount);
                        if (!isExecuting)
                        {
                            yield break;
                        }
                    }
                }
                else
                {
                    Terminal terminal = interfacePanel.terminal;
                    terminal.ExecuteCommand((CommandCodeBlock)panel.codeBlock);
                    yield return new WaitForSeconds(interfacePanel.ExecuteWaitTime);
                    while (CommandQueue.Instance._terminalCommandQueueMap[terminal].Count > 0)
                    {
                        yield return null;
                    }
                    // On a bot exit the robot has already closed the terminal, which stopped this run.
                    if (terminal.targetRobot.CheckPositionForExit())
                    {
                        yield break;
                    }
                }
            }
        }

        void Highlight(Transform blocks, CodeBlockPanel panel)
        {
            // Function bodies run out of sight; their call block stays marked.
            if (blocks != codeBlockHolder.transform)
            {
                return;
            }
            highlightPanel.CodeBlockPanel = panel;
            codeBlockHolder.ScrollXToBlock(panel);
            codeBlockHolder.ScrollYToBlock(panel);
        }

        /// <summary>
        /// Locks editing (dropdowns, condition clicks, the execute button; drags check isExecuting)
        /// while a run lasts, and clears the run's marks either way.
        /// </summary>
        void SetExecuting(bool executing)
        {
            isExecuting = executing;
            isTerminalExecuting.Value = executing;
            executeButton.interactable = !executing;
            codeBlockHolder.SetIterationDropdownsIteractable(!executing);
            codeBlockHolder.SetConditionImageClickable(!executing);
            codeBlockHolder.RemoveConditionImages();
            highlightPanel.CodeBlockPanel = null;
        }
    }
}
