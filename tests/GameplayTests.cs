/*
 * Drives whole play sessions through text commands and checks the screen text each Run returns.
 * The end of that text names the controlled piece and its grid cell, such as "Player 0,1,1" or
 * "Robot_1 0,1,9". Each test first gets a game standing in a level from In, then sends key, click,
 * drag, type and wait commands in order, because each command acts on whatever state the earlier
 * ones left. Execute and Pieces read scene objects directly for what the screen text does not
 * show: the highlighted block on each frame, and where movable pieces stand. Most tests end by
 * asserting that Debug.errors is empty, so any error logged during play fails them.
 */
using System.IO;
using System.Linq;
using CodeBlocks;
using Cube;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>Moving the cube, the camera, collectables, terminals, programs and the robot, played through the start in the
/// shipped levels (README.md).</summary>
public class GameplayTests
{
    /// <summary>
    /// Nine forward rolls from level 1 - 2's spawn, ending on its terminal. The tests that use it
    /// then see the code interface opened with Robot_1 at 0,1,9.
    /// </summary>
    static readonly string[] ToTerminal12 = Enumerable.Repeat("key W", 9).ToArray();

    /// <summary>A new game in that level ("1 - 1": its start tutorial closed); a later level is opened by a save that has passed the one before.</summary>
    static Session In(string level)
    {
        // Each call gets its own data folder, so a session starts from its own save and has no
        // passed levels unless one is written below.
        string save = Play.NewDataFolder();
        // Level 1 - 2 needs "Hub 1 - 1" passed and 2 - 1 needs "Hub 1 - 2". Any other name gives
        // null, and the commands below then open 1 - 1 whatever was asked.
        string passed = level == "1 - 2" ? "Hub 1 - 1" : level == "2 - 1" ? "Hub 1 - 2" : null;
        // The prefs file is written before Start so that the session reads it at launch.
        if (passed != null) File.WriteAllText(Path.Combine(save, "PlayerPrefs.json"), "{\"Survey\":\"i:1\",\"HighestLevelPassed\":\"s:" + passed + "\"}");
        Session game = Play.Start(save);
        // With a fresh save, Play leads to a Skip step and 1 - 1 opens with its tutorial, which
        // Next and Done close. With a passed level, only the level's button is needed.
        Run(game, passed == null ? new[] { "click Play", "click Skip", "click 1 - 1", "click Next", "click Done" } : new[] { "click Play", "click " + level });
        return game;
    }

