// Stand-in for the Unity engine (UnityEngine): Input (mouse, touches and keys set by the host), KeyCode, Touch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static Vector3 s_mousePos;
        static bool s_pendingDown, s_down, s_prevDown;
        static Touch[] s_pendingTouches = Array.Empty<Touch>();
        static Touch[] s_touches = Array.Empty<Touch>();
        static readonly HashSet<KeyCode> s_pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();

        /// <summary>
        /// Both flags are stored but nothing here reads them; in Unity they limit touches to one
        /// and turn touches into mouse events.
        /// </summary>
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        /// <summary>
        /// Always true in this stub; Unity reports whether the device supports touch.
        /// </summary>
        public static bool touchSupported => true;

        public static Vector3 mousePosition => s_mousePos;

        /// <summary>
        /// Only button 0 is tracked, so buttons 1 and 2 always give false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && s_down;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_down && !s_prevDown;

        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static Touch GetTouch(int index) => s_touches[index];

        public static bool GetKeyDown(KeyCode key) => s_keys.Contains(key);

        internal static void SetMouse(Vector2 position, bool down)
        {
            s_mousePos = new Vector3(position.x, position.y, 0f);
            s_pendingDown = down;
        }

        internal static void SetTouches(Touch[] touches) => s_pendingTouches = touches ?? Array.Empty<Touch>();

        internal static void PressKey(KeyCode key) => s_pendingKeys.Add(key);

        internal static void BeginFrame()
        {
            s_prevDown = s_down;
            s_down = s_pendingDown;
            s_touches = s_pendingTouches;
            s_keys.Clear();
            foreach (var k in s_pendingKeys) s_keys.Add(k);
            s_pendingKeys.Clear();
        }

        internal static void EndFrame() { }

        internal static void Reset()
        {
            s_mousePos = Vector3.zero;
            s_pendingDown = s_down = s_prevDown = false;
            s_pendingTouches = s_touches = Array.Empty<Touch>();
            s_pendingKeys.Clear();
            s_keys.Clear();
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
        Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Home = 278,
        End = 279,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Menu = 319,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }
}
