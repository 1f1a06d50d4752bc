/*
 * Checks level loading and saving through SaveLoad: the shipped StreamingAssets levels, a level
 * built in editor mode and read back, and file-name cleaning. Each test begins from a reset engine
 * host with no LevelListController instance. Dispose turns editor mode off and builds a new
 * controller for the next test. Load calls SaveLoad.LoadLevels, keeps the controller its callback
 * received, and reads the standard level list. Dump turns a level into one string of blocks and
 * surfaces, so two levels can be compared whole.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cube;
using GarviZo;
using UnityEngine;
using Xunit;

/// <summary>SaveLoad: the shipped levels, a level saved in the editor and read back, file names.</summary>
public class SaveLoadTests : IDisposable
{
    public SaveLoadTests()
    {
        EngineHost.Reset();
        // Starts with no controller instance, so each test sees which controller loading leaves
        // behind.
        LevelListController.Instance = null;
    }

    public void Dispose()
    {
        Application.isEditor = false;
        new LevelListController();
    }

    /// <summary>
    /// Blocks join with "; " and their surfaces with ", ", so equal strings mean the same blocks
    /// and surfaces in the same order; a bomb at (1, 1, 0) with one BombArrow facing Left and
    /// rotated Forward gives "Bomb (1, 1, 0): BombArrow Left/Forward".
    /// </summary>
    static string Dump(Level level) => string.Join("; ", level.Blocks.Select(b => b.BlockType + " " + b.Position + ": "
        + string.Join(", ", b.Surfaces.Select(s => $"{s.SurfaceType} {s.Direction}/{s.Rotation}"))));

    static List<Level> Load(out LevelListController calledBack)
    {
        LevelListController got = null;
        // A lambda can't capture an out parameter, so the callback writes to a local that is
        // copied out after LoadLevels returns.
        SaveLoad.LoadLevels(c => got = c);
        calledBack = got;
        return LevelListController.GetStandardLevels().Levels;
    }

    [Fact]
    public void TheShippedLevelsLoadInTheNamesListsOrderAndHoldEveryKind()
    {
        // Reads the level files from a StreamingAssets folder under the test output directory.
        Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        List<Level> levels = Load(out LevelListController calledBack);
        Assert.Same(LevelListController.Instance, calledBack);
        Assert.Equal(new[] { "Hub 1 - 1", "Hub 1 - 2", "Hub 2 - 1" }, levels.Select(l => l.LevelName));
        // The names list holds one file name per level, "Level_" + name + ".dat", in the same
        // order as the loaded levels.
        Assert.Equal(levels.Select(l => "Level_" + l.LevelName + ".dat"), SaveLoad.LevelNameList.LevelNameStrings);
        var blocks = levels.SelectMany(l => l.Blocks).ToList();
        // Between them the shipped levels must use every block type except Empty and the DONOTUSE
        // ones, and every surface type except Empty; sorting the distinct values keeps the result
        // independent of where each type first appears.
        Assert.Equal(Enum.GetValues<BlockTypes>().Where(t => t != BlockTypes.Empty && !t.ToString().StartsWith("DONOTUSE")),
            blocks.Select(b => b.BlockType).Distinct().OrderBy(t => t));
        Assert.Equal(Enum.GetValues<SurfaceTypes>().Where(t => t != SurfaceTypes.Empty),
            blocks.SelectMany(b => b.Surfaces).Select(s => s.SurfaceType).Distinct().OrderBy(t => t));
    }

    [Fact]
    public void LevelsSavedInTheEditorLoadBackInTheOrderMadeWithTheirBlocksAndSurfaces()
    {
        Application.isEditor = true;
        // A new temporary folder keeps this test's files apart from the shipped levels.
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory("cube-saveload").FullName;
        // an empty names list, read back, empties the one SaveLoad holds
        new LevelListController();
        SaveLoad.SaveLevelNames(new LevelNames());
        SaveLoad.LoadLevels(_ => { });
        // The expected load order is creation order, second before first, and first loads back
        // with no blocks even though only second is saved explicitly.
        Level second = new Level("Hub 2 - 1"), first = new Level("Hub 1 - 1");
        Block bomb = new Block(BlockTypes.Bomb, new Grid3(1, 1, 0));
        bomb.AddSurface(Direction.Left, new Surface(SurfaceTypes.BombArrow, Direction.Left) { Rotation = Direction.Forward });
        second.AddBlock(bomb, null, false);
        second.AddBlock(new Block(BlockTypes.RedRobotPlatform, new Grid3(-3, 0, 5)), null, false);
        second.Save();
        // The dumps are taken before reloading, so the levels read back are compared with what was
        // in memory.
        string[] saved = { Dump(second), Dump(first) };

        LevelListController.Instance = null;
        List<Level> levels = Load(out LevelListController calledBack);
        Assert.Same(LevelListController.Instance, calledBack);
        Assert.Equal(new[] { "Hub 2 - 1", "Hub 1 - 1" }, levels.Select(l => l.LevelName));
        Assert.Equal(saved, levels.Select(Dump));
        // Checks the dump format itself, so the test can't pass with both sides dumped as empty
        // strings.
        Assert.Contains("Bomb (1, 1, 0): BombArrow Left/Forward", saved[0]);
    }

    [Fact]
    public void SanitizeFileNameDropsWhatAFileNameCannotHold()
    {
        Assert.Equal("Hub 1 - 2", SaveLoad.SanitizeFileName("Hub 1 - 2"));
        // Slashes, backslash, colon, asterisk, question mark, double quote, angle brackets, pipe
        // and NUL are all removed, leaving only the letters.
        Assert.Equal("abcdefghij", SaveLoad.SanitizeFileName("a/b\\c:d*e?f\"g<h>i|j\0"));
    }
}
