using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// What the main scene file holds for saving: each manager object with savable state carries a SavableEntity with a fixed
// id, ready to save, typed as the load restores it (terrain first, crew and events once the NavMesh is built). The
// containers the game parents its world objects under (buildings, resources, units, animals) are scene objects of their
// own, so that a manager's entity captures only the manager.
public static partial class Scenes
{
    static void Savables(IEnumerable<GameObject> roots)
    {
        foreach (var c in roots.SelectMany(r => r.GetComponents<MonoBehaviour>()))
            foreach (var f in c.GetType().GetFields().Where(f => f.FieldType == typeof(Transform) && (f.Name.EndsWith("Parent") || f.Name.EndsWith("ParentTransform"))))
                if (f.GetValue(c) is Transform t && t != null && t.parent == c.transform) t.SetParent(null, false);
        foreach (var root in roots)
        {
            var saveables = root.GetComponentsInChildren<ISaveable>(true);
            if (saveables.Length == 0 || root.GetComponentInChildren<SavableEntity>(true) != null) continue;
            var entity = root.AddComponent<SavableEntity>();
            entity.uniqueID = root.name;
            entity.isReadyToSave = true;
            entity.savableType = saveables.Any(s => s is CrewManager) ? SavableType.CrewManager : saveables.Any(s => s is EventManager) ? SavableType.EventManager
                : saveables.Any(s => s is TerrainGenerator3 || s is TerrainGridHandler) ? SavableType.Terrain : SavableType.Preinstantiated;
        }
    }
}
