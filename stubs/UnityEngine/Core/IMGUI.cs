// Stand-in for the Unity engine (not Unity's code): the immediate-mode GUI. Nothing is drawn: each
// OnGUI pass records the labels and controls it drew, per behaviour, for the start program's screen;
// a button (or toggle, or selection-grid cell) whose label the start program clicked answers as
// clicked in the next pass.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow, Clip }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
    }

    public class GUIStyle
    {
        public string name = string.Empty;
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap;
        public bool richText = true;
        public Font font;
        public float fixedWidth, fixedHeight;
        public RectOffset padding = new RectOffset();
        public RectOffset margin = new RectOffset();
        public TextClipping clipping;
        public GUIStyle() { }
        public GUIStyle(string styleName) { name = styleName; }
        /// <summary>
        /// Only the name, font size, font style, alignment, word wrap and normal state are copied,
        /// unlike Unity's copy, which takes every setting; hover, active, padding, margin, font and
        /// the fixed sizes keep their defaults.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap;
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
        }
        public static implicit operator GUIStyle(string str) { return new GUIStyle(str); }
        public static GUIStyle none { get { return new GUIStyle(); } }
    }

    public class GUIContent
    {
        public string text = string.Empty;
        public Texture image;
        public string tooltip = string.Empty;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public static GUIContent none { get { return new GUIContent(); } }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label = new GUIStyle("label");
        public GUIStyle button = new GUIStyle("button");
        public GUIStyle box = new GUIStyle("box");
        public GUIStyle toggle = new GUIStyle("toggle");
        public GUIStyle textField = new GUIStyle("textfield");
        public GUIStyle textArea = new GUIStyle("textarea");
        public GUIStyle window = new GUIStyle("window");
        public Font font;
    }

    public sealed class GUILayoutOption
    {
        internal readonly string Kind; internal readonly float Value;
        internal GUILayoutOption(string kind, float value) { Kind = kind; Value = value; }
    }

    public static class GUI
    {
        static readonly GUISkin _Skin = new GUISkin();
        internal static readonly Dictionary<MonoBehaviour, List<string>> LastPass = new Dictionary<MonoBehaviour, List<string>>();
        static readonly Dictionary<MonoBehaviour, List<string>> ThisPass = new Dictionary<MonoBehaviour, List<string>>();
        static List<string> _Current;
        /// <summary>The label the start program clicked, answered in the coming pass.</summary>
        internal static string PendingClick;
        static string _ClickThisPass;
        internal static bool Clicked;

        /// <summary>
        /// The setter ignores its value and the one shared skin stays, unlike Unity, where
        /// assigning a skin replaces the one used by the controls that follow.
        /// </summary>
        public static GUISkin skin { get { return _Skin; } set { } }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static bool changed { get; set; }

        internal static void BeginFrame() { ThisPass.Clear(); _ClickThisPass = PendingClick; PendingClick = null; }
        internal static void BeginBehaviour(MonoBehaviour mb) { _Current = new List<string>(); ThisPass[mb] = _Current; }
        internal static void EndFrame()
        {
            LastPass.Clear();
            foreach (var p in ThisPass) if (p.Value.Count > 0) LastPass[p.Key] = p.Value;
            _Current = null; _ClickThisPass = null;
        }

        internal static void Record(string kind, string text)
        {
            _Current?.Add(kind + ": " + (text ?? string.Empty));
        }

        /// <summary>True once for the control whose label the start program clicked.</summary>
        internal static bool TakeClick(string text)
        {
            if (_ClickThisPass == null || text == null || _ClickThisPass != text || !enabled) return false;
            _ClickThisPass = null;
            Clicked = true;
            changed = true;
            return true;
        }

        public static void Label(Rect position, string text) { Record("label", text); }
        public static void Label(Rect position, string text, GUIStyle style) { Record("label", text); }
        public static void Label(Rect position, GUIContent content) { Record("label", content.text); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("label", content.text); }
        /// <summary>
        /// Images are neither drawn nor recorded, so they never appear on the start program's
        /// screen.
        /// </summary>
        public static void Label(Rect position, Texture image) { }
        public static void Box(Rect position, string text) { Record("box", text); }
        public static void Box(Rect position, string text, GUIStyle style) { Record("box", text); }
        public static void DrawTexture(Rect position, Texture image) { }
        public static bool Button(Rect position, string text) { Record("button", text); return TakeClick(text); }
        public static bool Button(Rect position, string text, GUIStyle style) { Record("button", text); return TakeClick(text); }
        public static bool Button(Rect position, GUIContent content) { Record("button", content.text); return TakeClick(content.text); }
        public static bool Toggle(Rect position, bool value, string text) { Record("toggle", (value ? "[x] " : "[ ] ") + text); return TakeClick(text) ? !value : value; }
        /// <summary>
        /// Nothing can be typed, so the text comes back unchanged, unlike Unity, which returns the
        /// text as the user edited it.
        /// </summary>
        public static string TextField(Rect position, string text) { Record("textfield", text); return text; }
        /// <summary>
        /// The value comes back as given, never moved by a drag, unlike Unity's slider, which
        /// returns the value the user dragged to.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float left, float right) { Record("slider", value.ToString()); return value; }
        public static void BeginGroup(Rect position) { }
        public static void EndGroup() { }
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
        public static GUILayoutOption MinWidth(float w) { return new GUILayoutOption("MinWidth", w); }
        public static GUILayoutOption MinHeight(float h) { return new GUILayoutOption("MinHeight", h); }
        public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption("MaxWidth", w); }
        public static GUILayoutOption MaxHeight(float h) { return new GUILayoutOption("MaxHeight", h); }
        public static GUILayoutOption ExpandWidth(bool e) { return new GUILayoutOption("ExpandWidth", e ? 1 : 0); }
        public static GUILayoutOption ExpandHeight(bool e) { return new GUILayoutOption("ExpandHeight", e ? 1 : 0); }

        public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("label", text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("label", text); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Record("label", content.text); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { GUI.Record("box", text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("box", text); }
        public static bool Button(string text, params GUILayoutOption[] options) { GUI.Record("button", text); return GUI.TakeClick(text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("button", text); return GUI.TakeClick(text); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { GUI.Record("button", content.text); return GUI.TakeClick(content.text); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggle(default(Rect), value, text); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(default(Rect), value, text); }
        public static string TextField(string text, params GUILayoutOption[] options) { GUI.Record("textfield", text); return text; }
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { GUI.Record("slider", value.ToString()); return value; }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                GUI.Record(i == selected ? "grid*" : "grid", texts[i]);
                if (GUI.TakeClick(texts[i])) selected = i;
            }
            return selected;
        }
        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) { return SelectionGrid(selected, texts, xCount, options); }
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return SelectionGrid(selected, texts, texts.Length, options); }

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginArea(Rect screenRect) { }
        public static void BeginArea(Rect screenRect, string text) { }
        public static void BeginArea(Rect screenRect, GUIStyle style) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        /// <summary>
        /// The scroll position comes back unchanged because nothing scrolls, unlike Unity, which
        /// returns the position the user scrolled to.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
