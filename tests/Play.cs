using System;
using System.IO;
using System.Linq;
using Xunit;

// The engine stand-in keeps one scene in static state: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the start does, with its own save folder (pass one again to restart the program).</summary>
static class Play
{
    public static Session Start(string dataFolder = null, string scene = null)
    {
        Environment.SetEnvironmentVariable("CUBE_DATA", dataFolder ?? NewDataFolder());
        return new Session(scene);
    }

    public static string NewDataFolder() => Directory.CreateTempSubdirectory("cube-test").FullName;

    /// <summary>Runs the commands in turn and returns the last screen.</summary>
    public static string Run(Session game, params string[] commands) => commands.Select(game.Run).ToList().Last();
}
