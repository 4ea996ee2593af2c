// Stand-in for the Unity 4 engine (UnityEngine): immediate-mode GUI and input. Nothing is drawn:
// every control drawn in a frame is recorded (kind, absolute rect, text, style, texture), a tap
// the host queues at a GUI point makes the first Button drawn over it return true in that frame,
// and text the host queues goes into the TextField at that point. Input is what the host sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GUIControl
    {
        public string kind, text;
        public Rect rect;
        public GUIStyle style;
        public Texture image;
        public Color color;
        public override string ToString() { return kind + " " + rect + " '" + text + "'"; }
    }

    public static class GUI
    {
        static GUISkin current, fallback;
        static readonly Stack<Rect> groups = new Stack<Rect>();
        static List<GUIControl> drawing = new List<GUIControl>();
        static Vector2? tap, pendingTap;
        static KeyValuePair<Vector2, string>? typed, pendingTyped;
        /// <summary>The controls drawn in the last frame, in order.</summary>
        public static List<GUIControl> Controls = new List<GUIControl>();
        public static Color color = Color.white, contentColor = Color.white, backgroundColor = Color.white;
        public static int depth;
        public static bool enabled = true, changed;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        internal static void Reset()
        {
            current = null; groups.Clear(); drawing = new List<GUIControl>(); Controls = new List<GUIControl>();
            tap = pendingTap = null; typed = pendingTyped = null; color = Color.white; depth = 0; enabled = true;
        }
        /// <summary>Queues a tap at a GUI point (origin top left) for the next frame.</summary>
        public static void QueueTap(float x, float y) { pendingTap = new Vector2(x, y); }
        /// <summary>Queues text for the TextField drawn over a GUI point in the next frame.</summary>
        public static void QueueText(float x, float y, string text) { pendingTyped = new KeyValuePair<Vector2, string>(new Vector2(x, y), text); }

        internal static void BeginFrame()
        {
            tap = pendingTap; pendingTap = null; typed = pendingTyped; pendingTyped = null;
            drawing = new List<GUIControl>(); groups.Clear(); matrix = Matrix4x4.identity;
        }
        internal static void EndFrame() { Controls = drawing; tap = null; typed = null; }

        public static GUISkin skin
        {
            get
            {
                if (current != null) return current;
                if (fallback == null) fallback = new GUISkin();
                return fallback;
            }
            set { current = value; }
        }

        static Rect Abs(Rect r)
        {
            // Rects are offset only by the innermost group, and GUI.matrix is never applied, so
            // recorded rects ignore any scale or rotation set there, unlike Unity.
            Vector2 o = groups.Count == 0 ? Vector2.zero : new Vector2(groups.Peek().x, groups.Peek().y);
            return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
        }
        static bool Inside(Rect abs, Vector2 p)
        {
            if (!abs.Contains(p)) return false;
            foreach (var g in groups) if (!g.Contains(p)) return false;
            return true;
        }
        static GUIControl Record(string kind, Rect r, string text, GUIStyle style, Texture image = null)
        {
            var c = new GUIControl { kind = kind, rect = Abs(r), text = text, style = style, image = image, color = color };
            drawing.Add(c);
            return c;
        }
        static string Text(GUIContent c) { return c == null ? null : c.text; }
        static Texture Image(GUIContent c) { return c == null ? null : c.image; }

        public static void Label(Rect r, string text) { Record("Label", r, text, skin.label); }
        public static void Label(Rect r, string text, GUIStyle style) { Record("Label", r, text, style); }
        public static void Label(Rect r, Texture image) { Record("Label", r, null, skin.label, image); }
        public static void Label(Rect r, Texture image, GUIStyle style) { Record("Label", r, null, style, image); }
        public static void Label(Rect r, GUIContent c) { Record("Label", r, Text(c), skin.label, Image(c)); }
        public static void Label(Rect r, GUIContent c, GUIStyle style) { Record("Label", r, Text(c), style, Image(c)); }
        public static void Box(Rect r, string text) { Record("Box", r, text, skin.box); }
        public static void Box(Rect r, string text, GUIStyle style) { Record("Box", r, text, style); }
        public static void Box(Rect r, Texture image) { Record("Box", r, null, skin.box, image); }
        public static void Box(Rect r, Texture image, GUIStyle style) { Record("Box", r, null, style, image); }
        public static void Box(Rect r, GUIContent c) { Record("Box", r, Text(c), skin.box, Image(c)); }
        public static void Box(Rect r, GUIContent c, GUIStyle style) { Record("Box", r, Text(c), style, Image(c)); }

        public static bool Button(Rect r, string text) { return Press(Record("Button", r, text, skin.button)); }
        public static bool Button(Rect r, string text, GUIStyle style) { return Press(Record("Button", r, text, style)); }
        public static bool Button(Rect r, Texture image) { return Press(Record("Button", r, null, skin.button, image)); }
        public static bool Button(Rect r, Texture image, GUIStyle style) { return Press(Record("Button", r, null, style, image)); }
        public static bool Button(Rect r, GUIContent c) { return Press(Record("Button", r, Text(c), skin.button, Image(c))); }
        public static bool Button(Rect r, GUIContent c, GUIStyle style) { return Press(Record("Button", r, Text(c), style, Image(c))); }
        static bool Press(GUIControl c)
        {
            if (tap == null || !enabled || !Inside(c.rect, tap.Value)) return false;
            tap = null;
            return true;
        }

        public static string TextField(Rect r, string text) { return TextField(r, text, -1, skin.textField); }
        public static string TextField(Rect r, string text, int maxLength) { return TextField(r, text, maxLength, skin.textField); }
        public static string TextField(Rect r, string text, GUIStyle style) { return TextField(r, text, -1, style); }
        public static string TextField(Rect r, string text, int maxLength, GUIStyle style)
        {
            var c = Record("TextField", r, text, style);
            if (typed != null && Inside(c.rect, typed.Value.Key))
            {
                text = typed.Value.Value;
                if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
                typed = null;
                c.text = text;
            }
            return text;
        }

        public static void DrawTexture(Rect r, Texture image) { Record("Texture", r, null, null, image); }
        /// <summary>
        /// The scale mode, blending and aspect are ignored and the whole rect is recorded, while
        /// Unity fits the texture into the rect by the mode.
        /// </summary>
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend = true, float aspect = 0f) { Record("Texture", r, null, null, image); }
        public static void DrawTextureWithTexCoords(Rect r, Texture image, Rect texCoords, bool alphaBlend = true) { Record("Texture", r, null, null, image); }

        public static void BeginGroup(Rect r) { BeginGroup(r, "", GUIStyle.none); }
        public static void BeginGroup(Rect r, GUIStyle style) { BeginGroup(r, "", style); }
        public static void BeginGroup(Rect r, string text, GUIStyle style) { groups.Push(Abs(r)); }
        public static void EndGroup() { if (groups.Count > 0) groups.Pop(); }
        public static Vector2 BeginScrollView(Rect position, Vector2 scroll, Rect viewRect, bool alwaysH = false, bool alwaysV = false)
        {
            Rect a = Abs(position);
            // Nothing scrolls here and the scroll position comes back unchanged; in Unity the
            // returned position moves when the user drags or scrolls the view.
            groups.Push(new Rect(a.x - scroll.x, a.y - scroll.y, a.width + scroll.x, a.height + scroll.y));
            return scroll;
        }
        public static void EndScrollView() { EndGroup(); }
    }

    public static class GUIUtility
    {
        /// <summary>
        /// Does nothing here, so GUI.matrix stays as it was; Unity rotates GUI.matrix about the
        /// pivot.
        /// </summary>
        public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { }
        public static int hotControl, keyboardControl;
    }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextClipping { Overflow, Clip }
    public enum EventType { MouseDown, MouseUp, MouseMove, MouseDrag, KeyDown, KeyUp, ScrollWheel, Repaint, Layout, Used = 12 }

    public class Event
    {
        public EventType type = EventType.Repaint;
        public Vector2 mousePosition;
        static readonly Event repaint = new Event();
        /// <summary>
        /// Always the same Repaint event, so code that branches on MouseDown, KeyDown or Layout
        /// never takes those branches; Unity gives OnGUI a different current event for each pass.
        /// </summary>
        public static Event current { get { return repaint; } }
        /// <summary>
        /// Leaves the type unchanged; in Unity, Use sets it to EventType.Used.
        /// </summary>
        public void Use() { }
    }

    public class GUIContent
    {
        public string text = "", tooltip = "";
        public Texture image;
        public static readonly GUIContent none = new GUIContent();
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    [Serializable]
    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public Font font;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public bool wordWrap, richText = true, stretchWidth = true, stretchHeight;
        public TextClipping clipping;
        public Vector2 contentOffset;
        public float fixedWidth, fixedHeight;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(),
            focused = new GUIStyleState(), onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
        public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset(), overflow = new RectOffset();
        public static GUIStyle none { get { return new GUIStyle(); } }
        public GUIStyle() { }
        /// <summary>
        /// Only some fields are copied: richText, the stretch flags, clipping, the states other
        /// than normal, and margin, border and overflow keep their defaults, whereas Unity's copy
        /// constructor copies the whole style.
        /// </summary>
        public GUIStyle(GUIStyle other)
        {
            name = other.name; fontSize = other.fontSize; font = other.font; fontStyle = other.fontStyle; alignment = other.alignment;
            wordWrap = other.wordWrap; contentOffset = other.contentOffset; fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight;
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
        }
        public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
        float LineHeight { get { return (fontSize > 0 ? fontSize : 13) * 1.2f; } }
        public float lineHeight { get { return LineHeight; } }
        /// <summary>Height of the text wrapped in the width, at about 0.55 em a character.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            // Size is estimated from character counts, not measured with the font as in Unity:
            // fontSize 0 gives 7.15 per character, so a 100-wide style without padding fits 13
            // characters a line.
            float charWidth = (fontSize > 0 ? fontSize : 13) * 0.55f;
            int perLine = Math.Max(1, (int)((width - padding.horizontal) / charWidth));
            int lines = 0;
            foreach (string l in (content.text ?? "").Split('\n')) lines += Math.Max(1, (l.Length + perLine - 1) / perLine);
            return lines * LineHeight + padding.vertical;
        }
        public Vector2 CalcSize(GUIContent content)
        {
            string[] ls = (content.text ?? "").Split('\n');
            return new Vector2(ls.Max(l => l.Length) * (fontSize > 0 ? fontSize : 13) * 0.55f + padding.horizontal, ls.Length * LineHeight + padding.vertical);
        }
    }

    public class GUISettings { public bool doubleClickSelectsWord = true; }

    public class GUISkin : Object
    {
        public Font font;
        public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" },
            button = new GUIStyle { name = "button" }, textField = new GUIStyle { name = "textfield" },
            textArea = new GUIStyle { name = "textarea" }, window = new GUIStyle { name = "window" };
        public GUIStyle[] customStyles = Enumerable.Range(0, 100).Select(i => new GUIStyle { name = "custom" + i }).ToArray();
        public GUISettings settings = new GUISettings();
        public GUIStyle GetStyle(string name)
        {
            foreach (var s in new[] { box, label, button, textField, textArea, window }.Concat(customStyles))
                if (string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase)) return s;
            return new GUIStyle { name = name };
        }
        /// <summary>
        /// An unknown name gives a new style here, as GetStyle does; Unity's FindStyle returns null
        /// for it.
        /// </summary>
        public GUIStyle FindStyle(string name) { return GetStyle(name); }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId, tapCount;
        public Vector2 position, deltaPosition;
        public float deltaTime;
        public TouchPhase phase;
        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default(Vector2), int tapCount = 1)
        {
            this.fingerId = fingerId; this.position = position; this.phase = phase; this.deltaPosition = deltaPosition;
            this.tapCount = tapCount; deltaTime = Time.deltaTime;
        }
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Mouse0 = 323 }

    public static class Input
    {
        static Touch[] now = new Touch[0], next = new Touch[0];
        static readonly HashSet<string> keysUp = new HashSet<string>(), nextKeysUp = new HashSet<string>(), held = new HashSet<string>();
        static bool[] mouse = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static bool[] nextMouseDown = new bool[3], nextMouseUp = new bool[3];
        public static Vector3 mousePosition;
        public static bool multiTouchEnabled = true;
        public static Vector3 acceleration;

        internal static void Reset()
        {
            now = next = new Touch[0]; keysUp.Clear(); nextKeysUp.Clear(); held.Clear();
            mouse = new bool[3]; mouseDown = new bool[3]; mouseUp = new bool[3]; nextMouseDown = new bool[3]; nextMouseUp = new bool[3];
            mousePosition = Vector3.zero;
        }
        internal static void BeginFrame()
        {
            now = next; next = new Touch[0];
            keysUp.Clear(); keysUp.UnionWith(nextKeysUp); nextKeysUp.Clear();
            mouseDown = nextMouseDown; mouseUp = nextMouseUp; nextMouseDown = new bool[3]; nextMouseUp = new bool[3];
        }

        /// <summary>Sets the touches of the next frame (screen points, origin bottom left).</summary>
        public static void QueueTouches(params Touch[] touches) { next = touches; }
        /// <summary>Presses (down) or releases (up) the mouse button at a screen point in the next frame.</summary>
        public static void QueueMouse(Vector2 position, bool down, int button = 0)
        {
            mousePosition = position;
            if (down) { nextMouseDown[button] = true; mouse[button] = true; }
            else { nextMouseUp[button] = true; mouse[button] = false; }
        }
        public static void QueueKeyUp(string key) { nextKeysUp.Add(key); }
        public static void SetKey(string key, bool down) { if (down) held.Add(key); else held.Remove(key); }

        public static Touch[] touches { get { return (Touch[])now.Clone(); } }
        public static int touchCount { get { return now.Length; } }
        public static Touch GetTouch(int i) { return now[i]; }
        public static bool GetMouseButton(int b) { return mouse[b]; }
        public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
        public static bool GetMouseButtonUp(int b) { return mouseUp[b]; }
        public static bool GetKeyUp(string key) { return keysUp.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key.ToString()); }
        public static bool GetKey(string key) { return held.Contains(key); }
        public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
        /// <summary>
        /// Always false here, as is the KeyCode overload; Unity reports true in the frame the key
        /// goes down.
        /// </summary>
        public static bool GetKeyDown(string key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        /// <summary>
        /// Every axis reads 0 and every button reads unpressed, whatever is queued; Unity reads the
        /// configured input axes and buttons.
        /// </summary>
        public static float GetAxis(string axis) { return 0f; }
        public static bool GetButton(string b) { return false; }
    }
}
