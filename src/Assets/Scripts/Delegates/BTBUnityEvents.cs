using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace BTBUnityEvents
{
    /// <summary>A UnityEvent that also counts the listeners added through BTBAddListener (and those the prefab holds), so senders can skip work nobody listens for.</summary>
    [Serializable]
    public class BTBUnityEvent<T> : UnityEvent<T>
    {
        [NonSerialized] private List<UnityAction<T>> btbListeners;

        public int ListenerCount => (btbListeners?.Count ?? 0) + GetPersistentEventCount(); // with the ones a prefab holds

        public void BTBAddListener(UnityAction<T> call)
        {
            (btbListeners ??= new List<UnityAction<T>>()).Add(call);
            AddListener(call);
        }

        public void BTBRemoveListener(UnityAction<T> call)
        {
            if (btbListeners == null || !btbListeners.Remove(call)) return;
            RemoveListener(call);
        }
    }

    // The area of effect module's events: what lies in range, or a building entering or leaving it.
    [Serializable] public class AOEBuildingEvent : BTBUnityEvent<BuildingModule> { }
    [Serializable] public class AOEBuildingListEvent : BTBUnityEvent<List<BuildingModule>> { }
    [Serializable] public class AOECrewEvent : BTBUnityEvent<List<Crew>> { }
    [Serializable] public class AOEHabitatEvent : BTBUnityEvent<List<Habitat>> { }
    [Serializable] public class AOEPOIEvent : BTBUnityEvent<List<PointOfInterest>> { }
    [Serializable] public class AOEResourceEvent : BTBUnityEvent<List<Resource>> { }
    [Serializable] public class AOETumorEvent : BTBUnityEvent<List<AnomalyTumor>> { }
}
