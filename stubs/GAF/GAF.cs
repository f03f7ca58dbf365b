// Stands in for the GAF player (Flash animations in Unity): clip components that draw nothing, count their frames
// in scaled game time while playing, fire their frame triggers, and raise on_stop_play once when they reach the end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GAF.Core
{
    public class GAFMovieClip : GAFInternal.Core.GAFBaseClip { }
    public class GAFBakedMovieClip : GAFInternal.Core.GAFBaseClip { }
}

// Imported by the game, no type used; a namespace is visible from another assembly only if it holds a type.
namespace GAF.Object { internal static class Placeholder { } }
namespace GAF.Asset { internal static class Placeholder { } }

namespace GAFInternal.Core
{
    public class GAFBaseClip : MonoBehaviour
    {
        // Set by whoever builds the clip (a prefab or a test); GAF reads them from the clip's asset and settings.
        public uint framesCount = 1;
        public float targetFPS = 30f;
        public bool playAutomatically = true;

        public event Action<GAFBaseClip> on_stop_play;

        readonly List<(uint frame, Action<GAFBaseClip> callback)> _triggers = new List<(uint, Action<GAFBaseClip>)>();
        bool _playing;
        float _time;

        public uint currentFrameNumber { get; private set; } = 1;
        public uint getFramesCount() { return framesCount; }
        public bool isPlaying() { return _playing; }

        public void addTrigger(Action<GAFBaseClip> callback, uint frameNumber) { _triggers.Add((frameNumber, callback)); }

        public void play()
        {
            if (_playing) return;
            if (currentFrameNumber >= framesCount) { currentFrameNumber = 1; _time = 0f; }
            _playing = true;
        }

        public void stop()
        {
            if (!_playing) return;
            _playing = false;
            on_stop_play?.Invoke(this);
        }

        void Start() { if (playAutomatically) play(); }

        void Update()
        {
            if (!_playing) return;
            _time += Time.deltaTime;
            uint frame = (uint)Math.Min(framesCount, 1 + Math.Floor(_time * targetFPS));
            while (currentFrameNumber < frame && _playing)
            {
                currentFrameNumber++;
                foreach (var t in _triggers.ToArray())
                    if (t.frame == currentFrameNumber) t.callback(this);
            }
            if (_playing && _time * targetFPS >= framesCount) stop();
        }
    }
}
