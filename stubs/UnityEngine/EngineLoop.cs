// Stand-in for UnityEngine (core): the frame loop (Engine, the stand-in's own driver), Time, coroutines, yields and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal const double Dt = 0.02;
        static bool quitSent;
        static string persistentDataPath;
        public static string PersistentDataPath { get => persistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerData"); set => persistentDataPath = value; }
        public static string StreamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        public static string ResourcesFolder { get; set; }
        public static bool QuitRequested { get; internal set; }
        public static event Action<string> KeyPressed;

        public static void RegisterScene(int buildIndex, string name, Action build) => SceneInfo.registered[buildIndex] = (name, build);
        public static void RegisterResource(string path, Object asset) => Resources.registered[Resources.Norm(path)] = asset;
        public static T Asset<T>(Func<T> build) where T : Object
        {
            Core.assetDepth++;
            T result;
            try { result = build(); } finally { Core.assetDepth--; }
            if (Core.assetDepth == 0) Core.ReleaseAssets();
            return result;
        }
        public static void PressKey(string keyName) => Input.pending.Add((keyName, 1));
        public static void HoldKey(string keyName, float seconds) => Input.pending.Add((keyName, Frames(seconds)));
        // The pointer in screen pixels (origin bottom-left); over the given seconds it glides there, a step a frame.
        public static void MovePointer(float x, float y, float seconds = 0) => Input.MovePointer(new Vector3(x, y, 0), Frames(seconds));
        // Keyboard text into the input field that has the focus (the one last activated or selected); false when none has it.
        public static bool TypeText(string text) => UI.Selectable.TypeIntoFocused(text);
        public static int Frames(float seconds) => (int)Math.Round(seconds / Dt);
        internal static void RaiseKey(string name) { foreach (Action<string> h in KeyPressed?.GetInvocationList() ?? Array.Empty<Delegate>()) Messages.Safe(() => h(name)); }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float seconds) => RunFrames(Frames(seconds));
        public static void Frame()
        {
            Core.frameCount++;
            SceneInfo.ProcessLoads();
            RunStarts();
            Core.fixedAccum += Dt * Core.timeScale;
            while (Core.fixedDt > 0 && Core.fixedAccum >= Core.fixedDt - 1e-9)
            {
                Core.fixedAccum -= Core.fixedDt;
                Core.inFixed = true;
                try { Broadcast(m => m.FixedUpdate); } finally { Core.inFixed = false; }
                Scheduler.Pass(Scheduler.Fixed);
            }
            Input.NextFrame();
            Broadcast(m => m.Update);
            Scheduler.Pass(Scheduler.Frame);
            Scheduler.RunInvokes();
            Broadcast(m => m.LateUpdate);
            Scheduler.Pass(Scheduler.EndOfFrame);
            Core.RunDestroys();
            if (QuitRequested && !quitSent) Quit();
            Core.time += Dt * Core.timeScale;
            Core.unscaledTime = Core.frameCount * Dt;
        }
        static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (var mb in Core.behaviours.ToArray())
                    if (!mb.started && mb.onEnabled && !mb.destroyed)
                    {
                        mb.started = any = true;
                        if (Messages.Send(mb, mb.msgs.Start) is IEnumerator e && Object.Alive(mb) && mb.go.activeInHierarchy) Scheduler.Start(mb, e, "Start");
                    }
            }
        }
        static void Broadcast(Func<Messages, System.Reflection.MethodInfo> pick)
        {
            foreach (var mb in Core.behaviours.ToArray())
                if (mb.onEnabled && mb.started && !mb.destroyed && pick(mb.msgs) is { } m) Messages.Send(mb, m);
        }
        // What the player calls when leaving: OnApplicationQuit to every live MonoBehaviour (once), then QuitRequested is set.
        public static void Quit()
        {
            QuitRequested = true;
            if (quitSent) return;
            quitSent = true;
            foreach (var mb in Core.behaviours.ToArray()) if (!mb.destroyed && mb.awoken) Messages.Send(mb, mb.msgs.OnApplicationQuit);
            Application.RaiseQuitting();
        }
        public static void Reset()
        {
            foreach (var g in Core.objects) { foreach (var c in g.components) c.destroyed = true; g.destroyed = true; }
            foreach (var s in Core.scriptables) s.destroyed = true;
            Core.objects.Clear(); Core.behaviours.Clear(); Core.scriptables.Clear(); Core.pendingDestroys.Clear(); Core.deferredAssets.Clear();
            Core.hold = null; Core.assetDepth = 0; Core.building = null;
            Core.time = Core.unscaledTime = Core.fixedAccum = Core.levelLoadTime = 0; Core.frameCount = 0; Core.timeScale = 1; Core.fixedDt = 0.02;
            Scheduler.Clear(); SceneInfo.Clear(); Input.Clear(); Resources.registered.Clear(); Random.InitState(0);
            QuitRequested = quitSent = false;
        }
    }

    public class Time
    {
        public static float deltaTime => Core.inFixed ? fixedDeltaTime : (float)(Engine.Dt * Core.timeScale);
        /// <summary>
        /// Always the fixed 0.02 seconds per frame, even inside FixedUpdate, unlike Unity, where it
        /// is the real time the last frame took.
        /// </summary>
        public static float unscaledDeltaTime => Engine.FrameTime;
        /// <summary>
        /// No smoothing is done here: it is just deltaTime, unlike Unity, which smooths deltaTime
        /// over several frames.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float time => (float)Core.time;
        public static double timeAsDouble => Core.time;
        public static float unscaledTime => (float)Core.unscaledTime;
        /// <summary>
        /// Simulated rather than measured: frameCount × 0.02, so 50 frames read as exactly 1
        /// second. Unity instead reads the real clock since startup, so waiting without running
        /// frames does not advance it here.
        /// </summary>
        public static float realtimeSinceStartup => (float)Core.unscaledTime;
        public static double realtimeSinceStartupAsDouble => Core.unscaledTime;
        public static float timeSinceLevelLoad => (float)(Core.time - Core.levelLoadTime);
        /// <summary>
        /// Gives the same value as time, unlike Unity, where it is the time at which the latest
        /// FixedUpdate began.
        /// </summary>
        public static float fixedTime => (float)Core.time;
        public static float timeScale { get => (float)Core.timeScale; set => Core.timeScale = Math.Max(0, Math.Round(value, 6)); }
        public static float fixedDeltaTime { get => (float)Core.fixedDt; set => Core.fixedDt = Math.Round(value, 6); }
        public static float fixedUnscaledDeltaTime => (float)Core.fixedDt;
        /// <summary>
        /// The frame loop never reads this in this stub, so setting it changes nothing. In Unity it
        /// caps how large deltaTime may get after a slow frame.
        /// </summary>
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount => Core.frameCount;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) => waitTime = time;
        public override bool keepWaiting
        {
            get
            {
                // Counts against the simulated unscaled time (frames × 0.02), not a real clock as
                // in Unity. A 1-second wait ends after 50 frames, however long they really took.
                if (until < 0) until = Core.unscaledTime + waitTime;
                bool wait = Core.unscaledTime + 1e-6 < until;
                if (!wait) until = -1;
                return wait;
            }
        }
        public override void Reset() => until = -1;
    }
    public sealed class WaitUntil : CustomYieldInstruction { readonly Func<bool> p; public WaitUntil(Func<bool> predicate) => p = predicate; public override bool keepWaiting => !p(); }
    public sealed class WaitWhile : CustomYieldInstruction { readonly Func<bool> p; public WaitWhile(Func<bool> predicate) => p = predicate; public override bool keepWaiting => p(); }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> done;
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed { add { if (isDone) value?.Invoke(this); else done += value; } remove => done -= value; }
        internal void Complete() { if (isDone) return; isDone = true; progress = 1; if (done != null) Messages.Safe(() => done(this)); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string method;
        internal readonly Stack<IEnumerator> stack = new();
        internal bool done;
        internal int wait, frame, serial;
        internal double until;
        internal object target;
        internal Coroutine() { }
    }

    internal static class Scheduler
    {
        internal const int Frame = 0, Seconds = 1, EndOfFrame = 2, Fixed = 3, Other = 4;
        static readonly List<Coroutine> running = new();
        static readonly List<Timer> timers = new();
        static int serial;
        sealed class Timer { public MonoBehaviour mb; public string name; public double due, rate; public int frame; public bool dead; }

        internal static void Clear() { running.Clear(); timers.Clear(); }
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.go.activeInHierarchy) { Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!"); return null; }
            var co = new Coroutine { owner = owner, root = routine, method = method };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }
        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        { foreach (var co in running) if (co.owner == (object)owner && !co.done && which(co)) co.done = true; }

        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { co.done = true; Debug.LogException(e, co.owner); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); if (co.stack.Count == 0) { co.done = true; return; } continue; }
                object y = top.Current;
                co.frame = Core.frameCount; co.serial = serial; co.target = y;
                switch (y)
                {
                    case WaitForSeconds w: co.wait = Seconds; co.until = Core.time + w.seconds; return;
                    case WaitForEndOfFrame: co.wait = EndOfFrame; return;
                    case WaitForFixedUpdate: co.wait = Fixed; return;
                    case Coroutine or AsyncOperation: co.wait = Other; return;
                    case IEnumerator e: co.stack.Push(e); continue;
                    default: co.wait = Frame; return;
                }
            }
        }
        internal static void Pass(int kind)
        {
            serial++;
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (!Object.Alive(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool ready = kind switch
                {
                    Frame => co.frame < Core.frameCount && (co.wait == Frame || co.wait == Seconds && Core.time + 1e-6 >= co.until)
                             || co.wait == Other && (co.target is Coroutine c ? c.done : ((AsyncOperation)co.target).isDone),
                    _ => co.wait == kind && co.serial < serial,
                };
                if (ready) Step(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Invoke(MonoBehaviour mb, string name, float time, float rate) =>
            timers.Add(new Timer { mb = mb, name = name, due = Core.time + time, rate = rate, frame = Core.frameCount });
        internal static void CancelInvoke(MonoBehaviour mb, string name) { foreach (var t in timers) if (t.mb == (object)mb && (name == null || t.name == name)) t.dead = true; }
        internal static bool IsInvoking(MonoBehaviour mb, string name) => timers.Any(t => !t.dead && t.mb == (object)mb && (name == null || t.name == name));
        internal static void RunInvokes()
        {
            foreach (var t in timers.ToArray())
            {
                if (t.dead || t.frame >= Core.frameCount || Core.time + 1e-6 < t.due) continue;
                if (!Object.Alive(t.mb)) { t.dead = true; continue; }
                if (t.rate > 0) t.due += t.rate; else t.dead = true;
                var m = Messages.Find(t.mb.GetType(), t.name);
                if (m == null) Debug.LogError($"Trying to Invoke method: {t.mb.GetType().Name}.{t.name} couldn't be called.");
                else Messages.Send(t.mb, m);
            }
            timers.RemoveAll(t => t.dead);
        }
    }
}
