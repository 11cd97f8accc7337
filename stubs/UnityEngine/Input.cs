// Stand-in for the engine's Input: one touch (and the mouse's left button) that the host holds
// and frees at a screen point, and keys the host presses for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None, Escape, Space, Return, Backspace, Mouse0, Z }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static bool down, pressedThisFrame, releasedThisFrame;
        static Vector2 point, lastPoint;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>The host holds the touch at a screen point (or moves it there while held).</summary>
        public static void Press(Vector2 screenPoint)
        {
            if (!down) { pressedThisFrame = true; lastPoint = screenPoint; }
            down = true;
            point = screenPoint;
        }
        /// <summary>The host frees the touch.</summary>
        public static void Release() { if (down) releasedThisFrame = true; down = false; }

        /// <summary>The host presses a key: it reads as down in the coming frame.</summary>
        public static void PressKey(KeyCode key) { keys.Add(key); }

        internal static void NextFrame() { pressedThisFrame = releasedThisFrame = false; lastPoint = point; keys.Clear(); }
        internal static void Reset() { down = pressedThisFrame = releasedThisFrame = false; point = lastPoint = Vector2.zero; keys.Clear(); }

        public static int touchCount { get { return down || releasedThisFrame ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            var phase = pressedThisFrame ? TouchPhase.Began : releasedThisFrame ? TouchPhase.Ended : point != lastPoint ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { position = point, deltaPosition = point - lastPoint, phase = phase };
        }
        public static Touch[] touches
        {
            get
            {
                var list = new List<Touch>();
                if (touchCount > 0) list.Add(GetTouch(0));
                return list.ToArray();
            }
        }
        public static Vector3 mousePosition { get { return point; } }
        public static bool GetMouseButton(int button) { return button == 0 && down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && releasedThisFrame; }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(string name) { return keys.Contains((KeyCode)System.Enum.Parse(typeof(KeyCode), name, true)); }
    }
}
