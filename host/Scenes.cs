using UnityEngine;

/// <summary>
/// The engine's assets as the host holds them: the scenes of the build (name to root objects with
/// the game's components and the inspector values their code reads) and the Resources prefabs,
/// with blank placeholder art.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Scene("Start", () =>
        {
            var root = new GameObject("GameContext").AddComponent<GameContext>();
            root.gameConfig = ScriptableObject.CreateInstance<GameConfig>();
            root.guiConfig = ScriptableObject.CreateInstance<GUIConfig>();
            new GameObject("KickOff").AddComponent<KickOff>();
        });
    }

    static void Scene(string name, System.Action layout)
    {
        Engine.Scenes.Add(new System.Collections.Generic.KeyValuePair<string, System.Action>(name, layout));
    }

    /// <summary>What `show` prints of a component: texts, sprites and button states.</summary>
    public static string Describe(Component c)
    {
        return null;
    }
}
