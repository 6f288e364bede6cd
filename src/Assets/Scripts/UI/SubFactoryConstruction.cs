using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A submarine's entry in the vehicle factory menu. While one is being built its entry is highlighted with a progress
/// bar, and no entry shows its cost on hover until the build completes.
/// </summary>
public class SubFactoryConstruction : MonoBehaviour
{
    public bool canDisplayCost = true;
    public GameObject selectedHighlight;
    public GameObject constructionProgressObject;
    public Slider constructionSlider;

    public void NotSelectedForConstruction() { canDisplayCost = false; Show(false); }
    public void StartConstruction() { canDisplayCost = false; Show(true); UpdateConstructionSlider(0f); }
    public void ShowConstruction() { canDisplayCost = false; Show(true); }
    public void UpdateConstructionSlider(float progress) { if (constructionSlider != null) constructionSlider.value = Mathf.Clamp01(progress); }
    public void ConstructionComplete() { canDisplayCost = true; Show(false); UpdateConstructionSlider(0f); }

    private void Show(bool selected)
    {
        if (selectedHighlight != null) selectedHighlight.SetActive(selected);
        if (constructionProgressObject != null) constructionProgressObject.SetActive(selected);
    }
}
