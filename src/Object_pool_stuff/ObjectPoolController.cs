/*
 * Free instances are kept in a stack per prefab, and each instance handed out is remembered
 * against its prefab so ReturnObject can find the right stack. GetObject pops a free instance or
 * instantiates a new one under this object and fills the link that matches the kind of
 * currentObject. It then calls the functionality's get hook for a reused instance or its create
 * hook for a new one, all before activating it. ReturnObject runs the return hook, deactivates the
 * instance and pushes it back.
 */
using System.Collections.Generic;
using UnityEngine;

// Pools the crew and wildlife objects: GetObject reuses an inactive instance of the prefab (or makes one) and links it to its
// Crew/AnimalInstance; the functionality component does the kind-specific set-up and tear-down.
public class ObjectPoolController : MonoBehaviour
{
    public CrewObjectPoolFunctionality crewObjectPoolFunctionality;
    public IObjectPoolFunctionality wildlifeObjectPoolFunctionality;

    readonly Dictionary<ObjectToPool, Stack<ObjectToPool>> freeObjects = new Dictionary<ObjectToPool, Stack<ObjectToPool>>();
    readonly Dictionary<ObjectToPool, ObjectToPool> prefabOf = new Dictionary<ObjectToPool, ObjectToPool>();

    public ObjectToPool GetObject(ObjectToPool prefab, IObjectPoolFunctionality functionality, object currentObject)
    {
        // A prefab whose instances have never been returned has no stack yet, so the first call
        // for it always instantiates.
        bool reused = freeObjects.TryGetValue(prefab, out Stack<ObjectToPool> free) && free.Count > 0;
        ObjectToPool pooled = reused ? free.Pop() : Instantiate(prefab, transform);
        prefabOf[pooled] = prefab;
        // A currentObject of any other type sets neither link and leaves both as they were.
        if (currentObject is Crew crew) pooled.crew = crew;
        else if (currentObject is AnimalInstance animal) pooled.animal = animal;
        if (reused) functionality?.UniqueGetObjectFunctionality(pooled, currentObject);
        else functionality?.UniqueCreateObjectFunctionality(pooled, currentObject);
        pooled.gameObject.SetActive(true);
        return pooled;
    }

    public void ReturnObject(ObjectToPool pooled, IObjectPoolFunctionality functionality)
    {
        if (pooled == null) return;
        functionality?.UniqueReturnObjectFunctionality(pooled);
        pooled.gameObject.SetActive(false);
        // An object this pool never handed out is deactivated but not kept for reuse.
        if (!prefabOf.TryGetValue(pooled, out ObjectToPool prefab)) return;
        if (!freeObjects.TryGetValue(prefab, out Stack<ObjectToPool> free)) freeObjects[prefab] = free = new Stack<ObjectToPool>();
        // Returning the same instance twice does not put it in the stack twice; Contains scans the
        // whole stack.
        if (!free.Contains(pooled)) free.Push(pooled);
    }
}
