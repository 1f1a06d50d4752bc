using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    public class UI_PauseMenu : UI_CameraChangeMenu
    {
        [SerializeField] Button _levelSelectButton;
        [SerializeField] Button _restartButton;
        [SerializeField] Button _continueButton;


        public void Reset()
        {
            _levelSelectButton.interactable = true;
            _restartButton.interactable = true;
            _continueButton.interactable = true;
        }



        public void ContinuePressed()
        {
            StartCoroutine(CloseRoutine());
            // UnPause is given whether any terminal is active.
            GameController.UnPause(Terminal.currentActiveTerminal == null);
            TutorialControl.Instance.ShowHints();
        }
        public void RestartPressed()
        {
            StartCoroutine(RestartRoutine());
        }
        IEnumerator RestartRoutine()
        {
            // The pause menu must finish closing before the reload starts.
            yield return StartCoroutine(CloseRoutine());
            StartCoroutine(LevelLoader.LoadLevel(GameController.Instance._currentLevel));
        }
        public void LevelSelectPressed()
        {
            StartCoroutine(OpenLevelSelectRoutine());
        }
        IEnumerator OpenLevelSelectRoutine()
        {
            yield return StartCoroutine(CloseRoutine());

            //play transition animation over the top of the level select appearing
            yield return StartCoroutine(UI_MainMenuController.ShowTransition());

            //unload level so that it is under level select screen, not gameplay
            LevelLoader.UnloadCurrentLevel();

            //hide transition panel and show level select to loaded screen
            yield return StartCoroutine(UI_MainMenuController.HideTransition());
            yield return StartCoroutine(UI_MainMenuController.OpenLevelSelect());
        }
    }
}
