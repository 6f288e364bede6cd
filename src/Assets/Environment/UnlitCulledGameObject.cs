/*
 * Registers itself with the scene's unlit object culling manager on Start and deregisters on
 * destroy. It reports its position and a fixed 100-unit range, and SetEnabled stores the flag and
 * switches the whole GameObject active or inactive.
 */
using UnityEngine;

public class UnlitCulledGameObject : MonoBehaviour, IUnlitCullable
{
    private bool isEnabled = true;
    private const float CullDistance = 100f;
    public void Start()
    {
        SceneReferenceController.SR.unlitObjectCullingManager.RegisterCullable(this);
    }

    public void OnDestroy()
    {
        SceneReferenceController.SR.unlitObjectCullingManager.DeregisterCullable(this);
    }

    public void SetEnabled(bool enabled)
    {
        isEnabled = enabled;
        gameObject.SetActive(isEnabled);
    }

    public bool GetEnabled()
    {
        return isEnabled;
    }

    public Vector3 GetPosition()
    {
        return transform.position;
    }

    public float GetRange()
    {
        return CullDistance;
    }
}
