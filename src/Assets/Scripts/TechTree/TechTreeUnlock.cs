/*
 * Base unlock effect whose OnUnlock does nothing; each effect subclass overrides it to write its
 * change into shared game state.
 */
using UnityEngine;

public class TechTreeUnlock : ScriptableObject
{
    public virtual void OnUnlock()
    {
    }
}
