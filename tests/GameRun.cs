using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game started through the host, with a fresh backend data file and settings folder.</summary>
public sealed class GameRun : IDisposable
{
    public readonly string Dir;
    public Host Host;

    public GameRun()
    {
        Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        Restart();
    }

    /// <summary>Starts the player again on the same data, and waits for the main screen.</summary>
    public void Restart()
    {
        Host = new Host(Path.Combine(Dir, "parse-data.json"), Dir, TextWriter.Null);
        Host.Wait(1);
    }

    public void Do(params string[] commands)
    {
        foreach (string c in commands) Host.Execute(c);
    }

    /// <summary>What `show` prints.</summary>
    public List<string> Show()
    {
        int from = Host.Lines.Count + 1;
        Host.Execute("show");
        return Host.Lines.Skip(from).ToList();
    }

    public string ActiveScene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    public void Dispose()
    {
        Directory.Delete(Dir, true);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
