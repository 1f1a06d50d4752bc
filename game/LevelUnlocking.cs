/*
 * Singleton on the level-select menu that enables level buttons up to a given level. That means
 * every level of earlier hubs, levels 1 to levelNum of the given hub, and then the next level,
 * which rolls over to level 1 of the next hub. When GameController's UnlockAllLevels is set, every
 * hub's buttons are enabled instead.
 */
using UnityEngine;
using Cube;

[RequireComponent(typeof(UI_LevelSelectMenu))]
public class LevelUnlocking : MonoBehaviour
{
    public static LevelUnlocking Instance = null;

    private UI_LevelSelectMenu levelSelectScript;

    private void Awake() {
        Instance = this;
        levelSelectScript = GetComponent<UI_LevelSelectMenu>();
    }

    public void UnlockLevelsUpTo(string levelId) {
        UnlockLevelsUpTo(Level.GetHubNumForLevelID(levelId), Level.GetLevelNumForLevelID(levelId));
    }

    public void UnlockLevelsUpTo(int hubNum, int levelNum) {

        if (GameController.Instance.UnlockAllLevels)
        {
            UnlockAllLevels();
        }
        else
        {
            // Hubs are keyed from 1; hubs before hubNum are fully unlocked.
            for (int h = 1; h < hubNum; h++)
            {
                levelSelectScript._hubPanelsMap[h].EnableAllLevelButtons();
            }

            for (int l = 1; l <= levelNum; l++)
            {
                levelSelectScript._hubPanelsMap[hubNum].EnableButtonForLevel(l);
            }

            UnlockNextLevel(hubNum, levelNum);
        }

    }

    private void UnlockNextLevel(int hubNum, int levelNum)
    {
        UI_Panel_Hub hub = null;
        UI_LevelSelectMenuButton levelSelectButton = null;

        // Hub 0 skips straight to hub 1 level 1. Hub 2 level 5 with no level 6 moves on to hub 3
        // level 1.
        if (hubNum == 0 || !levelSelectScript._hubPanelsMap[hubNum].levelButtonsMap.TryGetValue(levelNum + 1, out levelSelectButton))
        {
            // no next level in this hub, so try the first level of the next hub
            if (levelSelectScript._hubPanelsMap.TryGetValue(hubNum + 1, out hub))
            {
                hub.levelButtonsMap.TryGetValue(1, out levelSelectButton);
            }
        }

        // If neither a next level nor a next hub exists, the button stays null and nothing is
        // enabled.
        if (levelSelectButton)
            levelSelectButton.EnableButton();
    }


    private void UnlockAllLevels()
    {
        foreach (UI_Panel_Hub hub in levelSelectScript._hubPanelsMap.Values)
        {
            hub.EnableAllLevelButtons();
        }
    }
}
