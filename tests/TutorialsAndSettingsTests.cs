/*
 * Plays the game through text commands and checks tutorials, hints, audio, volume and language
 * settings, the first-play survey, link buttons and the FPS and version readouts. Play.Start uses
 * a new save folder unless it is given one. Passing the same folder again restarts over the saved
 * preferences, which is how these tests check that settings persist. Printed captures the console
 * lines the game writes while commands run, and PlayingMusic lists the looping clips that are
 * playing.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Tutorials and hints, sound and settings, language, survey, links and the debug helpers, played through the start.</summary>
public class TutorialsAndSettingsTests
{
    /// <summary>What the stand-ins print (analytics events, opened addresses) while the commands run.</summary>
    static string Printed(Session game, params string[] commands)
    {
        // The old writer is restored in finally, so a command that throws can't leave later tests
        // writing into this StringWriter.
        var before = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { foreach (var c in commands) game.Run(c); }
        finally { Console.SetOut(before); }
        // Everything written during the commands, such as one analytics line ending in a newline,
        // or "" when nothing was written.
        return printed.ToString();
    }


    /// <summary>
    /// Only looping sources count, so one-shot effects are left out; at the start menu this gives
    /// "Menu".
    /// </summary>
    static string PlayingMusic() => string.Join(" ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.loop).Select(s => s.clip.name));

    [Fact]
    public void TheTutorialsOfHub1Level1OpenGoOnWithNextWaitForTheirBlockAndReplay()
    {
        Session game = Play.Start();
        // On a new save, Play leads to the survey and Skip passes it; level 1 - 1 then opens with
        // its first tutorial page.
        Assert.Contains("TutorialStart: Tutorial | Roll the cube with W, A, S, D or the arrow keys. | Next", Run(game, "click Play", "click Skip", "click 1 - 1"));
        // W moves the player even with this page open; the next W after Done moves one step
        // further, to 0,1,1.
        Assert.Contains("Player 0,1,0", game.Run("key W"));
        Assert.Contains("TutorialStart: Tutorial | Turn the camera with Q and E, zoom with X and Z.", game.Run("click Next"));
        string play = game.Run("click Done");
        Assert.DoesNotContain("TutorialStart", play);
        Assert.Contains("HUD: 1-1", play);
        Assert.Contains("Player 0,1,1", game.Run("key W"));
        // ReplayTutorial brings the first page back after it has been dismissed.
        Assert.Contains("TutorialStart: Tutorial | Roll the cube", game.Run("click ReplayTutorial"));

        // Next and Done close the replayed tutorial, and three forward rolls reach the terminal,
        // which opens its own tutorial.
        Assert.Contains("TutorialTerminal: Tutorial | This terminal drives a robot.", Run(game, "click Next", "click Done", "key W", "key W", "key W"));
        string condition = game.Run("click Next");
        Assert.Contains("TutorialTerminal: Drag a Forward block into the program.\n", condition);
        Assert.Contains("| Turn Right | 1 | Turn Right | 1 | Function #1 (off) |", condition);
        Assert.Contains("| 0 | 0 | Execute (off) |", condition);
        // Two seconds don't advance this page: it waits for its condition, not for time.
        Assert.Contains("TutorialTerminal: Drag a Forward block into the program.\n", game.Run("wait 2"));
        // the page waits for a Forward: Turn Right, clicked or dragged in, stays in the library
        string locked = Run(game, "click Turn Right", "drag Turn Right Program/Divider_1");
        Assert.Contains("TutorialTerminal: Drag a Forward block into the program.\n", locked);
        Assert.Contains("| Turn Right | 1 | Turn Right | 1 | Function #1 (off) |", locked);
        Assert.Contains("| 0 | 0 | Execute (off) |", locked);
        // Clicking Forward adds it to the program, and the page moves on by itself to the Execute
        // step.
        string next = game.Run("click Forward");
        Assert.Contains("TutorialTerminal: Tutorial | Press Execute to run the program and lead the robot to its exit. | Done", next);
        Assert.Contains("| 0 | 0 | Forward | Execute |", next);
        Assert.DoesNotContain("TutorialTerminal", game.Run("click Done"));
        // With the tutorial closed, the drag is accepted: the Turn Right count drops from 1 to 0
        // and the function slots now show Delete buttons.
        Assert.Contains("| Turn Right | 0 | Function #1 | Delete | Function #2 | Delete | Function #3 | Delete | 0 | 0 | Turn Right | Forward | Execute |",
            game.Run("drag Turn Right Program/Divider_1"));
        // ReplayTerminalTutorial reopens the terminal's first page.
        Assert.Contains("TutorialTerminal: Tutorial | This terminal drives a robot.", game.Run("click ReplayTerminalTutorial"));

        // with the scene's tutorials switched off, the level starts without its tutorial and is not left paused
        game = Play.Start();
        Ui.Set(Cube.TutorialControl.Instance, "_disableTutorials", true);
        string untutored = Run(game, "click Play", "click Skip", "click 1 - 1", "key W");
        Assert.DoesNotContain("TutorialStart", untutored);
        Assert.Contains("Player 0,1,1", untutored);
    }

    [Fact]
    public void HintsShowInPlayAndHideInTerminalsWhileAProgramRunsAndInMenus()
    {
        string save = Play.NewDataFolder();
        // Preferences written before the start mark the survey answered and Hub 1 - 1 passed, so
        // Play goes straight to level select with 1 - 2 open.
        File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"Survey\":\"i:1\",\"HighestLevelPassed\":\"s:Hub 1 - 1\"}");
        Session game = Play.Start(save);
        Assert.Contains("Hints: W A S D", Run(game, "click Play", "click 1 - 2"));
        Assert.DoesNotContain("Hints", Run(game, "key W", "key W", "key W", "key W", "key W", "key W", "key W", "key W", "key W"));
        // Builds a program with Repeat, If and Repeat While blocks and runs it; "Execute (off)"
        // shows it is still running.
        string running = Run(game, "click Repeat", "drag Forward Divider_3", "type Iterations 2", "click If", "drag Turn Right Divider_7",
            "click Repeat While", "drag Forward Divider_11", "click Turn Left", "click Forward", "click Execute");
        Assert.Contains("Execute (off)", running);
        Assert.DoesNotContain("Hints", running);
        // Five seconds later the run is over and the hints are back.
        Assert.Contains("Hints: W A S D", game.Run("wait 5"));
        // Return leaves play for a menu, where hints are hidden, and Continue brings them back.
        Assert.DoesNotContain("Hints", game.Run("key Return"));
        Assert.Contains("Hints: W A S D", game.Run("click Continue"));
    }

    [Fact]
    public void TheMusicAndEachSoundEffectPlayOnTheirEvents()
    {
        Session game = Play.Start();
        Assert.Equal("Menu", PlayingMusic());
        // Plays level 1 - 1 from the start to its exit, so each effect fires at least once.
        Assert.Contains("LevelFinished:", Run(game, "click Play", "click Skip", "click 1 - 1", "click Next", "click Done", "key W", "key W", "key W",
            "key W", "click Next", "click Forward", "click Done", "click Forward", "click Execute", "key W", "wait 2"));
        // Distinct keeps first occurrences in order, so this also checks the order in which each
        // clip first played.
        Assert.Equal("Menu ButtonClick CubeEnterTriggered Game CubeMovement CollectableTriggered TerminalTriggered CodeBlockDrop RobotMovement "
            + "RobotExitTriggered CubeExitTriggered", string.Join(" ", AudioSource.played.Select(c => c.name).Distinct()));
        // Game music replaces the menu music during the level, and Level Select switches back.
        Assert.Equal("Game", PlayingMusic());
        game.Run("click Level Select");
        Assert.Equal("Menu", PlayingMusic());
    }

    [Fact]
    public void VolumeAndMuteChangeTheSourcesAndOutliveARestart()
    {
        string save = Play.NewDataFolder();
        Session game = Play.Start(save);
        game.Run("click Options");
        game.Run("click SoundMin");
        game.Run("click MusicVolume"); // the slider's middle
        Assert.Contains("SoundVolume 0.00 | - | + | Mute | Music | MusicVolume 0.50 | - | + | [x] Mute", game.Run("click MusicMute"));
        // Each source's volume, followed by "m" when it is muted, in FindObjectsOfType order.
        string Sources() => string.Join(" ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Select(s => $"{s.volume}{(s.mute ? "m" : "")}"));
        // Eight sound sources at 0 from SoundMin, and one music source at 0.5 and muted.
        Assert.Equal("0 0 0 0 0 0 0 0 0.5m", Sources());

        // A restart over the same save folder must restore both volumes and the mute.
        game = Play.Start(save);
        Assert.Contains("SoundVolume 0.00 | - | + | Mute | Music | MusicVolume 0.50 | - | + | [x] Mute", game.Run("click Options"));
        Assert.Equal("0 0 0 0 0 0 0 0 0.5m", Sources());
        game.Run("click MusicMute");
        // Unmuting keeps the 0.5 music volume.
        Assert.Equal("0 0 0 0 0 0 0 0 0.5", Sources());
    }

    [Fact]
    public void TheLanguageButtonsSwitchTheTextsAndTheChoiceOutlivesARestart()
    {
        string save = Play.NewDataFolder();
        Session game = Play.Start(save);
        Assert.Contains("StartMenu: Play | Options | Credits | English (off) | Māori |", game.Screen());
        // The active language's button is marked (off), and every start-menu label switches.
        Assert.Contains("StartMenu: Tākaro | Kōwhiringa | Ngā Mihi | Reo Pākehā | Te Reo Māori (off) |", game.Run("click Māori"));

        // After a restart over the same save, the Māori texts are shown before any click.
        game = Play.Start(save);
        Assert.Contains("StartMenu: Tākaro | Kōwhiringa | Ngā Mihi | Reo Pākehā | Te Reo Māori (off) |", game.Screen());
        Assert.Contains("StartMenu: Play | Options | Credits | English (off) | Māori |", game.Run("click Reo Pākehā"));
    }

    [Fact]
    public void TheSurveyBuzzesWhatIsUnansweredSendsOneEventOrIsSkippedAndIsNotAskedAgain()
    {
        string save = Play.NewDataFolder();
        Session game = Play.Start(save);
        Assert.StartsWith("Survey: About You | Age |", game.Run("click Play").Split('\n')[1]);
        game.Run("click 14 to 19");
        // With only the age answered, Submit prints no event and the survey stays open.
        Assert.Equal("", Printed(game, "click Submit"));
        Assert.Contains("Survey: About You", game.Screen());
        // An unanswered group's Animator is in the Buzz state; age was answered, so only Gender
        // and IsMaori buzz.
        string Buzzed() => string.Join(" ", new[] { "Age", "Gender", "IsMaori" }.Where(g => GameObject.Find(g).GetComponent<Animator>().currentState == "Buzz"));
        Assert.Equal("Gender IsMaori", Buzzed());
        // With all three answered, one analytics event holds the three answers, and level select
        // opens.
        Assert.Equal("Analytics: Survey {Age=2, Gender=2, Ethnicity=2}\n", Printed(game, "click Female", "click No", "click Submit"));
        Assert.Contains("LevelSelect: Level Select |", game.Screen());
        game = Play.Start(save);
        // A restart over this save goes past the survey.
        Assert.Contains("LevelSelect: Level Select |", game.Run("click Play"));

        game = Play.Start();
        game.Run("click Play");
        // Skip sends no event, and later visits through Play don't ask again.
        Assert.Equal("", Printed(game, "click Skip"));
        Assert.Contains("LevelSelect: Level Select |", game.Screen());
        game.Run("click Back");
        Assert.Contains("LevelSelect: Level Select |", game.Run("click Play"));
    }

    [Fact]
    public void TheRateAndLinkButtonsOpenTheirAddresses()
    {
        Session game = Play.Start();
        // Each button prints one OpenURL line, in click order.
        Assert.Equal("OpenURL: market://details?id=com.standin.game\nOpenURL: https://example.org/\n", Printed(game, "click Rate the Game", "click Website"));
    }

    [Fact]
    public void TheFpsAndVersionShowAndTheHackingSceneOpensItsTerminal()
    {
        Session game = Play.Start();
        // One second of frames gives the FPS counter a reading.
        game.Run("wait 1");
        // The screen must be exactly two lines: frames per second and milliseconds per frame, then
        // the start menu ending with version 1.0.
        Assert.Matches(@"^FPS: \(\d+\.\d fps\) \| \d+\.\d\d ms\nStartMenu: .* \| 1\.0$", game.Screen());

        // Starting in the named scene opens its code terminal with Execute, Fast forward and Exit.
        game = Play.Start(null, "Scene_HackingInterface");
        Assert.Matches(@"^CodeInterface: .*\| Execute \| Fast forward \| >> \| Exit$", game.Run("wait 1"));
    }
}
