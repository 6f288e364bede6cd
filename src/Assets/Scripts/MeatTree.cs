/*
 * Registers this transform with object placement as the meat tree.
 */
using UnityEngine;

public class MeatTree : MonoBehaviour
{
    private void Start()
    {
        SceneReferenceController.SR.objectPlacement.meatTreeTransform = transform;
    }
}
