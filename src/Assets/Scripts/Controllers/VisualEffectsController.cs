using UnityEngine;

// Turns the selection/hover highlight effect on and off (off while the UI is hidden, in photo mode and behind full-screen menus).
public class VisualEffectsController : MonoBehaviour
{
    public GameObject highlightEffect;
    public bool highlightActive = true;

    public void SetHighlight(bool active)
    {
        highlightActive = active;
        if (highlightEffect != null) highlightEffect.SetActive(active);
    }
}
