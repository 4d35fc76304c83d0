// Stand-in for the Unity engine (not Unity's code): Time on fixed 1/30 s frames, Debug (log lines go
// to the host's writer with the frame number), Application, Screen, SystemInfo and Input, which the
// start program feeds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 30f;
        static float _TimeScale = 1f;

        public static float timeScale { get { return _TimeScale; } set { _TimeScale = Math.Max(0f, value); } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Equal to deltaTime in this stub, unlike Unity, which smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advances by a fixed 1/30 s per frame here, unlike Unity, where it follows real
        /// wall-clock time and keeps running whatever the frame rate.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get { return time - _LevelLoadTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// The same as time in this stub, unlike Unity, where fixedTime moves in fixedDeltaTime
        /// steps for the physics loop.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int frameCount { get { return Runtime.Frame; } }
        static float _LevelLoadTime;

        internal static void LevelLoaded() { _LevelLoadTime = time; }

        internal static void Advance()
        {
            unscaledDeltaTime = FrameStep;
            deltaTime = FrameStep * _TimeScale;
            time += deltaTime;
            unscaledTime += FrameStep;
            realtimeSinceStartup += FrameStep;
        }

        internal static void Reset() { _TimeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = _LevelLoadTime = 0f; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static bool developerConsoleVisible { get; set; }

        static void Write(string kind, object message)
        {
            Host.Log.WriteLine("[" + Time.frameCount + "] " + kind + (message == null ? "Null" : message.ToString()));
            Host.Log.Flush();
        }

        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning: ", message); }
        public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning: ", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: ", message); }
        public static void LogError(object message, Object context) { Write("Error: ", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception: ", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
        public static void Assert(bool condition) { if (!condition) Write("Assert: ", "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Write("Assert: ", message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        public static void Break() { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }

    public static class Application
    {
        public static string persistentDataPath { get { return Host.SavePath; } }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.Combine(Host.SavePath, "cache"); } }
        /// <summary>
        /// A fixed Android platform in this stub, unlike Unity, which reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get { return "com.example.game"; } }
        /// <summary>
        /// Always Japanese here, unlike Unity, which reports the device's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static int targetFrameRate { get; set; } = 30;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static bool runInBackground { get; set; }

        /// <summary>The host ends its run after this frame.</summary>
        public static void Quit() { Host.QuitRequested = true; Debug.Log("Application.Quit"); }

        /// <summary>
        /// Only writes a log line in this stub, unlike Unity, which opens the URL in the system's
        /// browser or handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
        public static float dpi { get { return 320f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Android Device"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static string deviceUniqueIdentifier { get { return "00000000"; } }
        public static string operatingSystem { get { return "Android OS 9 / API-28"; } }
        public static bool supportsGyroscope { get { return false; } }
        public static int systemMemorySize { get { return 4096; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; }
        public Quaternion attitude { get { return Quaternion.identity; } }
        public Vector3 gravity { get { return new Vector3(0, -1, 0); } }
        public Vector3 rotationRate { get { return Vector3.zero; } }
        public Vector3 rotationRateUnbiased { get { return Vector3.zero; } }
        public Vector3 userAcceleration { get { return Vector3.zero; } }
    }

    /// <summary>Keys, mouse and touches as the start program sets them for the coming frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> Up = new HashSet<KeyCode>();
        internal static readonly bool[] Mouse = new bool[3], MouseDown = new bool[3], MouseUp = new bool[3];
        internal static readonly List<Touch> Touches = new List<Touch>();
        static readonly Gyroscope _Gyro = new Gyroscope();

        public static Vector3 mousePosition { get; internal set; }
        public static bool anyKey { get { return Held.Count > 0 || Mouse.Any(m => m); } }
        public static bool anyKeyDown { get { return Down.Count > 0 || MouseDown.Any(m => m); } }
        public static int touchCount { get { return Touches.Count; } }
        public static Touch[] touches { get { return Touches.ToArray(); } }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool backButtonLeavesApp { get; set; } = true;
        public static Gyroscope gyro { get { return _Gyro; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static Touch GetTouch(int index) { return Touches[index]; }
        public static bool GetKey(KeyCode key) { return Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return Up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        public static bool GetMouseButton(int button) { return Mouse[button]; }
        public static bool GetMouseButtonDown(int button) { return MouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return MouseUp[button]; }
        /// <summary>
        /// GetAxis always gives 0 and GetButtonDown always false in this stub, unlike Unity, which
        /// reads the axes and buttons set up in its input manager.
        /// </summary>
        public static float GetAxis(string axisName) { return 0f; }
        public static bool GetButtonDown(string buttonName) { return false; }

        /// <summary>
        /// Names must match a KeyCode member, ignoring case, so "Space" or "space" work but Unity's
        /// spaced names such as "left shift" throw here, where Unity accepts them.
        /// </summary>
        static KeyCode Parse(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }

        internal static void EndFrame()
        {
            foreach (var k in Up) Held.Remove(k);
            Down.Clear(); Up.Clear();
            for (int i = 0; i < 3; i++) { MouseDown[i] = false; if (MouseUp[i]) Mouse[i] = false; MouseUp[i] = false; }
            Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < Touches.Count; i++) { var t = Touches[i]; t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; Touches[i] = t; }
        }

        internal static void Reset() { Held.Clear(); Down.Clear(); Up.Clear(); Touches.Clear(); for (int i = 0; i < 3; i++) Mouse[i] = MouseDown[i] = MouseUp[i] = false; mousePosition = Vector3.zero; }
    }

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
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
