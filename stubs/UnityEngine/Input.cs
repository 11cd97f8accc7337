// Stand-in for the engine's Input: one touch (and the mouse's left button) that the host holds
// and frees at a screen point; keys are never down.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None, Escape, Space, Return, Backspace, Mouse0, Z }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static bool down, pressedThisFrame, releasedThisFrame;
        static Vector2 point, lastPoint;

        /// <summary>The host holds the touch at a screen point (or moves it there while held).</summary>
        public static void Press(Vector2 screenPoint)
        {
            if (!down) { pressedThisFrame = true; lastPoint = screenPoint; }
            down = true;
            point = screenPoint;
        }
        /// <summary>The host frees the touch.</summary>
        public static void Release() { if (down) releasedThisFrame = true; down = false; }

        internal static void NextFrame() { pressedThisFrame = releasedThisFrame = false; lastPoint = point; }
        internal static void Reset() { down = pressedThisFrame = releasedThisFrame = false; point = lastPoint = Vector2.zero; }

        public static int touchCount { get { return down || releasedThisFrame ? 1 : 0; } }
        public static Touch GetTouch(int index)
        {
            var phase = pressedThisFrame ? TouchPhase.Began : releasedThisFrame ? TouchPhase.Ended : point != lastPoint ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch { fingerId = 0, position = point, deltaPosition = point - lastPoint, phase = phase, tapCount = 1 };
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
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
    }
}
