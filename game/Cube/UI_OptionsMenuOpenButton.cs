/*
 * On press, it opens the options panel as a title screen menu, unloading any loaded level first.
 */
using UnityEngine;

namespace Cube
{
    public class UI_OptionsMenuOpenButton : ButtonHelper
    {
        public UI_OptionsMenuOpenButton()
        {
        }

        protected override void OnPress()
        {
            base.OnPress();
            StartCoroutine(UI_MainMenuController.OpenOptions());
        }
    }
}
