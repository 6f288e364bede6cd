/*
 * Caches mod editor input in public fields and toggles a shared pause menu on Escape. Start
 * subscribes lambdas that copy each action's latest value into its field, resetting mouse delta
 * and middle mouse to zero on cancel so no stale motion remains. Pause flips gamePaused together
 * with the menu's visibility.
 */
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ModSceneInputController : MonoBehaviour
{
    [Header("General References")]
    [SerializeField] private InputManager inputManager;

    [Header("Orbit Vector2")]
    public Vector2 orbitVector2;

    [Header("Middle Mouse")]
    public float middleMouseInputValue;

    [Header("Yaw Vector2")]
    public Vector2 pitchVector2;

    [Header("Mouse Delta")]
    public Vector2 middleMouseDeltaValue;

    private void Start()
    {
        // OnEnable runs before Start and already creates the manager when none is assigned, so
        // this keeps the instance whose controls were enabled.
        inputManager ??= new InputManager();
        inputManager.PlayerControls.Pitch.performed += ctx => pitchVector2 = ctx.ReadValue<Vector2>();
        inputManager.PlayerControls.MouseDelta.performed += ctx => middleMouseDeltaValue = ctx.ReadValue<Vector2>();
        inputManager.PlayerControls.MouseDelta.canceled += ctx => middleMouseDeltaValue = Vector2.zero;
        inputManager.PlayerControls.Orbit.performed += ctx => orbitVector2 = ctx.ReadValue<Vector2>();
        inputManager.PlayerControls.MiddleMouse.performed += ctx => middleMouseInputValue = ctx.ReadValue<float>();
        inputManager.PlayerControls.MiddleMouse.canceled += ctx => middleMouseInputValue = 0f;

        // Pause dereferences this, so it relies on a MenuControllerGameStart existing in the
        // loaded scene.
        ModEditorSceneReferenceController.SR.menuControllerGameStart = FindObjectOfType<MenuControllerGameStart>();
    }

    public void Pause()
    {
        // Skips pausing when the scene reference singleton is absent.
        if (ModEditorSceneReferenceController.SR)
        {
            if (!ModEditorSceneReferenceController.SR.menuControllerGameStart.gamePaused)
            {
                ModEditorSceneReferenceController.SR.menuControllerGameStart.ToggleSharedPauseMenu(true);
                ModEditorSceneReferenceController.SR.menuControllerGameStart.gamePaused = true;
            }
            else
            {
                ModEditorSceneReferenceController.SR.menuControllerGameStart.ToggleSharedPauseMenu(false);
                ModEditorSceneReferenceController.SR.menuControllerGameStart.gamePaused = false;
            }
        }
    }

    public void OnEnable()
    {
        (inputManager ??= new InputManager()).PlayerControls.Enable();
    }

    public void OnDisable()
    {
        // Pairs with OnEnable so the actions stop updating the fields while this component is
        // inactive.
        inputManager.PlayerControls.Disable();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
        }
    }
}
