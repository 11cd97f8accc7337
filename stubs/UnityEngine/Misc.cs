// Stand-in for the engine's audio (AudioSource: state only, nothing sounds), immediate
// GUI (GUI.Button/GUI.Box answering the host's touch and recording what was drawn this frame),
// Handheld's full-screen movie (logged, not played) and WWW (local files read; no network).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>Immediate-mode GUI, called from OnGUI. The top left of the screen is (0, 0) and y grows downward.</summary>
    public static class GUI
    {
        /// <summary>What OnGUI drew in the current frame: "button: label" or "box: label".</summary>
        public static readonly List<string> Drawn = new List<string>();

        /// <summary>True when the touch was released inside the rect in this frame.</summary>
        public static bool Button(Rect position, string text)
        {
            Drawn.Add("button: " + text);
            var p = Input.mousePosition;
            return Input.GetMouseButtonUp(0) && position.Contains(new Vector2(p.x, Screen.height - p.y));
        }
        public static void Box(Rect position, string text) { Drawn.Add("box: " + text); }
    }

    public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
    public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

    public static class Handheld
    {
        /// <summary>Plays nothing: the movie is logged and the call returns at once, as after the movie ended.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode = FullScreenMovieScalingMode.AspectFit)
        {
            Debug.Log("PlayFullScreenMovie: " + path);
            return true;
        }
    }

    /// <summary>A download: file:// URLs and local paths are read at once; anything else finishes with the error "no network".</summary>
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        public string url { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public bool isDone { get { return true; } }
        public override bool keepWaiting { get { return false; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return error == null ? new Texture2D { name = Path.GetFileName(url) } : null; } }

        public WWW(string url)
        {
            this.url = url;
            var path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (url.Contains("://") && !url.StartsWith("file://")) error = "no network";
            else if (!File.Exists(path)) error = "file not found: " + path;
            else bytes = File.ReadAllBytes(path);
        }

        public void Dispose() { }
    }
}
