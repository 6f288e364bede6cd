using UnityEngine;

/// <summary>The older name of the shared helpers some files still call; each forwards to BTBUtilities.</summary>
public static class SYLALIAUtilities
{
    public static T CreateCopyScriptableObject<T>(T original) where T : Object => BTBUtilities.CreateCopyScriptableObject(original);
    public static void DeserializeTransform(Transform transform, SerializedTransform serialized) => BTBUtilities.DeserializeTransform(transform, serialized);
}
