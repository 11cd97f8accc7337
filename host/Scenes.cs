using UnityEngine;

/// <summary>
/// The engine's assets as the host holds them: the scenes of the build (name to root objects with
/// the game's components and the inspector values their code reads) and the Resources prefabs,
/// with blank placeholder art.
/// </summary>
public static partial class Scenes
{
    public static void Register()
    {
        Scene("Start", () =>
        {
            var root = new GameObject("GameContext").AddComponent<GameContext>();
            root.gameConfig = ScriptableObject.CreateInstance<GameConfig>();
            root.guiConfig = ScriptableObject.CreateInstance<GUIConfig>();
            new GameObject("KickOff").AddComponent<KickOff>();
            StartScene();
        });
        Scene("Load", () => LoadScene());
        Scene("Restart", () => RestartScene());
        Scene("Corridor", () => CorridorScene());
        Scene("CorridorUI", () => CorridorUIScene());
        Scene("Map", () => MapScene());
        Scene("MapUI", () => MapUIScene());
        Scene("Game", () => GameScene());
        Scene("GameUI", () => GameUIScene());
        Scene("UploadConfig", () => UploadConfigScene());
        Prefab("Configs/ItemManagerConfig", () =>
        {
            var config = ScriptableObject.CreateInstance<ItemManagerConfig>();
            config.LoadItemConfigs();
            config.Upgrades.AddRange(new[] { "Invisibility", "Odie", "Pookie", "Timefreeze", "Lasagna" });
            config.Coins.AddRange(new[] { "PocketChange", "StackOfCoins", "BagOfCoins" });
            config.Specials.AddRange(new[] { "SummonTom", "SummonTomPack", "StarterPack", "RemoveAds", "FreeGift", "AllCostumesUnlock", "CorridorDoors" });
            return config;
        });
        CorridorPrefabs();
        MapPrefabs();
        LevelPrefabs();
        ShopPrefabs();
        PopupPrefabs();
    }

    // Each part of the game lays out its scenes and prefabs in its own file.
    static partial void StartScene();
    static partial void LoadScene();
    static partial void RestartScene();
    static partial void CorridorScene();
    static partial void CorridorUIScene();
    static partial void MapScene();
    static partial void MapUIScene();
    static partial void GameScene();
    static partial void GameUIScene();
    static partial void UploadConfigScene();
    static partial void CorridorPrefabs();
    static partial void MapPrefabs();
    static partial void LevelPrefabs();
    static partial void ShopPrefabs();
    static partial void PopupPrefabs();

    static void Prefab(string path, System.Func<Object> make) { Engine.Prefabs[path] = make; }

    static void Scene(string name, System.Action layout)
    {
        Engine.Scenes.Add(new System.Collections.Generic.KeyValuePair<string, System.Action>(name, layout));
    }

    /// <summary>What `show` prints of a component: texts, sprites and button states.</summary>
    public static string Describe(Component c)
    {
        switch (c)
        {
            case UnityEngine.UI.Text t: return "\"" + t.text + "\"";
            case UnityEngine.UI.Image i: return i.sprite != null ? "[" + i.sprite.name + "]" : null;
            case SpriteRenderer r: return r.sprite != null ? "<" + r.sprite.name + ">" : null;
            case UnityEngine.UI.Button b: return b.interactable ? "(button)" : "(button, off)";
            default: return null;
        }
    }
}
