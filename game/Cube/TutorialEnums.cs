namespace Cube
{
    /// <summary>
    /// When a tutorial opens: at the level's start, or at its terminal.
    /// </summary>
    public enum Trigger
    {
        LevelStart,
        Terminal
    }

    /// <summary>
    /// Value 0 is hub 1: level names count from 1 (TutorialControl subtracts 1).
    /// </summary>
    public enum HUBNumber
    {
        Hub1, Hub2, Hub3, Hub4, Hub5, Hub6, Hub7, Hub8, Hub9
    }

    /// <summary>
    /// Value 0 is level 1 of its hub.
    /// </summary>
    public enum LevelNumber
    {
        Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8, Level9
    }
}
