using System;
using System.Globalization;
using System.Linq;
using TabTale;
using UnityEngine;

/// <summary>
/// Plays the engine's part: the scene and prefab tables, the frame loop at 30 frames a second of
/// game time, and the commands wait, send, press, release, key, away, show, load and quit.
/// </summary>
public static class Host
{
    public const float FramesPerSecond = 30f;

    /// <summary>A fresh player: the tables filled, the context forgotten, the first scene loaded.</summary>
    public static void Boot()
    {
        Engine.Reset();
        GameContext.Forget();
        Engine.Scenes.Clear();
        Engine.Prefabs.Clear();
        Scenes.Register();
        Engine.LoadScene(Engine.Scenes[0].Key, false);
    }

    /// <summary>Runs one command line; false on quit.</summary>
    public static bool Execute(string line)
    {
        var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        switch (words[0])
        {
            case "wait": Engine.Run(Number(words[1]), FramesPerSecond); break;
            case "send": Send(words[1], words[2], words.Skip(3).ToArray()); break;
            case "press": Input.Press(new Vector2(Number(words[1]), Number(words[2]))); Engine.Step(1f / FramesPerSecond); break;
            case "release": Input.Release(); Engine.Step(1f / FramesPerSecond); break;
            case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Engine.Step(1f / FramesPerSecond); break;
            case "away": Engine.Away(Number(words[1])); break;
            case "show": Console.Write(Show()); break;
            case "load": Engine.LoadScene(words[1], false); break;
            case "quit": return false;
            default: Console.WriteLine("Unknown command: " + words[0]); break;
        }
        return true;
    }

    static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

    /// <summary>Calls a method by name on the components of an active object, as a button or an animation event does:
    /// NAME#N names the Nth active object of that name, in the order they were made; the overload is the one the words parse as.</summary>
    public static void Send(string objectName, string method, params string[] args)
    {
        int nth, hash = objectName.LastIndexOf('#');
        if (hash > 0 && int.TryParse(objectName.Substring(hash + 1), out nth)) objectName = objectName.Substring(0, hash); else nth = 1;
        var go = Engine.Live().Where(g => g.name == objectName && g.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
        if (go == null) { Console.WriteLine("No active object " + objectName); return; }
        var called = false;
        foreach (var c in go.GetComponents<MonoBehaviour>())
        {
            // Overloads taking strings come last, as any word reads as a string.
            foreach (var m in c.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                .Where(x => x.Name == method && x.GetParameters().Length == args.Length).OrderBy(x => x.GetParameters().Count(p => p.ParameterType == typeof(string))))
            {
                object[] values;
                try { values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray(); }
                catch (Exception) { continue; }
                try { m.Invoke(c, values); } catch (Exception e) { Engine.Report(e); }
                called = true;
                break;
            }
        }
        if (!called) Console.WriteLine("No method " + method + " on " + objectName);
    }

    static object Convert(string word, Type type)
    {
        if (type.IsEnum) return Enum.Parse(type, word);
        if (type == typeof(string)) return word;
        return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The screen: every active object with its texts, sprites and button states.</summary>
    public static string Show()
    {
        var text = new System.Text.StringBuilder();
        foreach (var root in Engine.Roots().Where(r => r.activeInHierarchy)) Show(root.transform, 0, text);
        foreach (var drawn in GUI.Drawn) text.AppendLine("GUI " + drawn);
        return text.ToString();
    }

    static void Show(Transform t, int depth, System.Text.StringBuilder text)
    {
        var parts = new System.Collections.Generic.List<string>();
        foreach (var c in t.gameObject.GetComponents<Component>())
        {
            var described = Scenes.Describe(c);
            if (described != null) parts.Add(described);
        }
        text.Append(new string(' ', depth * 2)).Append(t.gameObject.name);
        if (parts.Count > 0) text.Append("  ").Append(string.Join("  ", parts));
        text.AppendLine();
        foreach (Transform child in t)
            if (child.gameObject.activeSelf) Show(child, depth + 1, text);
    }
}
