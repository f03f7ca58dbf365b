// Stands in for Unity's platform: Screen and Application (settable by the host), Handheld and the Android bridge
// (no-ops), the platform enums, Touch, and the inspector attributes the scripts carry.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160f;
    }

    public static class Application
    {
        static readonly string DefaultDataPath = Path.Combine(Path.GetTempPath(), "AgentAliens");
        static string _dataPath = DefaultDataPath;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string persistentDataPath { get { Directory.CreateDirectory(_dataPath); return _dataPath; } set { _dataPath = value; } }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isMobilePlatform { get; set; }
        public static bool isEditor { get; set; }
        // For the host and tests: the last URL opened, and whether the game asked to quit.
        public static string OpenedURL { get; private set; }
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// Nothing is opened, unlike Unity, which hands the URL to the system.
        /// </summary>
        public static void OpenURL(string url) { OpenedURL = url; }
        /// <summary>
        /// The game keeps running, unlike Unity's Quit in a built player.
        /// </summary>
        public static void Quit() { QuitRequested = true; }

        internal static void Reset()
        {
            systemLanguage = SystemLanguage.English; _dataPath = DefaultDataPath; platform = RuntimePlatform.LinuxPlayer;
            isMobilePlatform = false; isEditor = false; OpenedURL = null; QuitRequested = false;
        }
    }

    public static partial class Host
    {
        // For the tests: the calls the game made through the Android bridge, in order.
        public static readonly System.Collections.Generic.List<(string method, object[] args)> AndroidCalls = new System.Collections.Generic.List<(string, object[])>();

        // Puts Screen, Application and AudioListener.volume back to their defaults (part of Reset).
        internal static void ResetPlatform()
        {
            Screen.width = 1280; Screen.height = 720; Screen.dpi = 160f;
            Application.Reset();
            AudioListener.volume = 1f;
            AndroidCalls.Clear();
            UniAndroidPermission.Refused = UniAndroidPermission.Waits = false;
        }
    }

    public static class Handheld
    {
        /// <summary>
        /// Plays nothing and returns true at once; Unity plays the movie full screen.
        /// </summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
    }

    // The Android bridge does nothing here: calls return the type's default, and a blank object where an object is asked for.
    // Each instance call is kept in Host.AndroidCalls (method name, then its arguments).
    public class AndroidJavaObject
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { Host.AndroidCalls.Add((methodName, args)); }
        public T Call<T>(string methodName, params object[] args) { Host.AndroidCalls.Add((methodName, args)); return Blank<T>(); }
        public T GetStatic<T>(string fieldName) { return Blank<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(); }
        static T Blank<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("") : default(T); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public enum SystemLanguage { English = 10, Russian = 30 }
    public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
    public enum TextureFormat { RGB24 = 3 }
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1 }
    public enum FullScreenMovieControlMode { Hidden = 3 }
    public enum FullScreenMovieScalingMode { AspectFill = 2 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum KeyCode
    {
        Escape = 27, Space = 32, A = 97, D = 100, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute { }
}
