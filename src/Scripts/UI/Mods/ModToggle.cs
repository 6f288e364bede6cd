/*
 * Binds one mod entry's Toggle to its Mod, copying every change of the toggle into mod.active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModToggle : MonoBehaviour
{
    [HideInInspector]
    public ModLoader modLoader;
    public int modIndex;
    public Text modNameText;
    public Toggle toggle;
    public Mod mod;

    public void OnToggleChange(bool value)
    {
        mod.active = value;
    }
}
