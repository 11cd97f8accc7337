// Stand-in for the publisher framework's application layer: GameApplication (a hidden, kept
// MonoBehaviour that runs coroutines for plain classes, turns the engine's focus and pause messages
// into application events, reads the settings JSON files shipped in the output's Data/ folder, and
// at start writes the SDK's social consent answer), TTPlayerPrefs, NetworkCheck, ServerTime,
// CoreLogger, GameCommand and the RectTransform helpers.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using strange.extensions.command.impl;
using TabTale.Data;
using UnityEngine;

namespace TabTale
{
    public class ApplicationEvents
    {
        public event Action GainedFocus;
        public event Action LostFocus;
        /// <summary>After a pause, with the seconds (of ServerTime) the app was away.</summary>
        public event Action<float> Resumed;

        internal void Focus(bool focus) { (focus ? GainedFocus : LostFocus)?.Invoke(); }
        internal void Resume(float seconds) { Resumed?.Invoke(seconds); }
    }

    public class CoroutineFactory
    {
        readonly MonoBehaviour runner;

        internal CoroutineFactory(MonoBehaviour runner) { this.runner = runner; }

        public Coroutine StartCoroutine(Func<IEnumerator> routine) { return runner.StartCoroutine(routine()); }

        public Coroutine StartCoroutine(IEnumerator routine) { return runner.StartCoroutine(routine); }
    }

    public class GameApplication : MonoBehaviour
    {
        static GameApplication instance;
        DateTime pausedAt;

        public ApplicationEvents ApplicationEvents { get; private set; }
        public CoroutineFactory CoroutineFactory { get; private set; }

        /// <summary>The running application object, made at first use (again after the engine is reset).</summary>
        public static GameApplication Instance
        {
            get
            {
                if (instance == null || !Engine.Live().Contains(instance.gameObject))
                {
                    var go = new GameObject("GameApplication");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<GameApplication>();
                    instance.ApplicationEvents = new ApplicationEvents();
                    instance.CoroutineFactory = new CoroutineFactory(instance);
                    WriteSocialConsent();
                }
                return instance;
            }
        }

        /// <summary>The SDK's consent answer: social networks are allowed unless the environment
        /// variable SOCIAL_NETWORK_ALLOWED says 0, false or no.</summary>
        static void WriteSocialConsent()
        {
            string setting = (Environment.GetEnvironmentVariable("SOCIAL_NETWORK_ALLOWED") ?? "").Trim().ToLowerInvariant();
            PlayerPrefs.SetInt("isSocialNetworkAllowed", setting == "0" || setting == "false" || setting == "no" ? 0 : 1);
        }

        /// <summary>The settings file Data/&lt;name&gt;.json shipped with the game, as named values; null when absent.</summary>
        public static DataElement GetConfiguration(string name)
        {
            string path = Path.Combine(GameDB.Folder, name + ".json");
            return File.Exists(path) ? DataElement.Parse(File.ReadAllText(path)) : null;
        }

        void OnApplicationFocus(bool focus) { ApplicationEvents.Focus(focus); }

        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                pausedAt = ServerTime.Now;
            }
            else
            {
                ApplicationEvents.Resume((float)(ServerTime.Now - pausedAt).TotalSeconds);
            }
        }
    }

    /// <summary>Typed values over PlayerPrefs.</summary>
    public static class TTPlayerPrefs
    {
        public static void SetValue(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
    }

    public class NetworkCheck
    {
        public bool HasInternetConnection() { return Application.internetReachability != NetworkReachability.NotReachable; }

        public void ShowNoConnectionPopup() { Debug.LogWarning("No internet connection. Please check your connection and try again."); }
    }

    /// <summary>The game clock: the UTC time at Origin plus the game's unscaled time since start, so
    /// waiting in game time moves it; a test may move Origin to travel in time.</summary>
    public class ServerTime
    {
        public static DateTime Origin = DateTime.UtcNow;

        public static DateTime Now { get { return Origin.AddSeconds(Time.realtimeSinceStartup); } }


        public DateTime GetLocalTime() { return Now.ToLocalTime(); }
    }

    /// <summary>The framework's tagged log.</summary>
    public class CoreLogger
    {
        public static void LogDebug(string tag, object message) { Debug.Log("[" + tag + "] " + message); }
        public static void LogWarning(string tag, object message) { Debug.LogWarning("[" + tag + "] " + message); }
        public static void LogError(string tag, object message) { Debug.LogError("[" + tag + "] " + message); }

        public void Log(string tag, object message) { LogDebug(tag, message); }
    }

    /// <summary>The base of the game's commands: a command with the framework's tagged logger.</summary>
    public class GameCommand : Command
    {
        protected readonly CoreLogger logger = new CoreLogger();

        protected string Tag { get { return GetType().Name; } }
    }

    public static class RectTransformExtensions
    {
        public static void SetWidth(this RectTransform rect, float width) { rect.sizeDelta = new Vector2(width, rect.sizeDelta.y); }

        public static void SetHeight(this RectTransform rect, float height) { rect.sizeDelta = new Vector2(rect.sizeDelta.x, height); }
    }
}
