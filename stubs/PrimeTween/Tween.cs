// Stand-in for PrimeTween: Tween (Delay, Position, LocalRotation, AudioVolume, OnComplete, Stop, isAlive) and Ease, run on the game clock by a hidden runner.
using System;
using System.Collections;
using UnityEngine;

namespace PrimeTween
{
    /// <summary>
    /// Only the three eases and four tween kinds declared here exist, always run in scaled time by
    /// coroutines on one hidden runner object.
    /// </summary>
    public enum Ease { Default, Linear, InOutSine }

    public struct Tween
    {
        internal sealed class Run { public Action<float> apply; public Action onComplete; public float duration; public Ease ease; public UnityEngine.Object target; public bool hasTarget, done; }
        internal Run run;

        public bool isAlive => run != null && !run.done;
        public void Stop() { if (run != null) run.done = true; }
        public Tween OnComplete(Action onComplete) { if (isAlive) run.onComplete += onComplete; return this; }

        public static Tween Delay(float duration, Action onComplete = null) => Start(null, duration, Ease.Linear, null, onComplete);
        public static Tween Position(Transform target, Vector3 endValue, float duration, Ease ease = Ease.Default)
        { var from = target.position; return Start(target, duration, ease, t => target.position = Vector3.Lerp(from, endValue, t), null); }
        public static Tween LocalRotation(Transform target, Quaternion endValue, float duration, Ease ease = Ease.Default)
        { var from = target.localRotation; return Start(target, duration, ease, t => target.localRotation = Quaternion.Slerp(from, endValue, t), null); }
        public static Tween AudioVolume(AudioSource target, float startValue, float endValue, float duration, Ease ease = Ease.Default)
            => Start(target, duration, ease, t => target.volume = Mathf.Lerp(startValue, endValue, t), null);

        static Tween Start(UnityEngine.Object target, float duration, Ease ease, Action<float> apply, Action onComplete)
        {
            var r = new Run { target = target, hasTarget = target is not null, duration = Mathf.Max(0f, duration), ease = ease, apply = apply, onComplete = onComplete };
            TweenRunner.Get().StartCoroutine(TweenRunner.Play(r));
            return new Tween { run = r };
        }
    }

    // PrimeTween's manager: one hidden object that lives across scenes and advances every tween each frame in scaled game time.
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        internal static TweenRunner Get()
        {
            if (instance != null) return instance;
            var go = new GameObject("PrimeTweenManager") { hideFlags = HideFlags.HideAndDontSave };
            DontDestroyOnLoad(go);
            return instance = go.AddComponent<TweenRunner>();
        }
        /// <summary>
        /// Default is fixed to OutQuad here, while PrimeTween's Default follows
        /// PrimeTweenConfig.defaultEase, which starts as OutQuad.
        /// </summary>
        static float Eased(Ease ease, float t) => ease switch { Ease.Linear => t, Ease.InOutSine => -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f, _ => t * (2f - t) }; // Default = OutQuad
        internal static IEnumerator Play(Tween.Run r)
        {
            for (float t = 0f; t < r.duration; t += Time.deltaTime)
            {
                if (r.done || r.hasTarget && r.target == null) { r.done = true; yield break; }
                r.apply?.Invoke(Eased(r.ease, t / r.duration));
                yield return null;
            }
            if (r.done || r.hasTarget && r.target == null) { r.done = true; yield break; }
            r.apply?.Invoke(1f);
            r.done = true;
            r.onComplete?.Invoke();
        }
    }
}
