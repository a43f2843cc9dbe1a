// Stand-in for Unity's Input: the console's key and drag commands set it for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Menu = 319, Mouse0 = 323, Mouse1 = 324 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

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
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly List<Touch> touches = new List<Touch>();
        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// GetKeyUp and all mouse-button queries always give false here; Unity reports the real
        /// input.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKey(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool anyKeyDown => down.Count > 0;
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>The console: a key held down for the coming frame.</summary>
        public static void PressKey(KeyCode key) => down.Add(key);
        /// <summary>The console: a touch in the coming frame.</summary>
        public static void SetTouch(params Touch[] t) { touches.Clear(); touches.AddRange(t); mousePosition = t[0].position; }
        internal static void EndFrame() { down.Clear(); touches.Clear(); }
    }
}
