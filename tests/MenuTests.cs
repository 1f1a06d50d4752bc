/*
 * Plays the menus end to end: the start menu, level select, options, credits, pause, and the
 * finished-level and finished-hub panels. The tests assert on screen text, music, animator states
 * and camera positions. The constructor subscribes to LevelLoader's load and unload events, so
 * _loads records every level loaded or unloaded and whether the transition panel was showing at
 * that moment; Dispose unsubscribes. The command arrays replay each shipped level from its spawn
 * to its finished panel. Tutorial has to run before Finish11 because 1 - 1 opens with its
 * tutorial.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cube;
using UnityEngine;
using Xunit;

/// <summary>The start menu, level select, options, credits, pause and the end-of-level panels, played through the start.</summary>
public class MenuTests : IDisposable
{
    /// <summary>The shipped levels (README.md) played through: hub 1 level 1's start tutorial, then each
    /// level from its spawn to the moment its finished panel opens (its buttons not yet shown).</summary>
    static readonly string[] Tutorial = { "click Next", "click Done" };
    /// <summary>
    /// Ends with W onto the cube exit and a quarter second, before the panel's buttons appear.
    /// </summary>
    static readonly string[] Finish11 = { "key W", "key W", "key W", "key W", "click Next", "click Forward", "click Done",
        "click Forward", "click Execute", "key W", "wait 0.25" };
    /// <summary>
    /// Drags here aim at numbered dividers. The bot exit comes after five seconds, then W reaches
    /// the cube exit.
    /// </summary>
    static readonly string[] Finish12 = { "key W", "key W", "key W", "key W", "key W", "key W", "key W", "key W", "key W",
        "click Repeat", "drag Forward Divider_3", "type Iterations 2", "click If", "drag Turn Right Divider_7", "click Repeat While",
        "drag Forward Divider_11", "click Turn Left", "click Forward", "click Execute", "wait 5", "key W", "wait 0.25" };
    /// <summary>
    /// Two Forwards take the robot to 2 - 1's bot exit, then W reaches the cube exit.
    /// </summary>
    static readonly string[] Finish21 = { "key W", "key W", "key W", "key W", "click Forward", "click Forward", "click Execute",
        "wait 2", "key W", "wait 0.25" };

    /// <summary>Each level load and unload, and whether the transition covered the screen as it happened.</summary>
    readonly List<string> _loads = new List<string>();

    public MenuTests()
    {
        LevelLoader.LevelLoaded += Loaded;
        LevelLoader.LevelUnloaded += Unloaded;
    }

    public void Dispose()
    {
        LevelLoader.LevelLoaded -= Loaded;
        LevelLoader.LevelUnloaded -= Unloaded;
    }

    void Loaded(Level level) => _loads.Add("load " + level.LevelName + Covered());
    void Unloaded(Level level) => _loads.Add("unload " + level.LevelName + Covered());
    /// <summary>
    /// Adds nothing while the transition canvas is enabled, so a plain entry such as "load Hub 1 -
    /// 1" means the screen was covered.
    /// </summary>
    static string Covered() => SpawnDependencies.TransitionPanel.CanvasComponent.enabled ? "" : " uncovered";

    /// <summary>Runs the commands in turn and returns the last screen.</summary>
    static string Run(Session game, params string[] commands) => Shown(Play.Run(game, commands));

    /// <summary>The screen without the FPS display's line.</summary>
    static string Shown(string screen) => string.Join("\n", screen.Split('\n').Where(l => !l.StartsWith("FPS: ")));

    /// <summary>
    /// Boots a fresh session and passes Play and Skip, leaving it at level select.
    /// </summary>
    static Session AtLevelSelect()
    {
        Session game = Play.Start();
        Run(game, "click Play", "click Skip");
        return game;
    }

    /// <summary>What the stand-ins print (an opened address) while the commands run.</summary>
    static string Printed(Session game, params string[] commands)
    {
        // Console output is captured while the commands run and restored in finally, so later
        // output goes back to the console even if a command throws.
        var before = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { Run(game, commands); }
        finally { Console.SetOut(before); }
        return printed.ToString();
    }

    /// <summary>
    /// Ignores every clip not named Menu or Game.
    /// </summary>
    static string Music() => AudioSource.played.Last(c => c.name is "Menu" or "Game").name;
    /// <summary>The animation state last played on the object at that path, its first part an active object's name.</summary>
    static string State(string path)
    {
        // Splits at the first slash only. GameObject.Find locates the active root, and
        // Transform.Find takes the rest of the path, which may hold more slashes.
        string[] parts = path.Split('/', 2);
        Transform t = GameObject.Find(parts[0]).transform;
        return (parts.Length > 1 ? t.Find(parts[1]) : t).GetComponent<Animator>().currentState;
    }

    [Fact]
    public void BootShowsTheStartMenuWithMenuMusicAndLevelSelectHasOnlyTheFirstLevelOpen()
    {
        Session game = Play.Start();
        Assert.Contains("StartMenu: Play | Options | Credits |", Shown(game.Screen()));
        Assert.Equal("Menu", Music());
        Run(game, "click Play");
        // A fresh boot has only 1 - 1 open.
        Assert.EndsWith("LevelSelect: Level Select | 1 | First Steps | 1 - 1 | 1 - 2 (off) | 2 | Loops | 2 - 1 (off) | Back", Run(game, "click Skip"));
    }

    [Fact]
    public void ALevelButtonLoadsTheLevelBehindTheTransitionWithGameMusicAndTheHud()
    {
        Session game = AtLevelSelect();
        string screen = Run(game, "click 1 - 1");
        // One load with no "uncovered" mark, so the level loaded behind the transition.
        Assert.Equal("load Hub 1 - 1", string.Join(", ", _loads));
        Assert.EndsWith("Player 0,1,0", screen);
        Assert.Equal("EnterLevel", State("Player(Clone)"));
        Assert.Equal("Game", Music());
        Assert.DoesNotContain("HUD", screen);
        // The HUD appears only once the tutorial's Next and Done close it.
        Assert.StartsWith("HUD: 1-1\n", Run(game, Tutorial));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void OptionsAndCreditsOpenAndGoBackWhileTheMenuCameraMovesToEachView()
    {
        Session game = Play.Start();
        Vector3 Camera() => GameController.Instance.menuCamera.transform.localPosition;
        // Each menu holds a CameraView child, and the asserts check that the menu camera stands at
        // the open menu's view.
        Vector3 View(string menu) => GameObject.Find(menu + "(Clone)").transform.Find("CameraView").localPosition;
        Assert.Contains("Options: Options | Sound Effects |", Run(game, "click Options"));
        Assert.Equal(View("Options"), Camera());
        Assert.Contains("StartMenu: Play |", Run(game, "click Back"));
        Assert.Equal(View("StartMenu"), Camera());
        Assert.EndsWith("Credits: Credits | Back", Run(game, "click Credits"));
        Assert.Equal(View("Credits"), Camera());
        Assert.Contains("StartMenu: Play |", Run(game, "click Back"));
        Assert.Equal(View("StartMenu"), Camera());
        // The two views differ, so the position checks above cannot pass by coincidence.
        Assert.NotEqual(View("Options"), View("Credits"));
    }

    [Fact]
    public void ReturnPausesAndResumesAndThePauseMenuContinuesRestartsOrGoesToLevelSelect()
    {
        Session game = AtLevelSelect();
        // Return at level select leaves level select showing.
        Assert.Contains("LevelSelect: Level Select |", Run(game, "key Return"));
        Run(game, "click 1 - 1");
        Run(game, Tutorial);
        string paused = Run(game, "key Return");
        Assert.Contains("Pause: Paused | Continue | Restart | Level Select", paused);
        Assert.DoesNotContain("HUD", paused);
        string resumed = Run(game, "key Return");
        Assert.StartsWith("HUD: 1-1\n", resumed);
        Assert.DoesNotContain("Pause", resumed);

        Run(game, "key Return");
        Assert.StartsWith("HUD: 1-1\n", Run(game, "click Continue"));
        // After Continue the cube still takes input: W rolls it to 0,1,1.
        Assert.EndsWith("Player 0,1,1", Run(game, "key W"));
        Run(game, "key Return");
        // Restart reloads the level, so the tutorial opens again and the cube is back at 0,1,0.
        Assert.Contains("TutorialStart: Tutorial |", Run(game, "click Restart"));
        Assert.EndsWith("Player 0,1,0", Shown(game.Screen()));
        Run(game, Tutorial);
        Run(game, "key Return");
        Assert.EndsWith("LevelSelect: Level Select | 1 | First Steps | 1 - 1 | 1 - 2 (off) | 2 | Loops | 2 - 1 (off) | Back", Run(game, "click LevelSelect"));
        // Restart logs an unload and a load, and leaving for level select logs one more unload.
        Assert.Equal("load Hub 1 - 1, unload Hub 1 - 1, load Hub 1 - 1, unload Hub 1 - 1", string.Join(", ", _loads));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void LeavingALevelFromInsideATerminalLeavesNeitherTheHudNorTheCubeInTheMenus()
    {
        Session game = AtLevelSelect();
        // The four W end at 1 - 1's tutorial terminal, where the HUD is hidden.
        Assert.DoesNotContain("HUD", Run(game, "click 1 - 1", "click Next", "click Done", "key W", "key W", "key W", "key W"));
        Assert.Contains("Pause: Paused |", Run(game, "key Return"));
        string screen = Run(game, "click LevelSelect");
        Assert.Contains("LevelSelect: Level Select |", screen);
        Assert.DoesNotContain("HUD", screen);
        Assert.DoesNotContain("Hints", screen);
        Assert.DoesNotContain("TutorialTerminal", screen);
        // The player object is deactivated when the level is left.
        Assert.False(SpawnDependencies.Player.activeSelf);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void FinishingALevelShowsItsProgressThenButtonsThatRestartItOrGoToLevelSelectWithTheNextLevelOpen()
    {
        Session game = AtLevelSelect();
        Run(game, "click 1 - 1");
        Run(game, Tutorial);
        string finished = Run(game, Finish11);
        Assert.Contains("LevelFinished: Level Complete!\n", finished);
        Assert.DoesNotContain("Buttons", finished);
        // Right after finishing only the title shows, yet the passed level is already stored in
        // PlayerPrefs.
        Assert.Equal("Hub 1 - 1", PlayerPrefs.GetString("HighestLevelPassed"));
        Assert.Equal("Anim_HubProgress_UnlockLevel Anim_HubProgress_LockedLevel", State("LevelFinished(Clone)/Progress/Icon1") + " " + State("LevelFinished(Clone)/Progress/Icon2"));
        // The buttons appear half a second later.
        Assert.Contains("Buttons: Next | Restart | Level Select", Run(game, "wait 0.5"));
        Assert.Contains("TutorialStart: Tutorial |", Run(game, "click Restart"));
        Assert.EndsWith("Player 0,1,0", Shown(game.Screen()));

        Run(game, Tutorial);
        Run(game, Finish11);
        // After the second finish, level select shows 1 - 2 open.
        Assert.EndsWith("LevelSelect: Level Select | 1 | First Steps | 1 - 1 | 1 - 2 | 2 | Loops | 2 - 1 (off) | Back", Run(game, "wait 1", "click Level Select"));
        Assert.Equal("load Hub 1 - 1, unload Hub 1 - 1, load Hub 1 - 1, unload Hub 1 - 1", string.Join(", ", _loads));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void FinishingAHubShowsItsEndTextThenTheNextHubAndAfterTheLastLevelTheRateLink()
    {
        Session game = AtLevelSelect();
        Run(game, "click 1 - 1");
        Run(game, Tutorial);
        Run(game, Finish11);
        // Next loads 1 - 2 straight from the finished panel.
        Assert.StartsWith("HUD: 1-2\n", Run(game, "wait 1", "click Next"));
        string finished = Run(game, Finish12);
        Assert.Contains("HubFinished: Hub Complete!\n", finished);
        Assert.Equal("Anim_HubProgress_CompletedLevel Anim_HubProgress_UnlockLevel", State("HubFinished(Clone)/Progress/Icon1") + " " + State("HubFinished(Clone)/Progress/Icon2"));
        // The hub's end text and buttons appear 1.5 s after the finish.
        Assert.Contains("HubFinished: Hub Complete! | You can move and turn the robot!\nButtons: Next Hub | Restart | Level Select", Run(game, "wait 1.5"));
        Assert.StartsWith("HUD: 2-1 | Blocks left | 3\n", Run(game, "click Next Hub"));

        Run(game, Finish21);
        // After the last level the panel offers Rate the Game instead of Next Hub.
        Assert.Contains("HubFinished: Hub Complete! | You can repeat a program!\nButtons: Rate the Game | Restart | Level Select", Run(game, "wait 1.5"));
        // Rate the Game opens a store address, which is captured from the console output.
        Assert.Equal("OpenURL: market://details?id=com.standin.game\n", Printed(game, "click Rate the Game"));
        Assert.EndsWith("LevelSelect: Level Select | 1 | First Steps | 1 - 1 | 1 - 2 | 2 | Loops | 2 - 1 | Back", Run(game, "click Level Select"));
        // Each level is unloaded before the next one loads.
        Assert.Equal("load Hub 1 - 1, unload Hub 1 - 1, load Hub 1 - 2, unload Hub 1 - 2, load Hub 2 - 1, unload Hub 2 - 1", string.Join(", ", _loads));
        Assert.Empty(Debug.errors);
    }
}
