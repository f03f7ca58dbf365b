// Stands in for the GAF player (Flash animations in Unity): clip components that draw nothing, count their frames
// in scaled game time while playing, fire their frame triggers (frame 1's when playing starts there), and raise
// on_stop_play once when they reach the end.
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
        const float FrameRate = 30f;

        // Set by whoever builds the clip (a prefab or a test); GAF reads it from the clip's asset.
        public uint framesCount = 1;

        public event Action<GAFBaseClip> on_stop_play;

        readonly List<(uint frame, Action<GAFBaseClip> callback)> _triggers = new List<(uint, Action<GAFBaseClip>)>();
        bool _playing;
        bool _firstFrameDue;
        float _time;

        public uint currentFrameNumber { get; private set; } = 1;
        public bool isPlaying() { return _playing; }

        public void addTrigger(Action<GAFBaseClip> callback, uint frameNumber) { _triggers.Add((frameNumber, callback)); }

        // Playing from frame 1 shows frame 1: its triggers fire at the clip's next tick, so that triggers added
        // right after play() (in a Start that runs before that tick) fire too.
        public void play()
        {
            if (_playing) return;
            if (currentFrameNumber >= framesCount) { currentFrameNumber = 1; _time = 0f; }
            _playing = true;
            _firstFrameDue = currentFrameNumber == 1;
        }

        void Start() { play(); }

        void Update()
        {
            if (!_playing) return;
            if (_firstFrameDue) { _firstFrameDue = false; FireTriggers(); }
            _time += Time.deltaTime;
            uint frame = (uint)Math.Min(framesCount, 1 + Math.Floor(_time * FrameRate));
            while (currentFrameNumber < frame)
            {
                currentFrameNumber++;
                FireTriggers();
            }
            if (_time * FrameRate >= framesCount)
            {
                _playing = false;
                on_stop_play?.Invoke(this);
            }
        }

        void FireTriggers()
        {
            foreach (var t in _triggers.ToArray())
                if (t.frame == currentFrameNumber) t.callback(this);
        }
    }
}
