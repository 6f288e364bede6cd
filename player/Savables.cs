using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// What the main scene file holds for saving: each object with savable state carries a SavableEntity with a fixed id,
// ready to save, typed as the load order restores it (the terrain first, the crew and events once the NavMesh is built).
public static partial class Scenes
{
    static void Savables(IEnumerable<GameObject> roots)
    {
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
