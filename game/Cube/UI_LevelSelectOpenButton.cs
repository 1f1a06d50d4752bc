/*
 * On press, it opens the survey panel while the "Survey" preference is still 0 (also its value
 * when never set), and otherwise goes straight to level select.
 */
using UnityEngine;

namespace Cube
{
    public class UI_LevelSelectOpenButton : ButtonHelper
    {

        public UI_LevelSelectOpenButton()
        {
        }

        protected override void OnPress()
        {
            base.OnPress();

            if (PlayerPrefs.GetInt("Survey") == 0)
            {
                StartCoroutine(UI_MainMenuController.OpenSurvey());
            }
            else
            {
                StartCoroutine(UI_MainMenuController.OpenLevelSelect());
            }
        }
    }
}
