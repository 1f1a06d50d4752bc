/*
 * Sits on a tutorial page. It limits the code-block library while the page is enabled and advances
 * the tutorial once the player's sequence holds a matching block. OnEnable locks the library
 * panels from GetUnNeededCodeBlockTypePanelsInLibrary, blocks removal from the sequence and makes
 * the interface and HUD canvas groups non-interactive. OnDisable undoes this. Update scans the
 * sequence each frame, unless requiredExecute is set, and calls ConditionMet on the first match.
 * ConditionMet unlocks the panels and calls back into the Tutorial that Tutorial.Awake assigned.
 */
using CodeBlocks;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cube
{
    public class TutorialConditionChecker : MonoBehaviour
    {
        [SerializeField] private CodeBlock.CodeBlockType requiredCodeBlockType;
        [SerializeField] internal bool requiredExecute;
        [SerializeField] [Range(0, 9)] private int optionalLoopNumber;
        [SerializeField] private string optionalIfOrWhileColorName;
        [SerializeField] private string optionalCodeBlockName;
        /// <summary>
        /// -1 accepts any position; other values are matched against the panel's sibling index in
        /// Update.
        /// </summary>
        [SerializeField] [Range(-1, 10)] private int optionalBlockListIndex = -1;
        private CodeBlockSequencePanel sequencePanel;
        internal Tutorial tutorial;


        private void OnEnable() {
            // Read again on every enable, and in each Update, because the current code interface
            // panel can change.
            sequencePanel = GameController.Instance.currentCodeInterfacePanel.sequence;
            sequencePanel.RemovalAllowed = false;
            DisableUnNeededCodeBlocks();
        }

        private void OnDisable() {
            sequencePanel.RemovalAllowed = true;
            EnableUnNeededCodeBlocks();
        }

        void EnableUnNeededCodeBlocks() {
            foreach (CodeBlockTypePanel panel in sequencePanel.interfacePanel.library.blockTypePanelList) {
                panel.Locked = false;
            }
            sequencePanel.interfacePanel.canvasGroup.interactable = true;
            SpawnDependencies.Instance.levelHUDScript.canvasGroup.interactable = true;
        }

        void DisableUnNeededCodeBlocks() {
            //enable all blocks
            foreach (CodeBlockTypePanel panel in sequencePanel.interfacePanel.library.blockTypePanelList) {
                panel.Locked = false;
            }
            //disable unneeded blocks
            List<CodeBlockTypePanel> blocked = GetUnNeededCodeBlockTypePanelsInLibrary();
            foreach (CodeBlockTypePanel panel in blocked) {
                panel.Locked = true;
            }

            sequencePanel.interfacePanel.canvasGroup.interactable = false;
            SpawnDependencies.Instance.levelHUDScript.canvasGroup.interactable = false;
        }

        /// <summary>
        /// Builds the list of panels to lock. A panel stays unlocked only if its type is
        /// requiredCodeBlockType, its class name equals optionalCodeBlockName when that is set, and
        /// neither a loop number of at least 1 nor a colour name is set.
        /// </summary>
        List<CodeBlockTypePanel> GetUnNeededCodeBlockTypePanelsInLibrary() {
            List<CodeBlockTypePanel> panels = new List<CodeBlockTypePanel>();
            foreach (CodeBlockTypePanel panel in sequencePanel.interfacePanel.library.blockTypePanelList) {
                if (panel.blockType.type != requiredCodeBlockType) {
                    panels.Add(panel);
                    continue;
                }
                if (!string.IsNullOrEmpty(optionalCodeBlockName)) {
                    // Compares the runtime class name of the block type, so the name must match
                    // exactly, including case.
                    if (panel.blockType.GetType().Name != optionalCodeBlockName) {
                        panels.Add(panel);
                        continue;
                    }
                }
                if (optionalLoopNumber >= 1) {
                    panels.Add(panel);
                    continue;
                }
                if (!string.IsNullOrEmpty(optionalIfOrWhileColorName)) {
                    panels.Add(panel);
                    continue;
                }
            }
            return panels;
        }

        void Update() {
            sequencePanel = GameController.Instance.currentCodeInterfacePanel.sequence;
            // Pages that need execution do not scan; Tutorial turns on the execute button for
            // them.
            if (requiredExecute) return;
            
            List<CodeBlockPanel> panels = sequencePanel.codeBlockHolder.codeBlockPanelList;
            CodeBlockPanel _cbPanel = null;
            if (panels.Count >= 1) {
                for (int i = 0; i < panels.Count; i++) {
                    _cbPanel = panels[i];
                    if (_cbPanel.codeBlockType != requiredCodeBlockType) continue;

                    // Sibling index plus one must equal twice the setting: index 1 matches sibling
                    // 1, index 2 matches sibling 3, and index 0 never matches.
                    if (optionalBlockListIndex != -1 && _cbPanel.transform.GetSiblingIndex() + 1 != (optionalBlockListIndex * 2)) continue;
                    
                    if (!string.IsNullOrEmpty(optionalCodeBlockName)) {
                        if (_cbPanel.codeBlock.GetType().Name != optionalCodeBlockName) continue;
                    }

                    // Only checked when the panel has a loop section. The dropdown's selected text
                    // is parsed with Convert.ToInt32, which throws FormatException on non-numeric
                    // text.
                    if (optionalLoopNumber != 0 && _cbPanel.loopSection) {
                        if(Convert.ToInt32(_cbPanel.loopSection.iterationsDropDown.options[_cbPanel.loopSection.iterationsDropDown.value].text) != optionalLoopNumber)
                            continue;
                    }

                    // With no colour required the check short-circuits, so the loop section is not
                    // read.
                    if (string.IsNullOrEmpty(optionalIfOrWhileColorName) || !_cbPanel.loopSection.conditionsCodeBlock) {
                        ConditionMet();
                        // Only the first match counts; OpenNextPanel deactivates this page, and
                        // OnDisable ends the frame-by-frame checks.
                        break;
                    }

                    if (ColorMatches(optionalIfOrWhileColorName, (ConditionCodeBlock)_cbPanel.loopSection.conditionsCodeBlock.codeBlock)) {
                        ConditionMet();
                        break;
                    }
                }
            }
        }

        bool ColorMatches(string optionalColorName, ConditionCodeBlock condition) {
            // Only the exact names "Yellow", "Red", "Green" and "Blue" can match; any other name
            // returns false.
            if (optionalColorName == "Yellow" && condition.color == ConditionCodeBlock.Yellow_Color
                || optionalColorName == "Red" && condition.color == ConditionCodeBlock.Red_Color
                || optionalColorName == "Green" && condition.color == ConditionCodeBlock.Green_Color
                || optionalColorName == "Blue" && condition.color == ConditionCodeBlock.Blue_Color)
                return true;
            return false;
        }

        /// <summary>
        /// Throws for Condition and Command types; otherwise returns the loop section of the last
        /// panel of that type, or null when none is present.
        /// </summary>
        LoopCodeBlockSection GetLastLoopSectionOfType(CodeBlock.CodeBlockType requiredCodeBlockType) {
            if (requiredCodeBlockType == CodeBlock.CodeBlockType.Condition || requiredCodeBlockType == CodeBlock.CodeBlockType.Command) {
                throw new InvalidOperationException();
            }

            LoopCodeBlockSection _lcbSection = null;
            foreach (CodeBlockPanel _cbPanel in sequencePanel.codeBlockHolder.codeBlockPanelList) {
                if (_cbPanel.codeBlockType == requiredCodeBlockType) {
                    _lcbSection = _cbPanel.loopSection;
                }
            }
            return _lcbSection;
        }

        /// <summary>
        /// Returns the matching panels in sequence order, or an empty list.
        /// </summary>
        List<CodeBlockPanel> GetBlockTypeInstancesInSequence(CodeBlock.CodeBlockType requiredCodeBlockType) {
            List<CodeBlockPanel> foundBlocks = new List<CodeBlockPanel>();
            foreach (CodeBlockPanel _cbPanel in sequencePanel.codeBlockHolder.codeBlockPanelList) {
                if (_cbPanel.codeBlockType == requiredCodeBlockType) {
                    foundBlocks.Add(_cbPanel);
                }
            }
            return foundBlocks;
        }

        void ConditionMet() {
            // Unlike OnDisable, this does not restore RemovalAllowed; that happens when the page
            // is deactivated.
            foreach (CodeBlockTypePanel panel in sequencePanel.interfacePanel.library.blockTypePanelList) {
                panel.Locked = false;
            }
            sequencePanel.interfacePanel.canvasGroup.interactable = true;
            SpawnDependencies.Instance.levelHUDScript.canvasGroup.interactable = true;
            tutorial.OpenNextPanel();
        }

    }

}
