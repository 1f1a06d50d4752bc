/*
 * Builds the level select screen and starts level loads from it. Once enabled, it waits one frame
 * and asks SaveLoad to load levels. It then groups the standard levels by hub and level number,
 * creates a panel with buttons for each hub not already shown, and opens the first main menu. The
 * static Instance, set in Awake, is what the static helpers ShowLevels and LoadLevel go through.
 * Loading a level first closes this menu and then starts the level loader.
 */
using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Cube
{
    [RequireComponent(typeof(LevelUnlocking))]
    public class UI_LevelSelectMenu : UI_CameraChangeMenu
    {
        public static UI_LevelSelectMenu Instance;

        [Header("Level selector menu")] [SerializeField]
        private GameObject _levelSelectorGameObject;

        [SerializeField] private GameObject _levelButtonParentObj;
        [SerializeField] private GameObject _panelHubPrefab;
        [SerializeField] private List<string> hubLabelsList;

        [Header("User Levels Hub")] [SerializeField]
        private UI_Panel_Hub userLevelsHubPanel;

        /// <summary>
        /// Keyed by hub number. A hub already present here is skipped entirely on later rebuilds,
        /// so its buttons are not added a second time.
        /// </summary>
        public Dictionary<int, UI_Panel_Hub> _hubPanelsMap = new Dictionary<int, UI_Panel_Hub>();
        private int _levelCount;
        private bool _levelButtonsInitialized;

        public static bool IsInitialized
        {
            get
            {
                return Instance != null && Instance.isActiveAndEnabled && Instance._levelButtonsInitialized;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        private void OnEnable()
        {
            StartCoroutine(CheckForLevels());
        }

        private IEnumerator CheckForLevels()
        {
            yield return null;
            SaveLoad.LoadLevels(ShowLevels);
        }

        /// <summary>
        /// Callback for SaveLoad.LoadLevels. The passed controller is not used; the levels are read
        /// through LevelListController's static access instead.
        /// </summary>
        private static void ShowLevels(LevelListController instance)
        {
            ShowLevels();
            UI_MainMenuController.OpenFirstMenu();
        }

        private static void ShowLevels()
        {
            Instance._ShowLevels();
        }

        private void _ShowLevels()
        {
            
            var levels = LevelListController.GetStandardLevels().Levels;

            int hubNum, levelNum;
            UI_LevelSelectMenuButton levelButton;
            bool isLastLevel = false;
            var levelsMap = GetHubLevel2DList(levels);
            foreach (var hubLevels in levelsMap)
            {
                hubNum = hubLevels.Key;
                UI_Panel_Hub hubPanel = null;
                if (!_hubPanelsMap.TryGetValue(hubNum, out hubPanel))
                {
                    var panelHubObj = Instantiate(_panelHubPrefab, _levelButtonParentObj.transform);
                    hubPanel = panelHubObj.GetComponent<UI_Panel_Hub>();
                    hubPanel.hubNumberText.text = "" + hubNum;

                    SetHubTranslatedLabel(hubPanel, hubNum);

                    _hubPanelsMap.Add(hubNum, hubPanel);
                    foreach (var levelEntry in hubLevels.Value)
                    {
                        levelNum = levelEntry.Key;
                        // IndexOfValue finds this level's position in the hub's sorted list. With
                        // levels 1, 2 and 5 in a hub, only level 5 (index 2 of count 3) is flagged
                        // as last.
                        isLastLevel = hubLevels.Value.IndexOfValue(levelEntry.Value) == hubLevels.Value.Count - 1;

                        hubPanel.AddLevelButton(levelEntry.Value, isLastLevel);
                    }
                }
            }

            // Keeps the user-levels hub panel after all newly created standard hub panels in the
            // layout order.
            userLevelsHubPanel.gameObject.transform.SetAsLastSibling();
            _levelButtonsInitialized = true;

        }

        private void SetHubTranslatedLabel(UI_Panel_Hub hubPanel, int hubNum)
        {
            var leanLocalizedTextMeshPro = hubPanel.hubLabelText.GetComponent<LeanLocalizedTextMeshPro>();
            foreach (var phrase in LocalizationManager.Instance._localisation.Phrases)
            {
                var splitted = phrase.Name.Split('_');
                // Only names with exactly three underscore parts and a number in the middle are
                // checked. For example, "a_2_b" matches hub 2. The first match is used. With no
                // match, the label keeps its current phrase.
                if (splitted.Length == 3 && int.TryParse(splitted[1], out int phraseHubNum) && phraseHubNum == hubNum)
                {
                    leanLocalizedTextMeshPro.PhraseName = phrase.Name;
                    leanLocalizedTextMeshPro.UpdateLocalization();
                    break;
                }
            }
        }

        /// <summary>
        /// Groups levels by hub number, then by level number, with both sorted ascending, so
        /// _ShowLevels visits hubs and levels in numeric order. Two levels with the same hub and
        /// level number make SortedList.Add throw ArgumentException.
        /// </summary>
        private SortedList<int, SortedList<int, Level>> GetHubLevel2DList(List<Level> levels)
        {
            var levelsMap = new SortedList<int, SortedList<int, Level>>();
            int hubNum, levelNum;
            foreach (var level in levels)
            {
                hubNum = Level.GetHubNumForLevelID(level.LevelName);
                levelNum = Level.GetLevelNumForLevelID(level.LevelName);

                SortedList<int, Level> levelMap = null;
                if (!levelsMap.TryGetValue(hubNum, out levelMap))
                {
                    levelMap = new SortedList<int, Level>();
                    levelsMap.Add(hubNum, levelMap);
                }
                
                levelMap.Add(levelNum, level);
            }
            
            return levelsMap;
        }

        /// <summary>
        /// Static entry point that relies on Instance having been set in Awake, and runs the
        /// routine on that instance.
        /// </summary>
        public static void LoadLevel(string levelName)
        {
            Instance.StartCoroutine(Instance.LoadLevelRoutine(levelName));
        }

        public IEnumerator LoadLevelRoutine(string levelName)
        {
            // Waits for the menu's close routine to finish before looking up and loading the
            // level.
            yield return StartCoroutine(CloseRoutine());
            var levelToLoad = LevelListController.GetLevel(levelName);
            StartCoroutine(LevelLoader.LoadLevel(levelToLoad));
        }
    }

}