    [Fact]
    public void TheKeysRollTheCubeOneCellRelativeToTheCameraOverEdgesAndOneMoveAtATime()
    {
        Session game = In("1 - 1");
        // From the spawn at 0,1,0, W rolls one cell along +z. D then lands on 1,0,1, one step
        // lower, so the cube has rolled over the platform's edge; A climbs back to 0,1,1.
        Assert.EndsWith("Player 0,1,1", Run(game, "key W"));
        Assert.EndsWith("Player 1,0,1", Run(game, "key D"));
        Assert.EndsWith("Player 0,1,1", Run(game, "key A"));
        Assert.EndsWith("Player 0,1,0", Run(game, "key DownArrow"));
        // UpArrow is held for 0.1 s before Run sends it again. The cube still ends only one cell
        // on from 0,1,0, so a roll under way takes no second move.
        StandInDevice.PressKey(KeyCode.UpArrow);
        game.Wait(0.1f);
        Assert.EndsWith("Player 0,1,1", Run(game, "key UpArrow"));
        // After Q turns the camera, W rolls along -x instead of +z: from 0,1,1 that is -1,0,1,
        // again over an edge.
        Assert.EndsWith("Player -1,0,1", Run(game, "key Q", "key W"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void QAndETurnTheCameraAQuarterAndXOrZZoomInThenBackOut()
    {
        Session game = In("1 - 1");
        // More than one object carries the MainCamera tag, so the one named Camera is picked; its
        // parent is the pivot that turns.
        Transform camera = GameObject.FindGameObjectsWithTag("MainCamera").First(g => g.name == "Camera").transform;
        Assert.Equal(new Vector3(0, 5, -6), camera.localPosition);
        Run(game, "key Q");
        Assert.Equal(270f, camera.parent.localEulerAngles.y, 1);
        // From 270, two E presses pass 0 and reach 90, so each press turns 90 degrees and the
        // angle wraps at 360.
        Run(game, "key E", "key E");
        Assert.Equal(90f, camera.parent.localEulerAngles.y, 1);
        // Each zoom key moves the camera more than 4 units from its rest at (0,5,-6) on the first
        // press and exactly back on the second.
        foreach (string key in new[] { "key X", "key Z" })
        {
            Run(game, key);
            Assert.True(Vector3.Distance(camera.localPosition, new Vector3(0, 5, -6)) > 4);
            Run(game, key);
            Assert.Equal(new Vector3(0, 5, -6), camera.localPosition);
        }
    }

    [Fact]
    public void BlocksBetweenTheCameraAndTheCubeTurnSeeThroughUntilTheCubeMovesOn()
    {
        Session game = In("2 - 1");
        // Collects the cells of every renderer whose material is named Transparent. Distinct
        // merges several renderers in one cell, and the result is empty when nothing is
        // see-through.
        string SeeThrough() => string.Join(" ", Object.FindObjectsOfType<MeshRenderer>().Where(r => r.material.name == "Transparent")
            .Select(r => new Grid3(r.transform.position)).Distinct());
        // After two W the cube stands at 0,1,2 with nothing see-through. D then rolls it down to
        // 1,0,2, and the block at 2,0,1 turns transparent.
        Run(game, "key W", "key W");
        Assert.Equal("", SeeThrough());
        Assert.EndsWith("Player 1,0,2", Run(game, "key D"));
        Assert.Contains("(2, 0, 1)", SeeThrough());
        // Rolling back up with A leaves no transparent block.
        Run(game, "key A");
        Assert.Equal("", SeeThrough());
    }

    [Fact]
    public void CollectablesGiveBlocksOrFunctionUsesAndCountDownAndATerminalWithSomeLeftWarnsEachTimeAndStaysShut()
    {
        Session game = In("1 - 1");
        // This path leaves three collectables untaken, so the terminal reached with A warns with a
        // count of 3 and the code interface does not open.
        Run(game, "key D", "key W", "key W", "key W", "key W");
        string warned = Run(game, "key A");
        Assert.Contains("CollectablesWarning: Collect every code block before using the terminal. | 3 | OK", warned);
        Assert.DoesNotContain("CodeInterface", warned);
        Assert.EndsWith("Player 0,1,3", Run(game, "click OK", "key S"));
        // The roll onto 0,1,3 picked one up, so the next warning counts 2 and the terminal still
        // stays shut.
        warned = Run(game, "key W");
        Assert.Contains("CollectablesWarning: Collect every code block before using the terminal. | 2 | OK", warned);
        Assert.DoesNotContain("CodeInterface", warned);
        // These moves take the rest, so W now opens the interface, whose library lists the
        // collected blocks with their counts.
        Run(game, "click OK", "key S", "key S", "key S", "key W", "key W");
        Assert.Contains("CodeInterface: Forward | 2 | Forward | 2 | Forward | 2 | Turn Right | 1 |", Run(game, "key W"));

        // In 2 - 1 the HUD counts the blocks left: 3 at the start, 2 after one W, and 0 after two
        // more.
        game = In("2 - 1");
        Assert.Contains("HUD: 2-1 | Blocks left | 3\n", game.Screen());
        Assert.Contains("HUD: 2-1 | Blocks left | 2\n", Run(game, "key W"));
        Assert.Contains("HUD: 2-1 | Blocks left | 0\n", Run(game, "key W", "key W"));
        // The "0 | 1" after the function list is the use counter: none placed of one collected.
        Assert.Contains("CodeInterface: Forward | 2 | Forward | 2 | Forward | 2 | Function #1 | Delete | Function #2 | Delete | Function #3 | Delete | 0 | 1 |", Run(game, "key W"));
        Assert.Empty(Debug.errors);
    }

    /// <summary>
    /// The library text that 1 - 2's terminal shows when every collectable there is taken; the
    /// tests append what follows it.
    /// </summary>
    const string Library12 = "CodeInterface: Forward | 3 | Forward | 3 | Forward | 3 | Forward | 3 | Turn Left | 1 | Turn Left | 1 | Turn Right | 1 | Turn Right | 1 | "
        + "Repeat | 1 | Repeat | 1 | Repeat While | 1 | Tile Colour | Repeat While | 1 | Tile Colour | If | 1 | Tile Colour | If | 1 | Tile Colour | ";

    [Fact]
    public void TheTerminalOpensWithTheRobotInFrontAndTheBlocksCollectedAndExitKeepsTheUnusedOnes()
    {
        Session game = In("1 - 2");
        // Opening the terminal puts Robot_1 at 0,1,9 as the reported piece, and Player no longer
        // appears. The counter after the functions reads 0 | 0 in this level.
        string opened = Run(game, ToTerminal12);
        Assert.Contains(Library12 + "Function #1 | Delete | Function #2 | Delete | Function #3 | Delete | 0 | 0 | Execute | Fast forward | >> | Exit\n", opened);
        Assert.EndsWith("Robot_1 0,1,9", opened);
        Assert.DoesNotContain("Player", opened);
        Run(game, "click Forward", "click Turn Left");
        string left = Run(game, "click Exit");
        Assert.DoesNotContain("CodeInterface", left);
        // Exit closes the interface and reports the Player again, on the terminal cell 0,1,9.
        Assert.EndsWith("Player 0,1,9", left);
        // up the one-block step (the movable cube), never into it, then back down onto the terminal
        Assert.EndsWith("Player 0,2,10", Run(game, "key W"));
        // Stepping back with S reopens the terminal with the full library, so the two blocks
        // placed before Exit were not used up.
        Assert.Contains(Library12 + "Function #1", Run(game, "key S"));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void BlocksDraggedOrClickedIntoTheProgramStandInOrderMoveAndGoBackWithTheLibraryCountsRight()
    {
        Session game = In("1 - 2");
        Run(game, ToTerminal12);
        // Clicking a library block appends it to the program, which now reads Forward, Turn Left.
        Run(game, "click Forward", "click Turn Left");
        // Dropping on Program/Forward inserts Turn Right after Forward. Each placed block takes
        // one from its library count, so Turn Left and Turn Right fall to 0.
        string built = Run(game, "drag Turn Right Program/Forward");
        Assert.Contains("Forward | 2 | Forward | 2 | Forward | 2 | Turn Left | 0 | Turn Right | 0 | Repeat | 1 |", built);
        Assert.Contains("| 0 | 0 | Forward | Turn Right | Turn Left | Execute |", built);
        // Dropping a program block on Divider_1 moves it to the front; the library counts do not
        // change.
        Assert.Contains("| 0 | 0 | Turn Left | Forward | Turn Right | Execute |", Run(game, "drag Program/Turn Left Program/Divider_1"));
        // Dragging a program block to the Library removes it and gives its count back, so Forward
        // returns to 3.
        string back = Run(game, "drag Program/Forward Library");
        Assert.Contains("Forward | 3 | Forward | 3 | Forward | 3 | Forward | 3 | Turn Left | 0 |", back);
        Assert.Contains("| 0 | 0 | Turn Left | Turn Right | Execute |", back);

        // a loop moves and goes back with its body
        Run(game, "click Repeat", "drag Forward Program/Repeat");
        // Repeat, its body Forward and its End move to the front together.
        Assert.Contains("| 0 | 0 | Repeat | Forward | End | Turn Left | Turn Right | Execute |", Run(game, "drag Program/Repeat Program/Divider_1"));
        // Sent back, the loop returns with its body: Forward goes back to 3 and Repeat to 1.
        back = Run(game, "drag Program/Repeat Library");
        Assert.Contains("| 0 | 0 | Turn Left | Turn Right | Execute |", back);
        Assert.Contains("Forward | 3 | Forward | 3 | Forward | 3 | Forward | 3 | Turn Left | 0 | Turn Right | 0 | Repeat | 1 | Repeat | 1 |", back);
        Assert.Empty(Debug.errors);
    }

    /// <summary>Hub 1 level 2's program: Repeat 2 [Forward] pushes the cube off the button to the blue tile, If red [Turn Right],
    /// While red [Forward] stops on green, Turn Left, Forward onto the bot exit.</summary>
    static readonly string[] Program12 = { "click Repeat", "drag Forward Program/Repeat", "type Iterations 2", "click If", "drag Turn Right Program/If",
        "click Repeat While", "drag Forward Program/Repeat While", "click Turn Left", "click Forward" };

    [Fact]
    public void ARepeatRunsNTimesAWhileWhileItsTileColourHoldsAnIfOnceAndAClickCyclesTheColour()
    {
        Session game = In("1 - 2");
        Run(game, ToTerminal12);
        // Blocks dropped into a loop or If go inside it, before its End. Each If and Repeat While
        // gets a Tile Colour block.
        Assert.Contains("| 0 | 0 | Repeat | Forward | End | If | Tile Colour | Turn Right | End | Repeat While | Tile Colour | Forward | End | Turn Left | Forward | Execute |",
            Run(game, Program12));
        // the program's width still holds its most indented block, though the last block added stands at the left
        Assert.Equal(30, Object.FindObjectsOfType<CodeBlockSequencePanel>().Single(s => s.codeBlockHolder.CompareTag("BlockSequence")).scrollRect.content.sizeDelta.x);
        // green: the while never starts on red, so the robot turns back and pushes the cube on instead of reaching the exit
        Run(game, "click Program/WhileBlock/Tile Colour");
        Assert.Contains("| Repeat | 2 | 2 | Forward | End |", Run(game, "click Execute"));
        Assert.EndsWith("Robot_2 0,1,12", Run(game, "wait 5"));
        // blue, then red again
        Run(game, "click Program/WhileBlock/Tile Colour", "click Program/WhileBlock/Tile Colour", "click Execute");
        string done = Run(game, "wait 5");
        Assert.DoesNotContain("CodeInterface", done);
        // The bot exit closes the interface and brings the Player to 2,1,12.
        Assert.EndsWith("Player 2,1,12", done);
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void AFunctionIsBuiltNamedAndCalledAsOftenAsItsUsesAllowAndRenamingOrDeletingOneLeavesTheOthers()
    {
        Session game = In("2 - 1");
        // Four W reach 2 - 1's terminal with every block collected.
        Run(game, "key W", "key W", "key W", "key W");
        Run(game, "click Function #1");
        // A Forward dropped into Function #1's editor takes one from the library, leaving Forward
        // at 1.
        Assert.Contains("CodeInterface: Forward | 1 | Forward | 1 | Function #1 | Delete | Function #2 | Delete | Function #3 | Delete | 0 | 1 | Execute | Fast forward | Forward | << | Exit",
            Run(game, "drag Forward FunctionEditor/Divider_1"));
        // Typing into a function's name field renames its entry in the list.
        Assert.Contains("| Walk | Delete | Function #2 | Delete | Function #3 | Delete |", Run(game, "type Function #1 Walk"));
        Run(game, "click Function #2", "drag Forward FunctionEditor/Divider_1");
        // The second function takes the other Forward, so Forward falls to 0.
        Assert.Contains("Forward | 0 | Walk | Delete | Step | Delete | Function #3 | Delete |", Run(game, "type Function #2 Step"));
        // Deleting Function #3 removes only its entry; Walk and Step stay.
        Assert.Contains("Forward | 0 | Walk | Delete | Step | Delete | 0 | 1 |", Run(game, "click Function #3/Delete"));
        // the deleted function's program (shown) goes with it: no block can be dropped there any more
        Assert.Contains("Forward | 1 | Forward | 1 | Walk | Delete | 0 | 1 | Execute | Fast forward | << | Exit",
            Run(game, "click Step/Delete", "drag Forward FunctionEditor/Divider_1"));

        // one function use collected: one call, and the counter shows it taken
        Assert.Contains("| Walk | Delete | 1 | 1 | Walk | Delete | Execute |", Run(game, "drag Walk Program/Divider_1", "drag Walk Program/Divider_1"));
        Run(game, "click Execute");
        Assert.EndsWith("Robot_2 0,1,5", Run(game, "wait 2"));
        // Leaving and coming back empties the program. The counter is 0 | 1 again and Forward is
        // 1, since Step's Forward was given back when Step was deleted.
        Run(game, "click Exit", "key W");
        Assert.Contains("Forward | 1 | Forward | 1 | Walk | Delete | 0 | 1 | Execute |", Run(game, "key S"));
        // a call sent back to the library, or deleting a function whose call is placed, gives its use back
        Assert.Contains("| Walk | Delete | 0 | 1 | Execute |", Run(game, "drag Walk Program/Divider_1", "drag Program/Walk Library"));
        Run(game, "drag Walk Program/Divider_1");
        // With a call placed, deleting Walk removes it from the list and the program, and the
        // counter returns to 0 | 1.
        string deleted = Run(game, "click Walk/Delete");
        Assert.DoesNotContain("Walk", deleted);
        Assert.Contains("| 0 | 1 | Execute |", deleted);
        Assert.Empty(Debug.errors);
    }

    /// <summary>Clicks Execute and follows the run frame by frame until Execute is back on: each change of the marked block and of the
    /// robot's cell, and the frames the run took.</summary>
    static (string marks, int frames) Execute(Session game)
    {
        // The click is made directly rather than through Run, so the loop below sees every frame
        // of the run from its first.
        StandInDevice.Click(GameObject.Find("Execute"));
        var marks = new System.Collections.Generic.List<string>();
        int frames = 0;
        // Runs at most 300 frames. The first 5 are always stepped, then stepping stops as soon as
        // Execute is interactable again, which marks the end of the run.
        for (; frames < 300 && (frames < 5 || !GameObject.Find("Execute").GetComponent<UnityEngine.UI.Button>().interactable); frames++)
        {
            game.Wait(Session.FrameTime);
            var highlight = Object.FindObjectOfType<CodeBlockHighlightPanel>();
            // Reads the text of the highlighted block's panel, or "-" when no block is
            // highlighted.
            string mark = highlight ? ((CodeBlockPanel)Ui.Get(highlight, "codeBlockPanel")).upperDisplayText.text : "-";
            // Appends the cell of the last Robot found.
            mark += " " + new Grid3(Object.FindObjectsOfType<Robot>().Last().transform.position);
            // Only changes are kept, so a block marked over many frames gives one entry.
            if (marks.LastOrDefault() != mark) marks.Add(mark);
        }
        return (string.Join(" > ", marks), frames);
    }

    [Fact]
    public void ExecuteRunsTheProgramOnTheRobotMarkingEachBlockFasterWithFastForwardAndABotExitPutsTheCubeThere()
    {
        Session game = In("1 - 2");
        Run(game, ToTerminal12);
        // off the terminal's side (a drop), along it, up the red platform's face (a climb) and on
        Run(game, "click Turn Right", "click Forward", "click Turn Left", "click Repeat", "drag Forward Program/Repeat", "type Iterations 3");
        var normal = Execute(game);
        // A block is marked before the robot's cell changes: for example, Forward (0, 1, 9) is
        // followed by Forward (1, 0, 9). Repeat is marked four times, once before each of its
        // three passes and once as it ends, and the final "-" means no block is highlighted.
        Assert.Equal("Turn Right (0, 1, 9) > Forward (0, 1, 9) > Forward (1, 0, 9) > Turn Left (1, 0, 9) > Repeat (1, 0, 9) > Forward (1, 0, 9) > "
            + "Forward (1, 0, 10) > Repeat (1, 0, 10) > Forward (1, 0, 10) > Repeat (1, 0, 10) > Forward (1, 0, 10) > Forward (2, 0, 10) > Repeat (2, 0, 10) > - (2, 0, 10)",
            normal.marks);
        Run(game, "click Fast forward");
        var fast = Execute(game);
        Assert.EndsWith("- (2, 0, 10)", fast.marks);
        // The same program under Fast forward ends in the same cell but must take fewer than 70%
        // of the normal run's frames.
        Assert.True(fast.frames < normal.frames * 0.7, fast.frames + " frames fast, " + normal.frames + " not");

        game = In("1 - 1");
        // In 1 - 1 the tutorial terminal's Next, Forward and Done, then one more Forward, build a
        // program whose run ends on the bot exit.
        Run(game, "key W", "key W", "key W", "key W", "click Next", "click Forward", "click Done", "click Forward");
        string done = Run(game, "click Execute");
        Assert.DoesNotContain("CodeInterface", done);
        Assert.EndsWith("Player 0,1,6", done);
        Assert.Empty(Debug.errors);
    }

    /// <summary>Where the level's movable cubes and bombs stand (and, for a bomb, its block in the level and its heading), and whether its button is on.</summary>
    static string Pieces() => string.Join(" ", Object.FindObjectsOfType<CubeMovement>().Where(m => m.CompareTag("MovableCube")).Select(m => "cube " + new Grid3(m.transform.position))
        .Concat(Object.FindObjectsOfType<BombMovement>().Select(b => "bomb " + new Grid3(b.transform.position) + " " + GameController.GetBlockAtPosition(new Grid3(b.transform.position)).BlockType
            + " " + new Grid3(b.transform.forward)))
        .Concat(Object.FindObjectsOfType<ButtonSurface>().Select(b => "button " + (b.IsOn ? "on" : "off"))));

    [Fact]
    public void TheRobotPushesCubesTogglesButtonsAndMovesBombsAndEnteringTheTerminalAgainPutsThemBack()
    {
        Session game = In("1 - 2");
        Run(game, ToTerminal12);
        // Before any run the movable cube stands at 0,1,10 and the button is off.
        Assert.Equal("cube (0, 1, 10) button off", Pieces());
        // the third push rolls the cube off the blue platform's far edge, as the player's cube would roll
        Run(game, "click Repeat", "drag Forward Program/Repeat", "type Iterations 3", "click Execute", "wait 2");
        Assert.Equal("cube (0, 0, 13) button on", Pieces());
        Run(game, "click Exit", "key W");
        Assert.EndsWith("Robot_3 0,1,9", Run(game, "key S"));
        // Entering the terminal again puts the cube and the button back as they were.
        Assert.Equal("cube (0, 1, 10) button off", Pieces());
        // The level block at 0,0,12 is still the blue robot platform after the cube was put back.
        Assert.Equal(GarviZo.BlockTypes.BlueRobotPlatform, GameController.GetBlockAtPosition(new Grid3(0, 0, 12)).BlockType);
        Run(game, "click Exit", "key Return", "click Level Select");
        // Level select unloads the level, and no movable piece is left.
        Assert.Equal("", Pieces());

        game = In("2 - 1");
        Run(game, "key W", "key W", "key W", "key W");
        // The bomb starts at 2,1,1 facing -z.
        Assert.Equal("bomb (2, 1, 1) Bomb (0, 0, -1)", Pieces());
        Run(game, "click Forward");
        // each run puts the bomb back first
        for (int run = 0; run < 3; run++)
        {
            Run(game, "click Execute", "wait 2");
            // All three runs end alike, with the bomb at 2,1,0 facing +x.
            Assert.Equal("bomb (2, 1, 0) Bomb (1, 0, 0)", Pieces());
        }
        Run(game, "click Exit", "key W", "key S");
        Assert.Equal("bomb (2, 1, 1) Bomb (0, 0, -1)", Pieces());
        // Two Forwards reach the bot exit: the Player ends at 0,1,6 and the bomb is pushed one
        // cell further, to 3,1,0.
        Assert.EndsWith("Player 0,1,6", Run(game, "click Forward", "click Forward", "click Execute", "wait 1"));
        Assert.Equal("bomb (3, 1, 0) Bomb (1, 0, 0)", Pieces());
        // what was put back belongs to the level, and goes with it
        Assert.Contains("LevelSelect: Level Select", Run(game, "key Return", "click Level Select"));
        Assert.Equal("", Pieces());
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void RollingOntoSpikesRestartsTheLevelWithItsCollectablesBack()
    {
        Session game = In("1 - 2");
        Run(game, "key W", "key W", "key W");
        // The D roll lands on spikes at 0,1,0, and the level restarts during the wait.
        Assert.EndsWith("Player 0,1,0", Run(game, "key D"));
        Run(game, "wait 1");
        // After the restart the nine W path opens the terminal with the full library, so the
        // level's collectables are back.
        Assert.Contains(Library12 + "Function #1", Run(game, ToTerminal12));
        Assert.Empty(Debug.errors);
    }

    [Fact]
    public void TheCubeExitEndsTheLevelAndARestartedProgramStillHasTheNextLevelOpen()
    {
        // Both sessions share one save folder, so the second Start reads what the first wrote.
        string save = Play.NewDataFolder();
        Session game = Play.Start(save);
        Run(game, "click Play", "click Skip", "click 1 - 1", "click Next", "click Done", "key W", "key W", "key W", "key W", "click Next", "click Forward",
            "click Done", "click Forward", "click Execute");
        // W onto the cube exit ends the level.
        Assert.Contains("LevelFinished: Level Complete!", Run(game, "key W", "wait 1"));

        game = Play.Start(save);
        // The new session shows 1 - 2 open from the save, while 2 - 1 stays off.
        Assert.EndsWith("LevelSelect: Level Select | 1 | First Steps | 1 - 1 | 1 - 2 | 2 | Loops | 2 - 1 (off) | Back", Run(game, "click Play"));
        Assert.Empty(Debug.errors);
    }
}
