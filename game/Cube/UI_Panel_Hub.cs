/*
 * Builds and tracks one hub's level buttons on the level select screen. AddLevelButton
 * instantiates a top, middle or bottom prefab under buttonArea, keyed by level number, and only
 * hub 1 level 1 starts enabled. Later calls enable buttons one at a time or all at once.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Cube
{
    public class UI_Panel_Hub : MonoBehaviour
    {
        public TextMeshProUGUI hubNumberText;
        public TextMeshProUGUI hubLabelText;
        public GameObject levelButtonTopPrefab;
        public GameObject levelButtonMiddlePrefab;
        public GameObject levelButtonBottomPrefab;
        public Transform buttonArea;
        /// <summary>
        /// Keyed by the level number within this hub, as read from the level name, with one button
        /// per number.
        /// </summary>
        public Dictionary<int, UI_LevelSelectMenuButton> levelButtonsMap = new Dictionary<int, UI_LevelSelectMenuButton>();

        internal void EnableAllLevelButtons()
        {
            foreach (var button in levelButtonsMap.Values)
            {
                button.EnableButton();
            }
        }

        internal void EnableButtonForLevel(int levelNum)
        {
            UI_LevelSelectMenuButton button;
            if (!levelButtonsMap.TryGetValue(levelNum, out button))
                throw new ArgumentOutOfRangeException(string.Format("Cannot Enable Button For Level ({0}), Level Does Not Exist", levelNum));
            button.EnableButton();
        }

        internal void AddLevelButton(Cube.Level level, bool isLastLevelInHub)
        {
            var levelNum = Level.GetLevelNumForLevelID(level.LevelName);
            // Duplicates are ignored, so re-adding a level keeps the first button and its enabled
            // state.
            if (levelButtonsMap.ContainsKey(levelNum))
                return;
            var prefab = GetButtonPrefab(levelNum, isLastLevelInHub);
            var button = Instantiate(prefab, buttonArea).GetComponent<UI_LevelSelectMenuButton>();
            levelButtonsMap.Add(levelNum, button);
            button.SetLevel(level);
            if(Level.GetHubNumForLevelID(level.LevelName) == 1 && Level.GetLevelNumForLevelID(level.LevelName) == 1)
            {
                button.EnableButton();
            }
        }

        private GameObject GetButtonPrefab(int levelNum, bool isLastLevelInHub)
        {
            GameObject prefab = null;
            // Level 1 takes the top prefab even when it is also the last level, as in a one-level
            // hub.
            if (levelNum == 1)
                prefab = levelButtonTopPrefab;
            else if (isLastLevelInHub)
                prefab = levelButtonBottomPrefab;
            else
                prefab = levelButtonMiddlePrefab;
            return prefab;
        }
    }
}
