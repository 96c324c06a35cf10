// Stand-in for UnityEngine.Input (Unity does not run here): the mouse, touches and keys are state
// that the host or a test sets before a frame (the setters are stand-in-only); Down/Up are the
// edges between frames.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        private static readonly bool[] s_Buttons = new bool[3], s_PrevButtons = new bool[3], s_ButtonDown = new bool[3], s_ButtonUp = new bool[3];
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static int touchCount { get { return s_Touches.Length; } }
        public static bool anyKey { get { return s_Keys.Count > 0 || s_Buttons[0] || s_Buttons[1] || s_Buttons[2]; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0 || s_ButtonDown[0] || s_ButtonDown[1] || s_ButtonDown[2]; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }
        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetMouseButton(int button) { return s_Buttons[button]; }
        public static bool GetMouseButtonDown(int button) { return s_ButtonDown[button]; }
        public static bool GetMouseButtonUp(int button) { return s_ButtonUp[button]; }

        // Stand-in-only setters, called by the host or a test before a frame.
        public static void SetKey(KeyCode key, bool down) { if (down) s_Keys.Add(key); else s_Keys.Remove(key); }
        public static void SetMouseButton(int button, bool down) { s_Buttons[button] = down; }
        public static void SetTouches(params Touch[] touches) { s_Touches = touches ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (var k in s_Keys) if (!s_PrevKeys.Contains(k)) s_Down.Add(k);
            foreach (var k in s_PrevKeys) if (!s_Keys.Contains(k)) s_Up.Add(k);
            for (int i = 0; i < 3; i++)
            {
                s_ButtonDown[i] = s_Buttons[i] && !s_PrevButtons[i];
                s_ButtonUp[i] = !s_Buttons[i] && s_PrevButtons[i];
            }
        }

        internal static void EndFrame()
        {
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
            for (int i = 0; i < 3; i++) s_PrevButtons[i] = s_Buttons[i];
        }

        internal static void ResetInput()
        {
            s_Keys.Clear(); s_PrevKeys.Clear(); s_Down.Clear(); s_Up.Clear();
            for (int i = 0; i < 3; i++) s_Buttons[i] = s_PrevButtons[i] = s_ButtonDown[i] = s_ButtonUp[i] = false;
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
