using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: localisation, key presses, full screen, text escaping and
/// formatting. Some are extension methods on StringBuilder and float.
/// </summary>
public static class Utils {
    static readonly Dictionary<KeyCode, bool> keyHeld = new Dictionary<KeyCode, bool>();
    static readonly Dictionary<KeyCode, int> keyFrame = new Dictionary<KeyCode, int>();
    static readonly Dictionary<KeyCode, bool> keyDownResult = new Dictionary<KeyCode, bool>();
    static readonly System.Random random = new System.Random();

    /// <summary>
    /// True on the frame the key goes down while the asked modifiers are held (control, alt,
    /// shift in that order: Alt+Enter is GetKeyDown(KeyCode.Return, false, true, false)). Several
    /// calls in one frame all get the same answer.
    /// </summary>
    public static bool GetKeyDown(KeyCode key, bool control = false, bool alt = false, bool shift = false) {
        if (control && !(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))) return false;
        if (alt && !(Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))) return false;
        if (shift && !(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))) return false;
        return KeyWentDown(key);
    }

    static bool KeyWentDown(KeyCode key) {
        int frame = Time.frameCount;
        int lastFrame;
        if (keyFrame.TryGetValue(key, out lastFrame) && lastFrame == frame) {
            return keyDownResult[key];
        }
        bool held = Input.GetKey(key);
        bool wasHeld;
        keyHeld.TryGetValue(key, out wasHeld);
        bool down = held && !wasHeld;
        keyHeld[key] = held;
        keyFrame[key] = frame;
        keyDownResult[key] = down;
        return down;
    }

    /// <summary>
    /// The Android back button arrives as Escape.
    /// </summary>
    public static bool BackButtonWasPressed() {
        return KeyWentDown(KeyCode.Escape);
    }

    public static bool IsFullscreen() {
        return Screen.fullScreen;
    }

    public static void SetFullscreen(bool fullscreen) {
        Screen.fullScreen = fullscreen;
    }

    public static void ToggleFullscreen() {
        SetFullscreen(!IsFullscreen());
    }

    /// <summary>
    /// Opens a link; width and height are the size of the browser window on platforms that open
    /// one.
    /// </summary>
    public static void OpenUrl(string url, int width, int height) {
        Debug.Log(string.Format("OpenUrl {0} ({1}x{2})", url, width, height));
        Application.OpenURL(url);
    }

    /// <summary>
    /// A launch argument "name=value" or "-name value" (also "?name=value&amp;..." in a page
    /// address); null when absent.
    /// </summary>
    public static string GetWebArgument(string name) {
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++) {
            string arg = args[i];
            if ((arg == "-" + name || arg == "--" + name) && i + 1 < args.Length) {
                return args[i + 1];
            }
            foreach (string part in arg.TrimStart('?', '-').Split('&', '?')) {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq) == name) {
                    return Uri.UnescapeDataString(part.Substring(eq + 1));
                }
            }
        }
        return null;
    }

    public static string GetDeviceName() {
        return SystemInfo.deviceName;
    }

    /// <summary>
    /// The platform; with details, the operating system and processor as well.
    /// </summary>
    public static string GetDeviceType(bool details) {
        string type = Application.platform.ToString();
        if (!details) return type;
        return string.Format("{0} {1} {2} x{3}", type, SystemInfo.operatingSystem, SystemInfo.processorType, SystemInfo.processorCount);
    }

    public static void Localize(UILabel label, string key) {
        if (label == null) return;
        UILocalize localize = label.GetComponent<UILocalize>();
        if (localize != null) localize.key = key;
        label.text = Localization.Get(key);
    }

    public static string LocalizeFormat(string key, params object[] args) {
        return string.Format(Localization.Get(key), args);
    }

    /// <summary>
    /// A number with its localised unit: format gets {0} the value and {1} the unit's text.
    /// </summary>
    public static string GetUnits(int value, string unitKey, string format) {
        return string.Format(format, value, Localization.Get(unitKey));
    }

    public static void AppendFormatLine(this StringBuilder builder, string format, params object[] args) {
        builder.AppendFormat(format, args);
        builder.AppendLine();
    }

    public static void AppendLocalizeFormatLine(this StringBuilder builder, string key, params object[] args) {
        builder.AppendFormat(Localization.Get(key), args);
        builder.AppendLine();
    }

    public static void AppendSemicolon(StringBuilder builder, string value) {
        builder.Append(value);
        builder.Append(';');
    }

    /// <summary>
    /// Signed for display: 5 gives "+5", -0.5 gives "-0.5", 0 gives "0".
    /// </summary>
    public static string NormSigned(this float value) {
        string text = Math.Round(value, 2).ToString("0.##", CultureInfo.InvariantCulture);
        return value > 0f ? "+" + text : text;
    }

    /// <summary>
    /// Progress rounded to 5% steps, so slow devices redraw the bar less often.
    /// </summary>
    public static float RoundForUI(float value) {
        return Mathf.Round(value * 20f) / 20f;
    }

    public static string ToMb(long bytes) {
        return (bytes / 1048576.0).ToString("0.0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A screen pixel position as a 0..1 viewport position.
    /// </summary>
    public static Vector2 PixelToScreen(Vector2 pixel) {
        return new Vector2(pixel.x / Screen.width, pixel.y / Screen.height);
    }

    public static T GetRandomEnum<T>() {
        Array values = Enum.GetValues(typeof(T));
        return (T)values.GetValue(random.Next(values.Length));
    }

    /// <summary>
    /// A random value among the allowed ones.
    /// </summary>
    public static T GetRandomEnum<T>(List<T> allowed) {
        return allowed[random.Next(allowed.Count)];
    }

    /// <summary>
    /// Characters beyond ASCII become \uXXXX, so the text survives transports that only keep ASCII.
    /// </summary>
    public static string EncodeNonAsciiCharacters(string value) {
        if (value == null) return null;
        StringBuilder sb = new StringBuilder();
        foreach (char c in value) {
            if (c > 127) sb.Append("\\u").Append(((int)c).ToString("x4"));
            else sb.Append(c);
        }
        return sb.ToString();
    }

    public static string DecodeEncodedNonAsciiCharacters(string value) {
        if (value == null) return null;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < value.Length; i++) {
            int code;
            if (value[i] == '\\' && i + 5 < value.Length && value[i + 1] == 'u'
                && int.TryParse(value.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)) {
                sb.Append((char)code);
                i += 5;
            } else {
                sb.Append(value[i]);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Runs the action once after the given milliseconds of real time.
    /// </summary>
    public static void SetTimeout(Action action, int milliseconds) {
        TimeoutRunner.Get().Add(action, milliseconds / 1000f);
    }

    class TimeoutRunner : MonoBehaviour {
        static TimeoutRunner instance;
        readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>>();

        public static TimeoutRunner Get() {
            if (instance == null) {
                GameObject go = new GameObject("Utils.SetTimeout");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<TimeoutRunner>();
            }
            return instance;
        }

        public void Add(Action action, float delay) {
            pending.Add(new KeyValuePair<float, Action>(Time.realtimeSinceStartup + delay, action));
        }

        void Update() {
            float now = Time.realtimeSinceStartup;
            List<Action> due = new List<Action>();
            for (int i = pending.Count - 1; i >= 0; i--) {
                if (pending[i].Key <= now) {
                    due.Insert(0, pending[i].Value);
                    pending.RemoveAt(i);
                }
            }
            foreach (Action action in due) action();
        }
    }
}
