using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Small extensions the game's code calls on engine and collection types.</summary>
public static class ExtensionMethods
{
    /// <summary>Sets an animator bool parameter, only when it changes (no call on a missing animator).</summary>
    public static void SetBoolParam(this Animator animator, int nameHash, bool newValue)
    {
        if (animator == null || animator.GetBool(nameHash) == newValue) return;
        animator.SetBool(nameHash, newValue);
    }

    /// <summary>Plays an animator state (no call on a missing animator).</summary>
    public static void PlayAnim(this Animator animator, string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
    {
        if (animator == null) return;
        animator.Play(stateName, layer, normalizedTime);
    }

    /// <summary>Flattens a grid filter in the order textures hold pixels: bottom row (the array's last) first, left to right.</summary>
    public static int[] MultiToSingle(this int[,] array)
    {
        int rows = array.GetLength(0), columns = array.GetLength(1);
        var single = new int[array.Length];
        for (int r = 0; r < rows; r++)
            for (int c = 0; c < columns; c++)
                single[r * columns + c] = array[rows - 1 - r, c];
        return single;
    }

    /// <summary>Adds the items that match to an existing list, without allocating a new one.</summary>
    public static void Where<T>(this IEnumerable<T> source, ref List<T> results, Func<T, bool> predicate)
    {
        results ??= new List<T>();
        foreach (T item in source)
            if (predicate(item)) results.Add(item);
    }
}
