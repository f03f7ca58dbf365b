// Stands in for the Unity player: the host API that the player program and the tests drive (frames, assets,
// reset, seed), the player loop itself, and Time. Game code never calls Host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> DestroyQueue = new List<(Object, float)>();
        internal static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();
        static float _fixedAccumulator;

        /// <summary>
        /// Each frame advances unscaled time by exactly 1/60 s, whereas Unity's frame time follows
        /// the real frame rate.
        /// </summary>
        const float FrameTime = 1f / 60f;
        static int FrameCount;
        // Exceptions thrown by game code inside the player loop: logged, as Unity does, and kept here.
        public static readonly List<Exception> Errors = new List<Exception>();
        public static readonly List<string> LogLines = new List<string>();
        public static event Action<string> SceneLoaded;

        public static void Reset()
        {
            foreach (GameObject g in Scene.ToArray()) DestroyNow(g);
            Scene.Clear(); Coroutines.Clear(); DestroyQueue.Clear(); Assets.Clear(); Errors.Clear(); LogLines.Clear();
            PlayerPrefs.DeleteAll();
            LeanTween.reset();
            Time.Reset();
            _fixedAccumulator = 0f;
            FrameCount = 0;
            SceneManager.Reset();
            SceneLoaded = null;
            ResetInput();
            Physics2D.Reset();
            ResetPlatform();
            IAPManager.Reset();
            AppAds.Reset();
            GamesServicesManager.Reset();
            Random.Seed(0);
        }

        public static void Seed(int seed) { Random.Seed(seed); }

        // A prefab or asset the game loads with Resources.Load(path). A GameObject given here leaves the scene.
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                foreach (GameObject g in go.Hierarchy()) g._asset = true;
                if (go.transform.parent != null) go.transform.SetParent(null, false);
            }
            Assets[path] = asset;
        }

        public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) RunFrame(); }
        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameTime - 0.001f)); }

        public static void RunFrame()
        {
            FrameCount++;
            InputFrame();
            Time.BeginFrame(FrameTime);
            ForEachBehaviour(mb => { if (!mb._started) { mb._started = true; Lifecycle.Call(mb, "Start"); } });
            _fixedAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedAccumulator -= Time.fixedDeltaTime;
                Time._inFixed = true;
                ForEachBehaviour(mb => { if (mb._started) Lifecycle.Call(mb, "FixedUpdate"); });
                Physics2D.StepTriggers();
                Time._inFixed = false;
            }
            ForEachBehaviour(mb => { if (mb._started) Lifecycle.Call(mb, "Update"); });
            ResumeCoroutines(false);
            Guard(LeanTween.update);
            ForEachBehaviour(mb => { if (mb._started) Lifecycle.Call(mb, "LateUpdate"); });
            ResumeCoroutines(true);
            EndOfFrame();
        }

        static void ForEachBehaviour(Action<MonoBehaviour> act)
        {
            foreach (GameObject g in Scene.ToArray())
            {
                if (!g.InScene || !g.activeInHierarchy) continue;
                foreach (Component c in g._components.ToArray())
                    if (c is MonoBehaviour mb && mb._awoken && mb.enabled && !mb._destroyed && g.activeInHierarchy) act(mb);
            }
        }

        static void EndOfFrame()
        {
            foreach (var entry in DestroyQueue.Where(e => e.at <= Time.time).ToArray())
            {
                DestroyQueue.Remove(entry);
                DestroyNow(entry.obj);
            }
            SceneManager.ApplyPending();
        }

        internal static void ScheduleDestroy(Object obj, float delay) { DestroyQueue.Add((obj, Time.time + Mathf.Max(0f, delay))); }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._destroyed) return;
            if (obj is GameObject go)
            {
                if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
                foreach (GameObject g in go.Hierarchy().Reverse().ToArray())
                {
                    foreach (Component c in g._components.ToArray()) DestroyComponent(c, g.activeInHierarchy);
                    g._destroyed = true;
                    Scene.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform destroys its whole GameObject in this stub, whereas Unity
                // refuses with an error and destroys nothing.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour mb && mb._awoken && !c.gameObject._asset)
            {
                if (active && mb.enabled) Lifecycle.Call(mb, "OnDisable");
                Lifecycle.Call(mb, "OnDestroy");
            }
            c._destroyed = true;
            if (c is MonoBehaviour m) StopCoroutines(m);
        }

        internal static void Invoke(object target, MethodInfo method, object[] args)
        {
            try { method.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
        }

        static void Guard(Action act)
        {
            try { act(); } catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner };
            co.Stack.Push(routine);
            Step(co);
            if (!co.Done) Coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in Coroutines.Where(c => c.Owner == (object)owner).ToArray()) { co.Done = true; Coroutines.Remove(co); }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.Done) continue;
                bool ready = co.Waiting is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (co.Waiting is WaitForSeconds ? Time.time >= co.ResumeAt - 1e-5f
                    : co.Waiting is Coroutine inner ? inner.Done : FrameCount >= co.ResumeFrame);
                if (ready) Step(co);
                if (co.Done) Coroutines.Remove(co);
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                if (co.Owner == null) { co.Done = true; return; }
                IEnumerator top = co.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.Done = true; return; }
                if (!more)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) co.Done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.Stack.Push(nested); continue; }
                co.Waiting = y;
                co.ResumeFrame = FrameCount + 1;
                if (y is WaitForSeconds w) co.ResumeAt = Time.time + w.Seconds;
                return;
            }
        }
    }

    public static class Time
    {
        static float _deltaTime, _fixedDeltaTime = 0.02f, _timeScale = 1f;
        internal static bool _inFixed;

        public static float deltaTime { get { return _inFixed ? _fixedDeltaTime : _deltaTime; } }
        public static float fixedDeltaTime { get { return _fixedDeltaTime; } set { _fixedDeltaTime = value; } }
        /// <summary>
        /// Inside FixedUpdate this still reads the frame's time, whereas Unity returns
        /// Time.fixedTime there.
        /// </summary>
        public static float time { get; private set; }
        public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }

        internal static void BeginFrame(float realDelta)
        {
            _deltaTime = realDelta * _timeScale;
            time += _deltaTime;
        }

        internal static void Reset()
        {
            _deltaTime = 0f; _fixedDeltaTime = 0.02f; _timeScale = 1f; _inFixed = false; time = 0f;
        }
    }
}
