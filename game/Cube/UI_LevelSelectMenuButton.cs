/*
 * Turns one level into a button. SetLevel must run before any press, since OnPress switches off
 * editing mode and then loads the stored level by name.
 */
using UnityEngine;

namespace Cube
{
    public class UI_LevelSelectMenuButton : ButtonHelper
    {
        private Level _level;


        public UI_LevelSelectMenuButton()
        {
        }


        protected override void Awake()
        {
            base.Awake();
        }


        public void SetLevel(Level level)
        {
            _level = level;

            var hubNum = Level.GetHubNumForLevelID(level.LevelName);
            var levelNum = Level.GetLevelNumForLevelID(level.LevelName);

            // For hub 1, level 3 the label reads "1 - 3", using TextMeshPro monospacing at a third
            // of the label's font size.
            SetLabel(string.Format("<mspace={0}>{1} - {2}", _buttonLabel.fontSize / 3f, hubNum, levelNum));
        }


        protected override void OnPress()
        {
            base.OnPress();
            if (GameController.Instance.Editing)
                GameController.Instance.Editing = false;

            UI_LevelSelectMenu.LoadLevel(_level.LevelName);
        }
    }
}
