namespace Cube
{
    /// <summary>
    /// Reads level ids of the form "Hub H - L" as Level.GetHubNumForLevelID and
    /// GetLevelNumForLevelID do: once the spaces are gone, the digit just before the dash is the
    /// hub and the digit just after it the level, both counted from 1.
    /// </summary>
    public static class LevelNameHelper
    {
        public static bool IsValidName(string levelName)
        {
            if (string.IsNullOrEmpty(levelName) || !levelName.StartsWith("Hub")) return false;
            string trimmed = levelName.Replace(" ", string.Empty);
            int dash = trimmed.IndexOf('-');
            return dash > 0 && dash + 1 < trimmed.Length && char.IsDigit(trimmed[dash - 1]) && char.IsDigit(trimmed[dash + 1]);
        }

        public static int GetHubNumber(string levelName)
        {
            return IsValidName(levelName) ? DigitBeside(levelName, -1) : 0;
        }

        public static int GetLevelNumberInHub(string levelName)
        {
            return IsValidName(levelName) ? DigitBeside(levelName, 1) : 0;
        }

        private static int DigitBeside(string levelName, int offset)
        {
            string trimmed = levelName.Replace(" ", string.Empty);
            return trimmed[trimmed.IndexOf('-') + offset] - '0';
        }
    }
}
