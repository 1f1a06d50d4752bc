/*
 * On press, it opens the start menu panel as a title screen menu, unloading any loaded level
 * first.
 */
using UnityEngine;

namespace Cube
{
    public class UI_StartMenuOpenButton : ButtonHelper
    {
        public UI_StartMenuOpenButton()
        {
        }

        protected override void OnPress()
        {
            base.OnPress();
            StartCoroutine(UI_MainMenuController.OpenStartMenu());
        }
    }
}
