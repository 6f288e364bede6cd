using UnityEngine;
using UnityEngine.InputSystem;

// Owns the game's one InputManager (the persistent controls InputController and PersistentInputSystem use) and its key
// binding overrides: SaveBindingOverride keeps the current overrides, ResetAllBindings drops unsaved ones back to the saved set.
public class RebindController : MonoBehaviour
{
    public static InputManager inputManager;
    public static string savedBindingOverrides = string.Empty;

    private void Awake()
    {
        if (inputManager == null || inputManager.asset == null) inputManager = new InputManager();
        inputManager.asset.LoadBindingOverridesFromJson(savedBindingOverrides);
    }

    public void SaveBindingOverride() => savedBindingOverrides = inputManager.asset.SaveBindingOverridesAsJson();

    public void ResetAllBindings() => inputManager.asset.LoadBindingOverridesFromJson(savedBindingOverrides);
}
