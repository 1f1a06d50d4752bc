/*
 * Tests level editing against a temporary streaming-assets folder: creating, editing, saving,
 * renaming, removing and round-tripping levels. Written .dat files are read back with
 * SelledexSerializer, and Dump turns blocks into comparable text. Before each test the constructor
 * resets the engine, switches to editor mode and empties the shared static level state, then
 * counts LevelListController.UpdateLevels events in _updates. Dispose detaches that counter,
 * leaves editor mode and empties the level list again. Level files sit under Levels in that folder
 * as Level_<name>.dat, and LevelNames.dat lists them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cube;
using GarviZo;
using UnityEngine;
using Xunit;

/// <summary>The level-editing calls, in the editor, saving under a fresh streaming-assets folder.</summary>
public class LevelEditingTests : IDisposable
{
    /// <summary>
    /// Counts UpdateLevels events in this test: 1 after a new level, 2 after a block is added and
    /// saved.
    /// </summary>
    int _updates;

    public LevelEditingTests()
    {
        EngineHost.Reset();
        Application.isEditor = true;
        // A new temporary directory for each test, so file asserts see only this test's output.
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory("cube-levels").FullName;
        // The static state: a new controller holds an empty level list; an empty names list, read back, empties SaveLoad's.
        new LevelListController();
        SaveLoad.SaveLevelNames(new LevelNames());
        SaveLoad.LoadLevels(_ => { });
        // Subscribed after the reset, so the count leaves out any update the reset raised.
        LevelListController.UpdateLevels += Count;
    }

    void Count() => _updates++;

    public void Dispose()
    {
        LevelListController.UpdateLevels -= Count;
        Application.isEditor = false;
        // Empties the static level list again for the next test.
        new LevelListController();
    }

    static string FilePath(string file) => Path.Combine(Application.streamingAssetsPath, "Levels", file);

    static T Read<T>(string file)
    {
        using (FileStream stream = File.OpenRead(FilePath(file)))
            return (T)new SelledexSerializer().Deserialize(stream, null, typeof(T));
    }

    /// <summary>
    /// Writes each block as "Type position: surface direction/rotation, ..." in list order, so
    /// equal strings mean the same blocks in the same order.
    /// </summary>
    static string Dump(IEnumerable<Block> blocks) => string.Join("; ", blocks.Select(b => b.BlockType + " " + b.Position + ": "
        + string.Join(", ", b.Surfaces.Select(s => $"{s.SurfaceType} {s.Direction}/{s.Rotation}"))));

    /// <summary>
    /// Rebuilds a Level from the file on disk, so it shows what was saved, not the object in
    /// memory.
    /// </summary>
    static string Saved(string levelName) => Dump(new Level(Read<LevelModel>("Level_" + levelName + ".dat")).Blocks);

    [Fact]
    public void NewLevelIsTheStarterPlatformSavedAndListed()
    {
        Level level = new Level("Edit 1");
        // A new level starts as one CubePlatform at the origin carrying four surfaces.
        string starter = "CubePlatform (0, 0, 0): BotExit Up/Up, Spawn Down/Up, Terminal Forward/Up, CubeExit Back/Up";
        Assert.Equal(starter, Dump(level.Blocks));
        Assert.Equal(starter, Saved("Edit 1"));
        // The constructor alone has already written the file and the names list, listed the level
        // and raised UpdateLevels once.
        Assert.Equal(new[] { "Level_Edit 1.dat" }, Read<LevelNamesModel>("LevelNames.dat").LevelNameStrings);
        Assert.Equal(new[] { level }, LevelListController.GetStandardLevels().Levels);
        Assert.Same(level, LevelListController.GetLevel("Edit 1"));
        Assert.Null(LevelListController.GetLevel("Edit 2"));
        Assert.Equal(1, _updates);
    }

    [Fact]
    public void SaveRewritesTheFileAndListsOnlyANewLevel()
    {
        Level level = new Level("Edit 1");
        level.AddBlock(new Block(BlockTypes.Bomb, new Grid3(0, 1, 0)), null, false);
        Assert.StartsWith("CubePlatform", Saved("Edit 1"));
        level.Save();
        // The file ends with the bomb only after Save. The names list keeps one entry because the
        // level was already listed.
        Assert.EndsWith("; Bomb (0, 1, 0): ", Saved("Edit 1"));
        Assert.Equal(new[] { "Level_Edit 1.dat" }, Read<LevelNamesModel>("LevelNames.dat").LevelNameStrings);
        Assert.Equal(2, _updates);
    }

    [Fact]
    public void EditsChangeTheGrid()
    {
        Level level = new Level("Edit 1");
        Block robot = new Block(BlockTypes.RobotPlatform, new Grid3(2, 0, 0));
        robot.AddSurface(Direction.Up, new Surface(SurfaceTypes.Terminal, Direction.Up));
        level.AddBlock(robot, null, true);
        Assert.Same(robot, level.GetBlockAtPosition(new Grid3(2, 0, 0)));
        level.RemoveSurface(new Grid3(0, 0, 0), Direction.Up);
        level.RemoveDuplicateSurfaces(SurfaceTypes.Terminal);
        // RemoveDuplicateSurfaces clears the Terminal on the robot block too.
        Assert.Equal(SurfaceTypes.Empty, robot.GetSurfaceInDirection(Direction.Up).SurfaceType);
        // a spawn not saved yet goes with the saved one
        robot.AddSurface(Direction.Left, new Surface(SurfaceTypes.Spawn, Direction.Left));
        level.RemoveDuplicateSurfaces(SurfaceTypes.Spawn);
        Assert.Equal(SurfaceTypes.Empty, robot.GetSurfaceInDirection(Direction.Left).SurfaceType);
        level.RemoveBlock(new Grid3(2, 0, 0), false);
        Assert.True(level.IsPositionEmpty(new Grid3(2, 0, 0)));
        level.Save();
        // Only CubeExit remains. RemoveSurface took BotExit, each RemoveDuplicateSurfaces call
        // took every surface of its type, and the robot block is gone.
        Assert.Equal("CubePlatform (0, 0, 0): CubeExit Back/Up", Saved("Edit 1"));
    }

    [Fact]
    public void AMovedBlockKeepsItsSurfaces()
    {
        Level level = new Level("Edit 1");
        level.AddBlock(new Block(BlockTypes.CubePlatform, new Grid3(0, 0, 1)), null, false);
        Block bomb = new Block(BlockTypes.Bomb, new Grid3(0, 1, 0));
        bomb.AddSurface(Direction.Forward, new Surface(SurfaceTypes.BombArrow, Direction.Forward));
        level.AddBlock(bomb, null, false);
        // The controller's current level is set so that the bomb's step has a level to move the
        // block in.
        new GameObject("GameController").AddComponent<GameController>()._currentLevel = level;
        BombMovement mover = new GameObject("Bomb").AddComponent<BombMovement>();
        // The mover starts at the bomb block's cell, so its step moves that block.
        mover.CurrentPosition = bomb.Position;
        mover.Move(Grid3.Forward); // Level.MoveBlock is internal: a bomb's step calls it
        Assert.True(level.IsPositionEmpty(new Grid3(0, 1, 0)));
        Assert.Equal(SurfaceTypes.BombArrow, level.GetBlockAtPosition(new Grid3(0, 1, 1)).GetSurfaceInDirection(Direction.Forward).SurfaceType);
    }

    [Fact]
    public void ALoadedLevelSavesBeforeItIsFilledAndItsBlocksLoseOnlyTheSurfaceRemoved()
    {
        Level made = new Level("Edit 1");
        Block cube = new Block(BlockTypes.MovableCube, new Grid3(0, 1, 0));
        cube.AddSurface(Direction.Left, new Surface(SurfaceTypes.Spikes, Direction.Left));
        cube.AddSurface(Direction.Right, new Surface(SurfaceTypes.Button, Direction.Right));
        made.AddBlock(cube, null, true);
        string saved = Saved("Edit 1");
        // A new controller and LoadLevels reload from disk, so GetLevel returns a loaded instance
        // rather than made.
        new LevelListController();
        SaveLoad.LoadLevels(_ => { });
        Level loaded = LevelListController.GetLevel("Edit 1");
        loaded.Save();
        // Saving the loaded level before any change rewrites the same content.
        Assert.Equal(saved, Saved("Edit 1"));
        loaded.RemoveSurface(new Grid3(0, 1, 0), Direction.Left);
        loaded.Save();
        // Only the Spikes entry drops out; the Button on the same block stays.
        Assert.Equal(saved.Replace("Spikes Left/Up, ", ""), Saved("Edit 1"));
    }

    [Fact]
    public void SetNameRenamesTheFileAndTheListEntry()
    {
        Level level = new Level("Edit 1");
        // The slash is dropped from the name, so the list, the file name and the model all use
        // "Edit2".
        level.SetName("Edit/2");
        Assert.Same(level, LevelListController.GetLevel("Edit2"));
        Assert.Equal(new[] { "Level_Edit2.dat" }, Read<LevelNamesModel>("LevelNames.dat").LevelNameStrings);
        Assert.False(File.Exists(FilePath("Level_Edit 1.dat")));
        Assert.Equal("Edit2", Read<LevelModel>("Level_Edit2.dat").LevelName);
    }

    [Fact]
    public void RemoveLevelTakesItOutOfMemoryTheNamesListAndTheDisk()
    {
        Level first = new Level("Edit 1"), second = new Level("Edit 2");
        // The ids are read before the removal, so the one that survives can be checked.
        List<int> ids = Read<LevelNamesModel>("LevelNames.dat").LevelIDs;
        LevelListController.RemoveLevel(first);
        Assert.Equal(new[] { second }, LevelListController.GetStandardLevels().Levels);
        LevelNamesModel names = Read<LevelNamesModel>("LevelNames.dat");
        Assert.Equal(new[] { "Level_Edit 2.dat" }, names.LevelNameStrings);
        // The schema matches a name to its id by index: both lists stay in step.
        Assert.Equal(2, ids.Distinct().Count());
        // The surviving id belongs to the second level, so the id list shifted with the names.
        Assert.Equal(new[] { ids[1] }, names.LevelIDs);
        Assert.False(File.Exists(FilePath("Level_Edit 1.dat")));
    }

    [Fact]
    public void LevelToModelToBytesAndBackKeepsEveryBlockSurfaceDirectionAndRotation()
    {
        Level level = new Level("Edit 1");
        foreach (BlockTypes type in Enum.GetValues<BlockTypes>())
        {
            // Each block type gets one block at x equal to its value. Each of its six surfaces
            // gets a type and rotation from (type + direction) mod 15 and mod 6, so the
            // combinations vary.
            Block block = new Block(type, new Grid3((int)type, 2, -1));
            foreach (Direction d in Enum.GetValues<Direction>())
                block.AddSurface(d, new Surface((SurfaceTypes)(((int)type + (int)d) % 15), d) { Rotation = (Direction)(((int)type + (int)d + 1) % 6) });
            level.AddBlock(block, null, false);
        }
        level.Save();
        Level back;
        using (MemoryStream stream = new MemoryStream())
        {
            new SelledexSerializer().Serialize(stream, level.ToModel());
            // The stream is rewound so that the read starts at the bytes just written.
            stream.Position = 0;
            back = new Level((LevelModel)new SelledexSerializer().Deserialize(stream, null, typeof(LevelModel)));
        }
        // 15 blocks, one for each BlockTypes value.
        Assert.Equal(15, level.Blocks.Count);
        Assert.Equal(Dump(level.Blocks), Dump(back.Blocks));
        // The world start and end positions survive the round trip too.
        Assert.Equal((level.WorldStartPosition, level.WorldEndPosition), (back.WorldStartPosition, back.WorldEndPosition));
    }
}
