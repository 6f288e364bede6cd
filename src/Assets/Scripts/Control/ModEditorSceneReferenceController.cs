using UnityEngine;

// The mod editor scene's hub (scene 4), the twin of SceneReferenceController.
public class ModEditorSceneReferenceController : MonoBehaviour
{
    public static ModEditorSceneReferenceController SR;

    public MenuControllerGameStart menuControllerGameStart;

    private void Awake() => SR = this;

    private void OnDestroy()
    {
        if (SR == this) SR = null;
    }
}
