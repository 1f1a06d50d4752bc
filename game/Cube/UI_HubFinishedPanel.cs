/*
 * Level-finished panel variant for the end of a hub. On Reset it first shows the progress row,
 * then swaps it for the end-of-hub text after endHubTextDelayTarget seconds. It also switches on
 * the text for the current hub, and shows either the next-hub or the rate button depending on
 * whether this is the last standard level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    public class UI_HubFinishedPanel : UI_LevelFinishedPanel
    {
        [SerializeField] private GameObject endHubTextObj;
        [SerializeField] internal List<GameObject> endHubTextObjList;
        [SerializeField] private Button nextHubButton;
        [SerializeField] private Button rateButton;
        [SerializeField] private float endHubTextDelayTarget = 2.5F;

        private enum PanelDisplay
        {
            EndLevel,
            EndHub,
        }

        public override void Reset()
        {
            base.Reset();

            TogglePanelProgessGameObject(PanelDisplay.EndLevel);
            // The timer starts even when no current level is known, so the swap to the hub text
            // always happens.
            StartCoroutine(ShowTextRoutine());

            if (GameController.Instance
                && GameController.Instance._currentLevel != null)
            {
                DisableEndHubTextObjs();
                EnableTextObjForCurrentHub();
                DisableNextHubButtonIfLastLevel();
            }
        }

        private void DisableNextHubButtonIfLastLevel()
        {
            var curLevelIndex = LevelListController.GetStandardLevels().Levels.IndexOf(GameController.Instance._currentLevel);
            // With 10 standard levels, index 9 counts as last, so the rate button replaces
            // next-hub. An index of -1 counts as not last.
            bool isLastLevel = curLevelIndex >= LevelListController.GetStandardLevels().Levels.Count - 1;
            nextHubButton.gameObject.SetActive(!isLastLevel);
            rateButton.gameObject.SetActive(isLastLevel);
        }

        private void EnableTextObjForCurrentHub()
        {
            // Uses the inherited levelName field rather than the current level. Hub numbers are
            // 1-based, so hub 2 enables element 1.
            var hubNum = Level.GetHubNumForLevelID(levelName);
            endHubTextObjList[hubNum - 1].SetActive(true);
        }

        private void DisableEndHubTextObjs()
        {
            foreach (GameObject hubText in endHubTextObjList)
            {
                // Null entries in the list are skipped.
                if (hubText)
                {
                    hubText.SetActive(false);
                }
            }
        }

        private IEnumerator ShowTextRoutine()
        {
            var timer = 0F;

            while (timer < endHubTextDelayTarget)
            {
                yield return null;
                timer += Time.deltaTime;
            }

            TogglePanelProgessGameObject(PanelDisplay.EndHub);
        }

        private void TogglePanelProgessGameObject(PanelDisplay panelToDisplay)
        {
            // Everything is hidden first so exactly one of the two views is visible after the
            // switch.
            DisablePanels();

            switch (panelToDisplay)
            {
                case PanelDisplay.EndLevel:
                    progressPanel.gameObject.SetActive(true);
                    break;
                case PanelDisplay.EndHub:
                    endHubTextObj.gameObject.SetActive(true);
                    break;
            }
        }

        private void DisablePanels()
        {
            progressPanel.gameObject.SetActive(false);
            endHubTextObj.SetActive(false);
        }
    }
}
