// Stand-in for the Unity engine's immediate-mode GUI (not the engine): nothing is drawn. A player's input for the next
// GUI pass is given through EngineLoop.Click and EngineLoop.Type: the control showing that text is clicked once, and
// text fields, in the order they are laid out, get the typed texts; other text fields hand back the text they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class GUIStyle {
        public GUIStyle() { }
        /// <summary>
        /// Only name, alignment and fontSize are copied here, while Unity's copy constructor copies
        /// every setting of the style.
        /// </summary>
        public GUIStyle(GUIStyle other) { if (other != null) { name = other.name; alignment = other.alignment; fontSize = other.fontSize; } }
        public string name { get; set; } = "";
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
    }

    public sealed class GUILayoutOption { }

    public class GUISkin : ScriptableObject {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
        public GUIStyle GetStyle(string styleName) {
            GUIStyle s;
            if (!styles.TryGetValue(styleName, out s)) { s = new GUIStyle { name = styleName }; styles[styleName] = s; }
            return s;
        }
    }

    public static class GUI {
        internal static string clicked;
        internal static readonly Queue<string> typed = new Queue<string>();

        internal static bool Clicked(string text) {
            if (clicked == null || text != clicked) return false;
            clicked = null;
            return true;
        }

        internal static string Typed(string text) { return typed.Count > 0 ? typed.Dequeue() : text; }

        internal static void EndPass() { clicked = null; typed.Clear(); }

        static GUISkin current;
        public static GUISkin skin { get { if (current == null) current = ScriptableObject.CreateInstance<GUISkin>(); return current; } set { current = value; } }
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static bool Button(Rect position, string text) { return Clicked(text); }
        /// <summary>
        /// A button that shows an image is never clicked here, because Click matches only text,
        /// while in Unity such a button can be clicked.
        /// </summary>
        public static bool Button(Rect position, Texture image) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(text); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return false; }
    }

    public static class GUILayout {
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Typed(text); }
        public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Typed(text); }
        public static string PasswordField(string password, char maskChar, params GUILayoutOption[] options) { return GUI.Typed(password); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Clicked(text) ? !value : value; }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) {
            int i = Array.IndexOf(texts, GUI.clicked);
            return i >= 0 && GUI.Clicked(texts[i]) ? i : selected;
        }
        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// The scroll position is always returned unchanged because nothing scrolls here, while
        /// Unity returns the position after the user's scrolling.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
