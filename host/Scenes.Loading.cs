using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The loading part's scenes: the start screen with its tap-to-play button and the kept LevelLoader
/// (with GameResume beside it), the "Load" scene shown between scenes and the "Restart" scene.
/// </summary>
public static partial class Scenes
{
    static partial void StartScene()
    {
        TapToCorridor("StartScreen", "TapToPlay");

        var go = new GameObject("LevelLoader");
        var loader = go.AddComponent<LevelLoader>();
        loader.ActiveModals = new List<AppModalView>();
        loader.MaskedScenes = new List<string> { "Load" };
        loader.CorridorScenes = new List<string> { "Corridor", "CorridorUI" };
        loader.MapScenes = new List<string> { "Map", "MapUI" };
        loader.LevelScenes = new List<string> { "Game", "GameUI" };
        var panel = Child(go, "LevelLoadingPanel", false);
        loader.LevelLoadingPanel = panel.transform;
        loader.LevelLoadingTipsText = Child<Text>(panel, "LevelLoadingTipsText");
        loader.ScissorsLeft = Child<Transform>(panel, "ScissorsLeft");
        loader.ScissorsRight = Child<Transform>(panel, "ScissorsRight");
        var bar = loader.loadingBar = Child(panel, "LoadingBar", false);
        loader.loadingAmountImage = Child(bar, "LoadingAmount").AddComponent<Image>();
        var tips = Child(go, "TipPanel");
        loader.tipPanel = (RectTransform)tips.transform;
        loader.tip = Child<Text>(tips, "Tip");
        panel.SetActive(false);
        tips.SetActive(false);
        go.AddComponent<GameResume>();
        // The match controls (start a match, win or lose it, change scene) ride on the kept loader.
        Child<UIStartMatch>(go, "StartMatch");
        Child<GameController>(go, "GameController");
        Child<UIChangeScene>(go, "ChangeScene");
    }

    /// <summary>A screen whose one button loads the corridor, as GameRestart's onClick entry does.</summary>
    static void TapToCorridor(string screen, string tap)
    {
        var button = Child<Button>(new GameObject(screen), tap);
        OnClick(button, button.gameObject.AddComponent<GameRestart>(), "OnClickHandlerLoadLevel", "Corridor");
    }

    static partial void LoadScene()
    {
        new GameObject("LoadScreen").AddComponent<Image>();
    }

    static partial void RestartScene()
    {
        TapToCorridor("RestartScreen", "TapToRestart");
    }
}
