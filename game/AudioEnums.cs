/// <summary>
/// Each value is the index of its clip in AudioClipList's sound effect list.
/// </summary>
public enum SFXEnum
{
    CubeMovement = 0,
    CubeEnterTriggered = 1,
    CubeExitTriggered = 2,
    CollectableTriggered = 3,
    TerminalTriggered = 4,
    RobotMovement = 5,
    RobotExitTriggered = 6,
    CodeBlockDrop = 7
}

/// <summary>
/// Each value is the index of its clip in AudioClipList's music list.
/// </summary>
public enum MusicEnum
{
    Menu = 0,
    Game = 1
}
