/*
 * Caches whether navigation is possible for each pair of crew member and building module, and
 * drops each result about 15 seconds after it is added. GetResult needs IsInCache to be true for
 * its key, and AddResult needs it to be false. UpdateCache ages every entry by the frame's
 * deltaTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrewNavigationCache
{
    private Dictionary<CrewNavigationCacheEntryKey, CrewNavigationCacheEntry> _cache = new Dictionary<CrewNavigationCacheEntryKey, CrewNavigationCacheEntry>();
    private List<CrewNavigationCacheEntryKey> _toRemove = new List<CrewNavigationCacheEntryKey>();

    private const float CahceTime = 15f;

    public bool IsInCache(CrewNavigationCacheEntryKey key)
    {
        return _cache.ContainsKey(key);
    }

    public bool GetResult(CrewNavigationCacheEntryKey key)
    {
        // Throws KeyNotFoundException when the key is absent or its entry has expired.
        return _cache[key].canNavigate;
    }

    public void AddResult(CrewNavigationCacheEntryKey key, bool result)
    {
        // Dictionary.Add throws ArgumentException if the key is already cached.
        _cache.Add(key, new CrewNavigationCacheEntry() {cacheTime = CahceTime, canNavigate =  result});
    }

    public void UpdateCache()
    {
        _toRemove.Clear();
        
        // Expired keys are collected here and removed afterwards, because changing a dictionary
        // while enumerating it throws. The entry is a class, so its time can be lowered in place.
        foreach (var element in _cache)
        {
            element.Value.cacheTime -= Time.deltaTime;
            if (element.Value.cacheTime < 0)
            {
                _toRemove.Add(element.Key);
            }
        }

        foreach (var removeItem in _toRemove)
        {
            _cache.Remove(removeItem);
        }
    }
}

public class CrewNavigationCacheEntryKey
{
    public Crew crewMember;
    public BuildingModule buildingModule;

    protected bool Equals(CrewNavigationCacheEntryKey other)
    {
        return Equals(crewMember, other.crewMember) && Equals(buildingModule, other.buildingModule);
    }

    public override bool Equals(object obj)
    {
        if (obj is null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // The exact-type check stops keys of a subclass from matching. GetHashCode combines the
        // same two fields, so equal keys hash alike.
        return obj.GetType() == GetType() && Equals((CrewNavigationCacheEntryKey) obj);
    }

    public override int GetHashCode()
    {
        return System.HashCode.Combine(crewMember, buildingModule);
    }
}

public class CrewNavigationCacheEntry
{
    public bool canNavigate;
    public float cacheTime;
}
