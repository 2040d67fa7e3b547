// Stand-in for the Unity engine's Input (not the engine): no keyboard, mouse or touch reaches the program, so every
// key and button answers "not pressed", but for the key a test presses with EngineLoop.Press: down (and held) in the
// next frame, up in the one after.
namespace UnityEngine {
    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        ScrollLock = 302, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3,
        Joystick1Button4, Joystick1Button5, Joystick1Button6, Joystick1Button7
    }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public static class Input {
        public static bool anyKey { get { return false; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        internal static KeyCode pressed, released;
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && key == pressed; }
        public static bool GetKeyUp(KeyCode key) { return key != KeyCode.None && key == released; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }
}
