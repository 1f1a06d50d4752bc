/*
 * Button that, after the base press handling, starts the main menu's OpenCredits coroutine on
 * itself.
 */
using UnityEngine;

namespace Cube
{
    public class UI_CreditsMenuOpenButton : ButtonHelper
    {
        protected override void OnPress()
        {
            base.OnPress();
            StartCoroutine(UI_MainMenuController.OpenCredits());
        }
    }
}
