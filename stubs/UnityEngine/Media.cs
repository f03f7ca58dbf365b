// Stands in for Unity's audio, animation and particles as plain state holders (AudioSource, AudioListener, AudioClip,
// Animator, ParticleSystem and its modules): they record what is played and set; nothing sounds, animates or emits.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object { }

    public sealed class AudioSource : Behaviour
    {
        // For the host and tests: every PlayOneShot, in order.
        public readonly List<(AudioClip clip, float volumeScale)> OneShots = new List<(AudioClip, float)>();

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        // Playing from Play until Stop or Pause (a clip never ends by itself); a one-shot does not count.
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { OneShots.Add((clip, volumeScale)); }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        // For the host and tests: the state last given to Play.
        public string PlayedState { get; private set; }

        public void Play(string stateName) { PlayedState = stateName; }
    }

    public sealed class ParticleSystem : Component
    {
        internal bool _emissionEnabled = true, _textureSheetEnabled;
        internal MinMaxCurve _emissionRate = new MinMaxCurve(10f);
        internal Burst[] _bursts = new Burst[0];
        internal MinMaxGradient _colorOverLifetime;
        internal int _numTilesX = 1, _numTilesY = 1;

        public bool isPlaying { get; private set; }
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5f;
        public float startRotation { get; set; }

        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

        // As in Unity, these act on the child systems too unless told otherwise.
        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = true; }
        public void Stop() { foreach (ParticleSystem p in Systems(true)) p.isPlaying = false; }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.isPlaying = false; }
        /// <summary>
        /// Does nothing here, whereas Unity's Clear removes the system's live particles; this stub
        /// never has any particles.
        /// </summary>
        public void Clear() { }

        ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

        // Module handles: a write through any copy reaches the system.
        public struct EmissionModule
        {
            readonly ParticleSystem _system;
            internal EmissionModule(ParticleSystem system) { _system = system; }
            public bool enabled { get { return _system._emissionEnabled; } set { _system._emissionEnabled = value; } }
            public MinMaxCurve rate { get { return _system._emissionRate; } set { _system._emissionRate = value; } }
            public void SetBursts(Burst[] bursts) { _system._bursts = (Burst[])bursts.Clone(); }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem _system;
            internal ColorOverLifetimeModule(ParticleSystem system) { _system = system; }
            public MinMaxGradient color { get { return _system._colorOverLifetime; } set { _system._colorOverLifetime = value; } }
        }

        public struct TextureSheetAnimationModule
        {
            readonly ParticleSystem _system;
            internal TextureSheetAnimationModule(ParticleSystem system) { _system = system; }
            public bool enabled { get { return _system._textureSheetEnabled; } set { _system._textureSheetEnabled = value; } }
            public int numTilesX { get { return _system._numTilesX; } set { _system._numTilesX = value; } }
            public int numTilesY { get { return _system._numTilesY; } set { _system._numTilesY = value; } }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
            public Gradient gradient { get; set; }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct Burst
        {
            public Burst(float time, short minCount, short maxCount) { this.time = time; this.minCount = minCount; this.maxCount = maxCount; }
            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
        }
    }
}
