// Stand-in for the engine's Application, SceneManager, Resources and PlayerPrefs: scenes come from
// the host's scene table (one not in it logs the engine's error), prefabs from its prefab table,
// and PlayerPrefs are saved as JSON in the save folder ($PERSISTENT_DATA_PATH, else ./save).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public static class Application
    {
        /// <summary>
        /// Settable in this stub; in Unity, version, platform and internetReachability are
        /// read-only.
        /// </summary>
        public static string version { get; set; } = "1.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                path = string.IsNullOrEmpty(path) ? Path.GetFullPath("save") : path;
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>
        /// Only logs the URL here; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static string loadedLevelName { get { return Engine.ActiveScene; } }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
        public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
        public static AsyncOperation LoadLevelAsync(string name) { return SceneManager.LoadSceneAsync(name); }
        public static AsyncOperation LoadLevelAsync(int index) { return SceneManager.LoadSceneAsync(Engine.Scenes[index].Key); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Resources
    {
        public static Object Load(string path) { return Engine.Template(path); }
        public static T Load<T>(string path) where T : Object
        {
            var o = Engine.Template(path);
            if (o is T t) return t;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return null;
        }
        public static Object Load(string path, Type type) { var o = Engine.Template(path); return o != null && type.IsInstanceOfType(o) ? o : null; }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Engine.Prefabs.Keys.Where(k => k.StartsWith(path.TrimEnd('/') + "/")).Select(Load<T>).Where(o => o != null).ToArray();
        }
        /// <summary>
        /// Unloads nothing here; the operation only runs its queued frames, while Unity's frees
        /// assets no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(() => { }); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (System.IO.File.Exists(File))
                {
                    var data = JsonMapper.ToObject(System.IO.File.ReadAllText(File));
                    foreach (var key in data.Keys)
                    {
                        var v = data[key];
                        values[key] = v.IsInt ? (object)(int)v : (string)v;
                    }
                }
                return values;
            }
        }

        /// <summary>Drops the values read so far, so the next read comes from the save folder again.</summary>
        public static void Reload() { values = null; }

        /// <summary>
        /// Every set and DeleteKey writes the whole file at once here; Unity keeps changes in
        /// memory until Save or a normal quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void Save()
        {
            var data = new JsonData();
            data.SetJsonType(JsonType.Object);
            foreach (var pair in Values)
                data[pair.Key] = pair.Value is int i ? new JsonData(i) : new JsonData((string)pair.Value);
            System.IO.File.WriteAllText(File, data.ToJson());
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(int index) { LoadScene(Engine.Scenes[index].Key, LoadSceneMode.Single); }
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            if (Engine.InBuild(name)) Engine.LoadNextFrame(() => Engine.LoadScene(name, mode == LoadSceneMode.Additive));
        }
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            return !Engine.InBuild(name) ? null : new AsyncOperation(() => Engine.LoadScene(name, mode == LoadSceneMode.Additive));
        }
    }
}
