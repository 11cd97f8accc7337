using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, with its save in a fresh temporary folder, and drives it with
/// the host's commands.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
        Engine.Output = TextWriter.Null;
    }

    protected void Boot() { Host.Boot(); }
    /// <summary>Boots, starts a match in the level and loads the level's scenes, as the pre-level popup's start does.</summary>
    protected void StartLevel(string id)
    {
        Boot();
        Run("wait 1");
        var binder = GameContext.Context.injectionBinder;
        LevelLoader.doorConfigData = binder.GetInstance<TabTale.ItemConfigModel>().GetItem("CorridorDoor_Biology");
        binder.GetInstance<TabTale.MatchStateModel>().StartMatchInLevel(id);
        LevelLoader.LoadLevel();
        Run("wait 3");
    }

    protected void Run(params string[] commands) { foreach (var c in commands) Host.Execute(c); }
    protected bool Logged(string text) { return Engine.Log.Any(l => l.Contains(text)); }
    protected int Count(string text) { return Engine.Log.Count(l => l.Contains(text)); }

    public void Dispose()
    {
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
    }
}
