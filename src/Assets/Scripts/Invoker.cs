using System;
using System.Collections;
using UnityEngine;

/// <summary>Runs an action after a delay of real time (it runs while the game is paused, as the loading screen needs), through a hidden runner that outlives scene loads.</summary>
public static class Invoker
{
    private class Runner : MonoBehaviour { }

    private static Runner runner;

    public static void InvokeDelayed(Action action, float delay)
    {
        if (action == null) return;
        if (runner == null)
        {
            var go = new GameObject("Invoker") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        runner.StartCoroutine(Run(action, delay));
    }

    private static IEnumerator Run(Action action, float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // A method of a destroyed component is not called, as Unity's own Invoke would not call it.
        if (action.Target is UnityEngine.Object target && target == null) yield break;
        action();
    }
}
