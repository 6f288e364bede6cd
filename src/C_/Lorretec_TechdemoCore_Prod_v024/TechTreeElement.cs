/*
 * Holds the inspector-set data and UI references for one tech tree node: its building, level,
 * locked and purchased flags, texts, images, audio clip and event trigger, with no behaviour of
 * its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TechTreeElement : MonoBehaviour
{
    public BuildingTypesEnum buildingType;
    public BuildingCategoryEnum buildingCategory;
    public int level;
    public Button button;
    public Image backgroundImage;
    public bool isLocked;
    public bool isPurchased;

    public Text skillName;
    public Text skillDescription;
    public Image skillImage;

    public Image connectionImage;

    public AudioClip audioClip;
    public EventTrigger eventTrigger;
}
