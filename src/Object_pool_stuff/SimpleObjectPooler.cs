using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps pools of reusable objects by tag. Objects are made up front (SetupPools, or on first use), handed out active by
/// GetPooledObject (more are made when a pool may expand) and handed back inactive by ReturnObjectToPool (which takes back only objects of its own).
/// </summary>
public class SimpleObjectPooler : MonoBehaviour
{
    [Serializable]
    public class Pool
    {
        public string tag;
        public GameObject objectToPool;
        public int amountToPool;
        public bool shouldExpand = true;
    }

    public List<Pool> itemsToPool = new List<Pool>();

    private readonly Dictionary<string, List<GameObject>> pooledObjects = new Dictionary<string, List<GameObject>>();
    private Transform poolParent;
    private bool isSetUp;

    public void SetupPools(Transform parent)
    {
        poolParent = parent != null ? parent : transform;
        isSetUp = true;
        foreach (Pool pool in itemsToPool)
        {
            if (!pooledObjects.ContainsKey(pool.tag)) pooledObjects[pool.tag] = new List<GameObject>();
            while (pooledObjects[pool.tag].Count < pool.amountToPool) CreatePooledObject(pool);
        }
    }

    public GameObject GetPooledObject(string tag, Vector3 position, Quaternion rotation, Transform parent = null)
    {
        if (!isSetUp) SetupPools(transform);
        if (!pooledObjects.TryGetValue(tag, out List<GameObject> objects))
        {
            Debug.LogWarning("SimpleObjectPooler: no pool with tag " + tag);
            return null;
        }
        objects.RemoveAll(o => o == null);
        GameObject pooledObject = objects.Find(o => !o.activeSelf);
        if (pooledObject == null)
        {
            Pool pool = itemsToPool.Find(p => p.tag == tag);
            if (pool == null || !pool.shouldExpand) return null;
            pooledObject = CreatePooledObject(pool);
        }
        if (parent != null) pooledObject.transform.SetParent(parent);
        pooledObject.transform.SetPositionAndRotation(position, rotation);
        pooledObject.SetActive(true);
        return pooledObject;
    }

    public void ReturnObjectToPool(string tag, GameObject pooledObject)
    {
        if (pooledObject == null || !pooledObjects.TryGetValue(tag, out List<GameObject> objects) || !objects.Contains(pooledObject)) return; // only what this pool holds
        pooledObject.SetActive(false);
        pooledObject.transform.SetParent(poolParent != null ? poolParent : transform);
    }

    /// <summary>Deactivates every pooled object.</summary>
    public void ResetAllPooledObjects()
    {
        foreach (List<GameObject> objects in pooledObjects.Values)
            foreach (GameObject pooledObject in objects)
                if (pooledObject != null) pooledObject.SetActive(false);
    }

    /// <summary>Puts every pooled object back under the pool's parent.</summary>
    public void ResetAllObjectsToParent()
    {
        foreach (List<GameObject> objects in pooledObjects.Values)
            foreach (GameObject pooledObject in objects)
                if (pooledObject != null) pooledObject.transform.SetParent(poolParent != null ? poolParent : transform);
    }

    public void SetActiveObjectsInPool(string tag, bool active)
    {
        if (!pooledObjects.TryGetValue(tag, out List<GameObject> objects)) return;
        foreach (GameObject pooledObject in objects)
            if (pooledObject != null) pooledObject.SetActive(active);
    }

    /// <summary>Lets the objects in use go for good (e.g. the pieces of a finished tunnel): they leave the pools, which refill on demand.</summary>
    public void ReleaseActiveObjectsFromPool()
    {
        foreach (List<GameObject> objects in pooledObjects.Values)
            objects.RemoveAll(o => o == null || o.activeSelf);
    }

    private GameObject CreatePooledObject(Pool pool)
    {
        GameObject pooledObject = Instantiate(pool.objectToPool, poolParent != null ? poolParent : transform);
        pooledObject.name = pool.objectToPool.name;
        pooledObject.SetActive(false);
        pooledObjects[pool.tag].Add(pooledObject);
        return pooledObject;
    }
}
