// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUIStyle, GUISkin, GUIContent,
// GUIUtility, Event), written from what the plug-in calls. Controls answer the current event; a
// repaint keeps a list of what was drawn instead of rendering it. Unity itself can't be had here.
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine {
    /// <summary>
    /// Immediate-mode GUI that reports what was drawn and clicked. Each control bumps a counter,
    /// records its kind, text and screen rect during a repaint, and takes a mouse-down inside it as
    /// a click. Scroll views push their clip rect and shift the origin that both coordinate
    /// conversions apply.
    /// </summary>
    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, Repaint = 7, Used = 12 }
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, E = 101 }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow, Clip }
    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public sealed class Event {
        public static Event current { get; internal set; }
        public EventType type;
        public KeyCode keyCode;
        public char character;
        internal Vector2 screenMouse;
        /// <summary>The pointer in the coordinates of the GUI code that reads it: through GUI.matrix and scroll views.</summary>
        public Vector2 mousePosition => GUI.ToLocal(screenMouse);
        public void Use() => type = EventType.Used;
    }

    public static class GUIUtility {
        public static int keyboardControl, hotControl;
    }

    public sealed class GUIContent {
        public static readonly GUIContent none = new GUIContent("");
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public sealed class GUIStyleState {
        public Texture2D background;
        public Color textColor = Color.black;
        internal GUIStyleState Copy() => (GUIStyleState)MemberwiseClone();
    }

    public sealed class GUIStyle {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState(),
            onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState(), onFocused = new GUIStyleState();
        public RectOffset border = new RectOffset(), padding = new RectOffset(), overflow = new RectOffset();
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public TextClipping clipping;
        public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
        public float fixedWidth, fixedHeight;
        public Vector2 contentOffset;
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) {
            fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; clipping = other.clipping; wordWrap = other.wordWrap;
            richText = other.richText; stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight; fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight; contentOffset = other.contentOffset;
            border = Copy(other.border); padding = Copy(other.padding); overflow = Copy(other.overflow);
            normal = other.normal.Copy(); hover = other.hover.Copy(); active = other.active.Copy(); focused = other.focused.Copy();
            onNormal = other.onNormal.Copy(); onHover = other.onHover.Copy(); onActive = other.onActive.Copy(); onFocused = other.onFocused.Copy();
        }
        static RectOffset Copy(RectOffset o) => new RectOffset(o.left, o.right, o.top, o.bottom);
    }

    public sealed class GUISkin : ScriptableObject {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(), toggle = new GUIStyle();
        internal GUISkin Copy() => new GUISkin { name = name, label = new GUIStyle(label), button = new GUIStyle(button), textField = new GUIStyle(textField), textArea = new GUIStyle(textArea), toggle = new GUIStyle(toggle) };
    }

    public static class GUI {
        static readonly GUISkin defaultSkin = new GUISkin { name = "default" };
        public static GUISkin skin { get; set; } = defaultSkin;
        public static Color color = Color.white, backgroundColor = Color.white;
        public static bool enabled = true;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        internal static readonly List<Drawn> drawn = new List<Drawn>();
        internal static Vector2 lastMouse;
        static int controlId;
        static Vector2 origin;
        static readonly Stack<(Rect clip, Vector2 origin)> scrolls = new Stack<(Rect, Vector2)>();

        /// <summary>Resets the GUI state for one OnGUI call, as the engine does.</summary>
        internal static void Begin(Event e) {
            Event.current = e; skin = defaultSkin; color = backgroundColor = Color.white; enabled = true;
            matrix = Matrix4x4.identity; controlId = 0; origin = Vector2.zero; scrolls.Clear();
        }
        internal static Vector2 ToLocal(Vector2 screen) => (Vector2)matrix.inverse.MultiplyPoint(screen) - origin;
        static Rect ToScreen(Rect r) {
            Vector2 a = matrix.MultiplyPoint(new Vector2(r.x, r.y) + origin), b = matrix.MultiplyPoint(new Vector2(r.xMax, r.yMax) + origin);
            return new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
        }
        /// <summary>
        /// A control fires on mouse down and uses the event, while Unity's buttons and toggles fire
        /// when the mouse is released over them.
        /// </summary>
        static bool Clicked(Rect r) {
            var e = Event.current;
            if (!enabled || e.type != EventType.MouseDown || !ToScreen(r).Contains(e.screenMouse) || scrolls.Any(s => !s.clip.Contains(e.screenMouse))) return false;
            e.Use(); return true;
        }
        static void Record(string kind, string text, Rect r) {
            var screen = ToScreen(r);
            if (Event.current.type == EventType.Repaint && scrolls.All(s => s.clip.Overlaps(screen)))
                drawn.Add(new Drawn { Kind = kind, Text = text ?? "", Rect = screen, Enabled = enabled });
        }

        public static void Label(Rect position, string text, GUIStyle style) => Record("label", text, position);
        public static bool Button(Rect position, string text, GUIStyle style) => Button(position, new GUIContent(text), style);
        public static bool Button(Rect position, GUIContent content, GUIStyle style) {
            controlId++; Record("button", content.text, position); return Clicked(position);
        }
        public static bool Toggle(Rect position, bool value, string text) {
            controlId++; Record("toggle", (value ? "[x] " : "[ ] ") + text, position);
            return Clicked(position) ? !value : value;
        }
        public static string TextField(Rect position, string text, int maxLength) => Edit("field", position, text, maxLength);
        public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) => Edit("area", position, text, maxLength);

        /// <summary>A click takes keyboard focus; then typed characters and Backspace edit the text, up to maxLength.</summary>
        static string Edit(string kind, Rect position, string text, int maxLength) {
            int id = ++controlId; text = text ?? "";
            Record(kind, text, position);
            if (Clicked(position)) GUIUtility.keyboardControl = id;
            var e = Event.current;
            if (enabled && e.type == EventType.KeyDown && GUIUtility.keyboardControl == id) {
                if (e.keyCode == KeyCode.Backspace) { if (text.Length > 0) text = text.Substring(0, text.Length - 1); e.Use(); }
                else if (e.character != 0 && !char.IsControl(e.character)) { if (text.Length < maxLength) text += e.character; e.Use(); }
            }
            return text;
        }
        /// <summary>
        /// Only an empty or null name does anything here, clearing keyboard focus; Unity also
        /// focuses a control given that name.
        /// </summary>
        public static void FocusControl(string name) { if (string.IsNullOrEmpty(name)) GUIUtility.keyboardControl = 0; }

        /// <summary>
        /// The scroll position comes back unchanged, with no scrollbar or wheel input, unlike
        /// Unity.
        /// </summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
            controlId++; scrolls.Push((ToScreen(position), origin));
            origin = origin + new Vector2(position.x, position.y) - scrollPosition;
            return scrollPosition;
        }
        public static void EndScrollView() => origin = scrolls.Pop().origin;

        /// <summary>
        /// The texture calls draw and record nothing, so images never appear in Engine.Screen.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
    }
}
