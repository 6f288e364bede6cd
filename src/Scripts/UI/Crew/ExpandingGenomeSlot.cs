using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds references for one genome slot, its DNA images and its add button.
/// </summary>
public class ExpandingGenomeSlot : MonoBehaviour
{
    public List<GameObject> slotObjects;
    public List<Image> slotImages;
    public RectTransform rectTransform;
    public GameObject crosshatch;
    public GameObject dnaCrosshatch;
    public Image frameImage;
    public List<Image> DNAImages;
    public Vector2 defaultSize;

    public GameObject addGenomeButtonGameobject;
    public Button addGenomeButton;
}
