// Stands in for Unity's Input: keys, mouse buttons, pointer position and touches as the host set them; a key or button
// is "down" in the first frame it is held and "up" in the first frame after it was released.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly Dictionary<string, KeyCode> Names = new Dictionary<string, KeyCode>
        {
            { "a", KeyCode.A }, { "d", KeyCode.D }, { "s", KeyCode.S }, { "w", KeyCode.W }, { "space", KeyCode.Space },
            { "escape", KeyCode.Escape }, { "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow }
        };

        internal static KeyCode KeyNamed(string name)
        {
            // Only these ten names are known here; Unity knows many more key names, such as "b" or
            // "return", which throw here.
            if (name != null && Names.TryGetValue(name, out KeyCode key)) return key;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetKey(KeyCode key) { return Host._frameKeys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Host._frameKeys.Contains(key) && !Host._lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !Host._frameKeys.Contains(key) && Host._lastKeys.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyNamed(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyNamed(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyNamed(name)); }

        public static bool GetMouseButton(int button) { return Host._frameButtons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return Host._frameButtons.Contains(button) && !Host._lastButtons.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return !Host._frameButtons.Contains(button) && Host._lastButtons.Contains(button); }

        public static Vector3 mousePosition { get { return Host._mousePosition; } }
        public static int touchCount { get { return Host._touches.Length; } }
        public static Touch[] touches { get { return (Touch[])Host._touches.Clone(); } }
    }

    public static partial class Host
    {
        // What the host holds now, and the snapshots that the current and the previous frame saw.
        static readonly HashSet<KeyCode> _heldKeys = new HashSet<KeyCode>();
        static readonly HashSet<int> _heldButtons = new HashSet<int>();
        internal static HashSet<KeyCode> _frameKeys = new HashSet<KeyCode>(), _lastKeys = new HashSet<KeyCode>();
        internal static HashSet<int> _frameButtons = new HashSet<int>(), _lastButtons = new HashSet<int>();
        internal static Vector3 _mousePosition;
        internal static Touch[] _touches = new Touch[0];

        public static void SetKey(KeyCode key, bool held) { if (held) _heldKeys.Add(key); else _heldKeys.Remove(key); }
        public static void SetKey(string name, bool held) { SetKey(Input.KeyNamed(name), held); }
        public static void SetMouseButton(int button, bool held) { if (held) _heldButtons.Add(button); else _heldButtons.Remove(button); }
        public static void SetMousePosition(Vector3 position) { _mousePosition = position; }
        public static void SetTouches(params Touch[] touches) { _touches = (Touch[])touches.Clone(); }

        // Called at the start of each frame: the frame sees what is held now, and remembers what the last frame saw.
        internal static void InputFrame()
        {
            _lastKeys = _frameKeys; _frameKeys = new HashSet<KeyCode>(_heldKeys);
            _lastButtons = _frameButtons; _frameButtons = new HashSet<int>(_heldButtons);
        }

        internal static void ResetInput()
        {
            _heldKeys.Clear(); _heldButtons.Clear();
            _frameKeys = new HashSet<KeyCode>(); _lastKeys = new HashSet<KeyCode>();
            _frameButtons = new HashSet<int>(); _lastButtons = new HashSet<int>();
            _mousePosition = Vector3.zero; _touches = new Touch[0];
        }
    }
}
