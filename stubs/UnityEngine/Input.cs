// Stands in for the Unity engine: input devices (the mouse and the keys typed that a host or test works; no other key, button or touch is ever down), the on-screen keyboard and immediate-mode GUI (draws nothing).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270,
        KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305,
        LeftControl = 306, RightAlt = 307, LeftAlt = 308, RightApple = 309, LeftApple = 310, LeftWindows = 311,
        RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318
    }

    public enum IMECompositionMode
    {
        Auto,
        On,
        Off
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    /// <summary>
    /// A desktop with no touch screen. A host or a test works the mouse: it moves it with
    /// mousePosition and presses it with SetMouseButton; a press or release counts as Down/Up in the
    /// frame that follows it. It types keys with TypeKeys: their characters are inputString in the
    /// frame that follows.
    /// </summary>
    public static class Input
    {
        private static readonly bool[] held = new bool[3];
        private static readonly int[] changedFrame = { -1, -1, -1 };
        private static string typed = "";
        private static int typedFrame = -1;

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return 0; } }
        public static string inputString { get { return typedFrame == Time.frameCount ? typed : ""; } }

        public static void TypeKeys(string text)
        {
            typed = text;
            typedFrame = Time.frameCount + 1;
        }
        public static string compositionString { get { return ""; } }
        public static IMECompositionMode imeCompositionMode { get; set; }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }

        public static void SetMouseButton(int button, bool down)
        {
            if (held[button] == down)
                return;
            held[button] = down;
            changedFrame[button] = Time.frameCount + 1;
        }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return held[button] && changedFrame[button] == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { return !held[button] && changedFrame[button] == Time.frameCount; }

        public static Touch GetTouch(int index)
        {
            throw new System.ArgumentException("Index out of bounds.");
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default,
        ASCIICapable,
        NumbersAndPunctuation,
        URL,
        NumberPad,
        PhonePad,
        NamePhonePad,
        EmailAddress
    }

    /// <summary>A desktop has no on-screen keyboard: one opened is never shown and keeps its text.</summary>
    public class TouchScreenKeyboard
    {
        public static bool visible { get { return false; } }
        public static bool isSupported { get { return false; } }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; private set; }
        public bool wasCanceled { get; private set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            TouchScreenKeyboard k = new TouchScreenKeyboard();
            k.text = text;
            return k;
        }

        public static TouchScreenKeyboard Open(string text)
        {
            return Open(text, TouchScreenKeyboardType.Default, true, false, false);
        }
    }

    public enum EventType
    {
        MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
        Repaint = 7, Layout = 8, Ignore = 11, Used = 12,
        mouseDown = 0, mouseUp = 1, mouseMove = 2, mouseDrag = 3, keyDown = 4, keyUp = 5, scrollWheel = 6,
        repaint = 7, layout = 8, ignore = 11, used = 12
    }

    public class Event
    {
        private static readonly Event sRepaint = new Event { type = EventType.Repaint };

        public EventType type { get; set; }

        public static Event current
        {
            get { return sRepaint; }
        }
    }

    public sealed class GUILayoutOption
    {
    }

    /// <summary>Immediate-mode GUI: nothing is drawn and no button is ever clicked.</summary>
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
