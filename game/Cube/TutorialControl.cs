/*
 * Scene-wide controller, reached through Instance, that owns the tutorials placed as its direct
 * children. It picks one by level and trigger, opens it, and manages the UI around it: HUD and
 * gameplay buttons, hints, the pointer canvas, the per-trigger tutorial buttons and the execute
 * button. SetTutorial parses hub and level from the level's name, stores the match in the start or
 * terminal slot and opens it. Without a match it hides that trigger's button and unpauses.
 * Tutorials call back through Instance when they change pages or close, and unloading a level
 * hides hints.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using BraneZa.Scriptables;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;

namespace Cube
{
    public class TutorialControl : MonoBehaviour
    {
        public bool TutorialOpen = false;

        [SerializeField] internal GameObject _tutorialStartButton;
        [SerializeField] internal GameObject _tutorialTerminalButton;

        [SerializeField] internal UIController _PanelHintsUIC;

        [SerializeField]
        private bool _disableTutorials = false;
        /// <summary>
        /// Set in Awake, so the last instance to wake replaces any earlier one.
        /// </summary>
        public static TutorialControl Instance;

        public bool TerminalComplete = false;

        internal Tutorial _tutorialStart;
        internal Tutorial _tutorialTerminal;

        List<Tutorial> _tutorialPrefabs = new List<Tutorial>();

        [SerializeField] internal RectTransform wholeArea;
        [SerializeField] internal RectTransform leftArea;
        [SerializeField] internal RectTransform rightArea;
        [SerializeField] private Canvas pointersCanvas;
        [SerializeField] private ScriptableValueBool isTerminalExecuting;


        [SerializeField] private float Tutorial_Delay_Seconds;
        [SerializeField] internal UI_Line ArrowPrefab;
        public Button executeButton;

        private void Awake() {
            Instance = this;

			// Only direct children are searched, not deeper descendants.
			foreach (Transform child in transform) {
                Tutorial tutorial = child.GetComponent<Tutorial>();
                if (tutorial != null) {
                    _tutorialPrefabs.Add(tutorial);
                }
			}
		}

        private void OnEnable() {
            LevelLoader.LevelUnloaded += OnLevelUnloaded;
        }

        private void OnDisable() {
            LevelLoader.LevelUnloaded -= OnLevelUnloaded;
        }

        private void OnLevelUnloaded(Level level) {
            HideHints();
        }

        /// <summary>
        /// Returns a tutorial prefab for the given hub and level number.
        /// </summary>
        Tutorial GetTutorial(HUBNumber hubNumber, LevelNumber levelNumber, Trigger trigger) {

            foreach (Tutorial tut in _tutorialPrefabs) {
                // The first match in child order wins, so duplicate entries further down are never
                // used.
                if (hubNumber == tut.Hub && levelNumber == tut.Level && trigger == tut.Trigger) {
                    return tut;
                }
            }

            return null;
        }

        internal IEnumerator SetExecuteButtonActive(bool state) {
            // Waits one frame at a time until the button is assigned and not destroyed, so early
            // calls take effect later. The coroutine runs on whichever component starts it.
            while (!executeButton) {
                yield return null;
            }
            executeButton.interactable = state;
        }

		/// <summary>
		/// Returns the tutorial for the given level.
		/// </summary>
		Tutorial GetTutorial(Level level, Trigger trigger) {
			// An invalid name yields null, which sends SetTutorial down its no-tutorial branch.
			if (!LevelNameHelper.IsValidName(level.LevelName)) {
                return null;
			}

            int hubNumber = LevelNameHelper.GetHubNumber(level.LevelName);
            int levelNumber = LevelNameHelper.GetLevelNumberInHub(level.LevelName);

            // Numbers in the name count from 1, and the casts subtract 1: hub 2, level 3 becomes
            // (HUBNumber)1, (LevelNumber)2.
            return GetTutorial((HUBNumber)(hubNumber - 1), (LevelNumber)(levelNumber - 1), trigger);
        }

        /// <summary>
        /// Sets the tutorial for the given level.
        /// </summary>
        public void SetTutorial(Level level, Trigger trigger) {
            Tutorial tutorial = GetTutorial(level, trigger);
            if (tutorial != null) {
                // Triggers other than these two store and open nothing.
                switch (trigger) {
                    case Trigger.LevelStart:
                        _tutorialStart = tutorial;
                        OpenTutorialStart();
                        break;
                    case Trigger.Terminal:
                        _tutorialTerminal = tutorial;
                        OpenTutorialTerminal();
                        break;
                }
            } else {
                SetTutorialButtonActive(trigger, false);
                // The unpause flag is true only for LevelStart, matching Tutorial.Reset.
                GameController.UnPause(trigger == Trigger.LevelStart);
            }
        }

        public void ClearTutorials() {
            // Only drops the references; an open tutorial is not closed. Use CloseTutorials for
            // that.
            if(_tutorialStart != null) {
                _tutorialStart = null;
            }
            if(_tutorialTerminal != null) {
                _tutorialTerminal = null;
            }
        }
        
		public void OpenTutorialStart()
        {
            // Paused before opening; OpenTutorialCoroutine undoes the pause if the tutorial cannot
            // open.
            GameController.Pause();
            StartCoroutine(OpenTutorialCoroutine(_tutorialStart, 0f));
        }

        public void OpenTutorialTerminal() {
            StartCoroutine(OpenTutorialCoroutine(_tutorialTerminal, 0f));
        }

        IEnumerator OpenTutorialCoroutine(Tutorial tutorial, float delaySeconds) {
            // A null or disabled tutorial stops here; a start tutorial that was paused for is
            // unpaused, as when the level has none.
            if (tutorial == null || _disableTutorials) {
                if (tutorial && tutorial.Trigger == Trigger.LevelStart) GameController.UnPause();
                yield break;
            }
                yield return new WaitForSeconds(delaySeconds);
            // The HUD, gameplay buttons and hints are hidden while a tutorial shows;
            // FinishedTutorial brings them back.
            StartCoroutine(UI_MainMenuController.HideGamePlayButtons());
            StartCoroutine(UI_MainMenuController.HideHUD());
            HideHints();
            ShowPointers();
            tutorial.Activate();
            // Tutorial.Close sets this back to false.
            TutorialOpen = true;
        }

        public void CloseTutorials() {
            CloseTutorialIfOpen(_tutorialStart);
            CloseTutorialIfOpen(_tutorialTerminal);
        }

        void CloseTutorialIfOpen(Tutorial tutorial) {
            // Tutorials that are not active are skipped, so repeated calls are harmless.
            if (tutorial != null && tutorial.IsActive) {
                tutorial.Close();
            }
        }

        public void HidePointers() {
            pointersCanvas.enabled = false;
        }

        public void ShowPointers() {
            pointersCanvas.enabled = true;
        }

        public void FinishedTutorial()
        {
            StartCoroutine(UI_MainMenuController.ShowHUD());
            StartCoroutine(UI_MainMenuController.ShowGamePlayButtons());
            ShowHints();
        }

        public void ShowHints() {
            Debug.Log("O");
            // Hints are not shown while the terminal is executing.
            if (!isTerminalExecuting)
                StartCoroutine(UI_MainMenuController.ShowHints());
        }

        public void HideHints() {
            StartCoroutine(UI_MainMenuController.HideHints());
        }

        internal void SetTutorialButtonActive(Trigger trigger, bool isActive) {
            // Triggers other than the two handled here are ignored.
            switch (trigger) {
                case Trigger.LevelStart:
                    _tutorialStartButton.SetActive(isActive);
                    break;
                case Trigger.Terminal:
                    _tutorialTerminalButton.SetActive(isActive);
                    break;
            }
        }
    }
}
