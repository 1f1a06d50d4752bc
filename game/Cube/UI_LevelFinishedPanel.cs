/*
 * Panel shown when a level ends. It reveals its buttons after buttonDelay and offers next level,
 * restart and level select. Each action closes the panel with CloseRoutine before loading or
 * navigating.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class UI_LevelFinishedPanel : UI_Menu
    {
        public string levelName;
        [SerializeField] protected PanelProgress progressPanel;
        [SerializeField] protected UIController buttonsUIController;
        [SerializeField] float buttonDelay;

        public override void OpenMenu()
        {
            // Buttons appear only after buttonDelay, so they hide in Reset and are shown again
            // here.
            base.OpenMenu();

            StartCoroutine(ShowButtonsAfterProgressRoutine());
        }

        private IEnumerator ShowButtonsAfterProgressRoutine()
        {
            yield return new WaitForSeconds(buttonDelay);
            buttonsUIController.Show();
        }

        public virtual void Reset()
        {
            buttonsUIController.Hide();

            // Re-enables buttons found under the panel. GetComponentsInChildren skips inactive
            // objects by default.
            foreach (Button button in GetComponentsInChildren<Button>())
            {
                button.interactable = true;
            }
        }

        public void GoToNextLevel()
        {
            StartCoroutine(GoToNextLevelRoutine());
        }

        IEnumerator GoToNextLevelRoutine()
        {
            var curLevelIndex = LevelListController.GetStandardLevels().Levels.IndexOf(GameController.Instance._currentLevel);

            // Only advances when a later standard level exists. On the last level nothing happens.
            if (curLevelIndex < LevelListController.GetStandardLevels().Levels.Count - 1)
            {
                Level nextLevel = LevelListController.GetStandardLevels().Levels[curLevelIndex + 1];

                yield return StartCoroutine(CloseRoutine());
                // Loading is started but not awaited, so the player is unfrozen in the same frame
                // the load begins.
                StartCoroutine(LevelLoader.LoadLevel(nextLevel));
                GameObject.FindGameObjectWithTag("Player").GetComponent<CubeMovement>().Unfreeze();
            }
        }

        public void RestartLevel()
        {
            StartCoroutine(RestartRoutine());
        }

        IEnumerator RestartRoutine()
        {
            yield return StartCoroutine(CloseRoutine());
            StartCoroutine(LevelLoader.LoadLevel(GameController.Instance._currentLevel));
            GameObject.FindGameObjectWithTag("Player").GetComponent<CubeMovement>().Unfreeze();
        }

        public void OpenLevelSelect()
        {
            StartCoroutine(OpenLevelSelectRoutine());
        }

        IEnumerator OpenLevelSelectRoutine()
        {
            yield return StartCoroutine(CloseRoutine());
            // The transition covers the screen before the level is unloaded and is removed
            // afterwards, so the unload happens behind it.
            yield return StartCoroutine(UI_MainMenuController.ShowTransition());
            LevelLoader.UnloadCurrentLevel();
            yield return StartCoroutine(UI_MainMenuController.HideTransition());
            yield return StartCoroutine(UI_MainMenuController.OpenLevelSelect());
        }
    }
}
