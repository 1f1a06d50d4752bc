using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Tutorials and hints, sound and settings, language, survey, links and the debug helpers (issue 11), played through the start.</summary>
public class TutorialsAndSettingsTests
{
    /// <summary>What the stand-ins print (analytics events, opened addresses) while the commands run.</summary>
    static string Printed(Session game, params string[] commands)
    {
        var before = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { foreach (var c in commands) game.Run(c); }
        finally { Console.SetOut(before); }
        return printed.ToString();
    }

    [Fact]
    public void VolumeAndMuteChangeTheSourcesAndOutliveARestart()
    {
        string save = Play.NewDataFolder();
        Session game = Play.Start(save);
        game.Run("click Options");
        game.Run("click SoundMin");
        Assert.Contains("SoundVolume 0.00 | - | + | Mute | Music | MusicVolume 1.00 | - | + | [x] Mute", game.Run("click MusicMute"));
        string Sources() => string.Join(" ", UnityEngine.Object.FindObjectsOfType<AudioSource>().Select(s => $"{s.volume}{(s.mute ? "m" : "")}"));
        Assert.Equal("0 0 0 0 0 0 0 0 1m 1m", Sources());

        game = Play.Start(save);
        Assert.Contains("SoundVolume 0.00 | - | + | Mute | Music | MusicVolume 1.00 | - | + | [x] Mute", game.Run("click Options"));
        Assert.Equal("0 0 0 0 0 0 0 0 1m 1m", Sources());
        game.Run("click MusicMute");
        Assert.Equal("0 0 0 0 0 0 0 0 1 1", Sources());
    }

    [Fact]
    public void TheLanguageButtonsSwitchTheTextsAndTheChoiceOutlivesARestart()
    {
        string save = Play.NewDataFolder();
        Session game = Play.Start(save);
        Assert.Contains("StartMenu: Play | Options | Credits | English (off) | Māori |", game.Screen());
        Assert.Contains("StartMenu: Tākaro | Kōwhiringa | Ngā Mihi | Reo Pākehā | Te Reo Māori (off) |", game.Run("click Māori"));

        game = Play.Start(save);
        Assert.Contains("StartMenu: Tākaro | Kōwhiringa | Ngā Mihi | Reo Pākehā | Te Reo Māori (off) |", game.Screen());
        Assert.Contains("StartMenu: Play | Options | Credits | English (off) | Māori |", game.Run("click Reo Pākehā"));
    }

    [Fact]
    public void TheSurveyBuzzesWhatIsUnansweredThenSendsOneEventAndIsNotAskedAgain()
    {
        string save = Play.NewDataFolder();
        Session game = Play.Start(save);
        Assert.StartsWith("Survey: About You | Age |", game.Run("click Play").Split('\n')[1]);
        game.Run("click 14 to 19");
        Assert.Equal("", Printed(game, "click Submit"));
        Assert.Contains("Survey: About You", game.Screen());
        string Buzzed() => string.Join(" ", new[] { "Age", "Gender", "IsMaori" }.Where(g => GameObject.Find(g).GetComponent<Animator>().currentState == "Buzz"));
        Assert.Equal("Gender IsMaori", Buzzed());

        Assert.Equal("Analytics: Survey {Age=2, Gender=2, Ethnicity=2}\n", Printed(game, "click Female", "click No", "click Submit"));
        Assert.Contains("LevelSelect: Level Select |", game.Screen());

        game = Play.Start(save);
        Assert.Contains("LevelSelect: Level Select |", game.Run("click Play"));
    }

    [Fact]
    public void SkippingTheSurveyOpensLevelSelectAndItIsNotAskedAgain()
    {
        Session game = Play.Start();
        game.Run("click Play");
        Assert.Equal("", Printed(game, "click Skip"));
        Assert.Contains("LevelSelect: Level Select |", game.Screen());
        game.Run("click Back");
        Assert.Contains("LevelSelect: Level Select |", game.Run("click Play"));
    }

    [Fact]
    public void TheRateAndLinkButtonsOpenTheirAddresses()
    {
        Session game = Play.Start();
        Assert.Equal("OpenURL: market://details?id=com.standin.game\nOpenURL: https://example.org/\n", Printed(game, "click Rate the Game", "click Website"));
    }

    [Fact]
    public void TheFpsAndVersionShowAndTheHackingSceneOpensItsTerminalWithoutErrors()
    {
        Session game = Play.Start();
        game.Run("wait 1");
        Assert.Matches(@"^FPS: \(\d+\.\d fps\) \| \d+\.\d\d ms\nStartMenu: .* \| 1\.0$", game.Screen());

        game = Play.Start(null, "Scene_HackingInterface");
        Assert.Equal("CodeInterface: Delete | Delete | Delete | Execute | Fast forward | >> | Exit", game.Run("wait 1"));
        Assert.Empty(Debug.errors);
    }
}
