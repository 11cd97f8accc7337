using System;
using System.IO;
using System.Linq;
using TabTale;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, with its save in a fresh temporary folder, and drives it with
/// the host's commands. Each test starts from the same state: what a boot keeps (the environment, the
/// device's network, the clock, the data folder, the store and the game's statics)
/// is set back before it.
/// </summary>
public abstract class Play : IDisposable
{
    static readonly DateTime Origin = ServerTime.Origin;
    static readonly string Data = GameDB.Folder;

    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", SaveFolder);
        Environment.SetEnvironmentVariable("SOCIAL_NETWORK_ALLOWED", null);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ServerTime.Origin = Origin;
        GameDB.Folder = Data;
        BillingService.TestPurchasesSucceed = false;
        Scenes.CorridorView = null;
        LevelLoader.doorConfigData = null;
        LevelLoader.MoveToNextDoor = false;
        LevelLoader.levelName = string.Empty;
        ModalPopupShop.reloadShop = ModalPopupShop.refreshAfterPurchasesRestored = false;
        Engine.Output = TextWriter.Null;
    }

    protected void Boot() { Host.Boot(); }

    /// <summary>Boots, starts a match in the level and loads the level's scenes, as the pre-level popup's start does.</summary>
    protected void StartLevel(string id)
    {
        Boot();
        Run("wait 1");
        LevelLoader.doorConfigData = Get<ItemConfigModel>().GetItem("CorridorDoor_Biology");
        Get<MatchStateModel>().StartMatchInLevel(id);
        LevelLoader.LoadLevel();
        Run("wait 3");
    }

    /// <summary>A player who chose Tom (kept in the save) starts the level.</summary>
    protected void StartLevelAsTom(string id)
    {
        Directory.CreateDirectory(SaveFolder);
        File.WriteAllText(Path.Combine(SaveFolder, "PlayerPrefs.json"), "{\"selectedCheater\":1}");
        StartLevel(id);
    }

    /// <summary>Starts the level and plays its briefing's clip events.</summary>
    protected void Playing(string id)
    {
        StartLevel(id);
        Run("send LevelUI AnimEventObjectiveMsgSlideInFinished", "wait 2.5", "send LevelUI AnimEventObjectiveMsgSlideOutFinished", "wait 0.1");
    }

    /// <summary>Into the corridor from the start screen, the first-door tutorial already done unless asked; before runs ahead of the tap.</summary>
    protected void ToCorridor(bool firstDoorTutorialDone = true, Action before = null)
    {
        Boot();
        Run("wait 1");
        if (firstDoorTutorialDone) Get<MapStateModel>().SetTutorialClickOnFirstDoorInCorridorShown();
        before?.Invoke();
        Run("send TapToPlay OnClickHandlerLoadLevel Corridor", "wait 3");
    }

    /// <summary>Levels 1 to upTo won with the stars.</summary>
    protected static void Won(int upTo, int stars)
    {
        for (int i = 1; i <= upTo; i++)
        {
            var level = new LevelStateData { id = i.ToString(), score = 100, status = MatchStatus.Won };
            level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), stars));
            Get<LevelStateModel>().SetLevel(level);
        }
    }

    protected static T Get<T>() { return GameContext.Context.injectionBinder.GetInstance<T>(); }
    protected static Game G { get { return Game.game; } }
    /// <summary>The first active object of the name, or null.</summary>
    protected static GameObject Find(string name) { return GameObject.Find(name); }
    /// <summary>The first object of the name, shown or not.</summary>
    protected static GameObject Any(string name) { return Engine.Live().First(g => g.name == name); }
    /// <summary>The scene loaded alone, then the UI scene whose root object (CorridorUI, MapModel, LevelUI) is there.</summary>
    protected static string LoadedScenes()
    {
        var ui = new[] { "CorridorUI:CorridorUI", "MapUI:MapModel", "GameUI:LevelUI" }.Select(p => p.Split(':')).Where(p => Engine.Live().Any(g => g.name == p[1]));
        return Application.loadedLevelName + string.Concat(ui.Select(p => "," + p[0]));
    }

    protected void Run(params string[] commands) { foreach (var c in commands) Host.Execute(c); }
    protected bool Logged(string text) { return Engine.Log.Any(l => l.Contains(text)); }
    protected int Count(string text) { return Engine.Log.Count(l => l.Contains(text)); }

    public void Dispose()
    {
        if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
    }
}
