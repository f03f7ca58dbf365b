// Stands in for Unity's engine services: SceneManager, Resources (registered assets, data files beside the build,
// blank placeholders for art), TextAsset, PlayerPrefs (in memory), Debug (to standard output) and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string _active = "", _pending;

        public static Scene GetActiveScene() { return new Scene { name = _active }; }
        // As in Unity, the scene changes at the end of the frame: the objects of the scene left are destroyed.
        public static void LoadScene(string sceneName) { _pending = sceneName; }

        internal static void ApplyPending()
        {
            if (_pending == null) return;
            string next = _pending;
            _pending = null;
            foreach (GameObject g in Host.Scene.Where(g => g.InScene && g.transform.parent == null).ToArray()) Host.DestroyNow(g);
            _active = next;
            Debug.Log("[scene] " + next);
            Host.RaiseSceneLoaded(next);
        }

        internal static void Reset() { _active = ""; _pending = null; }
        internal static void SetActive(string name) { _active = name; }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        internal static void RaiseSceneLoaded(string name) { SceneLoaded?.Invoke(name); }
        // Names the scene that the host has built by hand (the first scene of a run, or a test's).
        public static void SetActiveScene(string name) { SceneManagement.SceneManager.SetActive(name); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Type[] Art = { typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(Material), typeof(AudioClip), typeof(RuntimeAnimatorController), typeof(Font) };
        static readonly string DataFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type type)
        {
            if (Host.Assets.TryGetValue(path, out Object asset) && asset != null && (type == null || type.IsInstanceOfType(asset))) return asset;
            string file = Directory.Exists(Path.GetDirectoryName(Path.Combine(DataFolder, path)))
                ? Directory.GetFiles(Path.GetDirectoryName(Path.Combine(DataFolder, path)), Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file != null && (type == null || type == typeof(TextAsset))) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            // A missing sprite, texture, material, clip, controller or font gives a blank object
            // of that type named after the last part of the path, unlike Unity, which gives null
            // for any asset it cannot find.
            if (type != null && Art.Contains(type))
            {
                var placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = Path.GetFileName(path);
                return placeholder;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // Only an Atlas registered under exactly this path yields items, filtered by type;
            // Unity instead loads every asset of that type found at the path or in the folder it
            // names.
            return Host.Assets.TryGetValue(path, out Object atlas) && atlas is Atlas a ? a.Items.OfType<T>().ToArray() : new T[0];
        }
    }

    // An atlas registered by the host: what Resources.LoadAll gives for its path.
    public sealed class Atlas : Object
    {
        public Object[] Items;
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteAll() { Values.Clear(); }
        /// <summary>
        /// Does nothing, so values live only in memory for the run and are lost at exit, unlike
        /// Unity, which writes them to persistent storage.
        /// </summary>
        public static void Save() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static void Write(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            Host.LogLines.Add(line);
            Console.WriteLine(line);
        }
    }

    public struct LayerMask
    {
        // The layers the game names, at fixed indices (the project's tag manager is not in the source).
        static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
                                           "Rooms", "Obstacles", "Players", "Enemies", "Cover", "Bullets", "Destructibles", "Traps" };
        public int value;

        public static int NameToLayer(string layerName) { return Array.IndexOf(Names, layerName); }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }
}
