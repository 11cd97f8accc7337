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
        var screen = new GameObject("StartScreen");
        var tap = new GameObject("TapToPlay");
        tap.transform.SetParent(screen.transform, false);
        tap.AddComponent<Button>();
        tap.AddComponent<GameRestart>();
        OnClick(tap.transform, tap.GetComponent<GameRestart>(), "OnClickHandlerLoadLevel", "Corridor");

        var go = new GameObject("LevelLoader");
        var loader = go.AddComponent<LevelLoader>();
        loader.ActiveModals = new List<AppModalView>();
        loader.MaskedScenes = new List<string> { "Load" };
        loader.CorridorScenes = new List<string> { "Corridor", "CorridorUI" };
        loader.MapScenes = new List<string> { "Map", "MapUI" };
        loader.LevelScenes = new List<string> { "Game", "GameUI" };
        var panel = new GameObject("LevelLoadingPanel");
        panel.transform.SetParent(go.transform, false);
        loader.LevelLoadingPanel = panel.transform;
        loader.LevelLoadingTipsText = Child<Text>(panel, "LevelLoadingTipsText");
        loader.ScissorsLeft = Child<Transform>(panel, "ScissorsLeft");
        loader.ScissorsRight = Child<Transform>(panel, "ScissorsRight");
        var bar = new GameObject("LoadingBar");
        bar.transform.SetParent(panel.transform, false);
        loader.loadingBar = bar;
        var fill = new GameObject("LoadingAmount");
        fill.transform.SetParent(bar.transform, false);
        fill.AddComponent<RectTransform>();
        loader.loadingAmountImage = fill.AddComponent<Image>();
        var tips = new GameObject("TipPanel");
        tips.transform.SetParent(go.transform, false);
        loader.tipPanel = tips.AddComponent<RectTransform>();
        loader.tip = Child<Text>(tips, "Tip");
        panel.SetActive(false);
        tips.SetActive(false);
        go.AddComponent<GameResume>();
        // The match controls (start a match, win or lose it, change scene) ride on the kept loader.
        Child<UIStartMatch>(go, "StartMatch");
        Child<GameController>(go, "GameController");
        Child<UIChangeScene>(go, "ChangeScene");
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    static partial void LoadScene()
    {
        new GameObject("LoadScreen").AddComponent<Image>();
    }

    static partial void RestartScene()
    {
        var screen = new GameObject("RestartScreen");
        var tap = new GameObject("TapToRestart");
        tap.transform.SetParent(screen.transform, false);
        tap.AddComponent<Button>();
        tap.AddComponent<GameRestart>();
        OnClick(tap.transform, tap.GetComponent<GameRestart>(), "OnClickHandlerLoadLevel", "Corridor");
    }
}
