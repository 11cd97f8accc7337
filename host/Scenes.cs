using UnityEngine;
using UnityEngine.UI;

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

    /// <summary>A child object under the parent, on a RectTransform unless asked otherwise.</summary>
    static GameObject Child(GameObject parent, string name, bool rect = true)
    {
        var go = new GameObject(name);
        if (rect) go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A child object with the component (its Transform, for Transform).</summary>
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = Child(parent, name, false);
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>A child button, with its image, whose click calls the method by name on the view.</summary>
    static Button UIButton(GameObject parent, string name, MonoBehaviour target, string method)
    {
        var go = Child(parent, name);
        go.AddComponent<Image>();
        var b = go.AddComponent<Button>();
        OnClick(b, target, method);
        return b;
    }

    /// <summary>Gives a scene's or prefab's button the onClick entry its view expects: a method by name, with its string argument if any.</summary>
    static void OnClick(Component button, MonoBehaviour target, string method, string argument = null)
    {
        var click = button.gameObject.AddComponent<Click>();
        click.target = target;
        click.method = method;
        click.argument = argument;
    }

    /// <summary>A button's persistent onClick entry, as the inspector holds it: a method by name on a component.</summary>
    public class Click : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        public string argument;

        void Awake() { GetComponent<Button>().onClick.AddListener(() => Engine.Call(target, method, argument == null ? new object[0] : new object[] { argument })); }
    }

    /// <summary>A popup's root: a RectTransform, its Animator (triggers kept) and its animation events.</summary>
    static GameObject PopupRoot(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.AddComponent<Animator>();
        go.AddComponent<PopupAnimEvents>();
        return go;
    }

    /// <summary>Blank placeholder art with the sprite's name.</summary>
    static Sprite Art(string name) { return new Sprite { name = name }; }

    static void Scene(string name, System.Action layout)
    {
        Engine.Scenes.Add(new System.Collections.Generic.KeyValuePair<string, System.Action>(name, layout));
    }

    /// <summary>What `show` prints of a component: texts, sprites and button states.</summary>
    public static string Describe(Component c)
    {
        switch (c)
        {
            case Text t: return "\"" + t.text + "\"";
            case Image i: return i.sprite != null ? "[" + i.sprite.name + "]" : null;
            case SpriteRenderer r: return r.sprite != null ? "<" + r.sprite.name + ">" : null;
            case Button b: return b.interactable ? "(button)" : "(button, off)";
            default: return null;
        }
    }
}
