using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as stubs/Host does, with its own save folder, and fails the test when a game
/// script threw (the stand-in reports those on standard error and goes on, as Unity does).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
    private readonly StringWriter errors = new StringWriter();
    private readonly TextWriter stderr = Console.Error;

    protected GameTest()
    {
        Console.SetError(errors);
        GameHost.Start(saveDir);
    }

    public void Dispose()
    {
        Console.SetError(stderr);
        Directory.Delete(saveDir, true);
        Assert.Equal("", errors.ToString());
    }

    /// <summary>
    /// Runs host commands, one a line, and returns what the last one printed.
    /// </summary>
    protected string Run(params string[] commands)
    {
        string output = "";
        foreach (string command in commands)
        {
            output = GameHost.Run(command);
        }
        return output;
    }

    /// <summary>
    /// From the menu into a new game, its first frames run.
    /// </summary>
    protected void NewGame()
    {
        Run("tap PlayGame", "wait 0.1");
    }

    protected MainHandler Main => GameHost.FindComponent<MainHandler>();
    protected MapHandler Map => GameHost.Map();

    protected string TextOf(string path)
    {
        return GameHost.FindObject(path).GetComponent<Text>().text;
    }

    protected bool Shown(string path)
    {
        return GameHost.FindObject(path) != null;
    }
}
