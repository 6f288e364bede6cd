/*
 * One grid cell of the tech tree layout, placed by tier, column and row, that shows connector
 * lines and colours them by state. Setting SelectedDirection to anything but None shows the center
 * image and the line at that direction's index. ResetLines hides every line after index 0 and sets
 * the state to Hidden, and each state change recolours all line images from stateColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TechTreeSlot : MonoBehaviour
{
    public TechTreeUIObject techTreeUIObject;
    public int tierNumber;
    public int columnNumber;
    public int rowNumber;

    private TechTreeSlotDirection selectedDirection;

    public TechTreeSlotDirection SelectedDirection
    {
        get
        {
            return selectedDirection;
        }
        set
        {
            selectedDirection = value;
            if (selectedDirection == TechTreeSlotDirection.None)
            {
                // None only stores the value; lines shown earlier stay visible until ResetLines
                // runs.
                return;
            }

            centerImage.SetActive(true);
            // The direction's enum value is the index into lines, so the list needs one entry per
            // direction in enum order.
            lines[(int)selectedDirection].SetActive(true);
        }
    }

    public GameObject centerImage;
    public List<GameObject> lines = new List<GameObject>(); //This will be full of 0: None, 1:Up... 9: Horizontal 10: Vertical
    public List<Image> allLineImages = new List<Image>();

    public void ResetLines()
    {
        // The center image is not hidden here, so it stays on after a reset.
        for(int i = 1; i < lines.Count; i++) // Start at 1 to avoid clearing the 0 index (None)
        {
            lines[i].gameObject.SetActive(false);
        }
        TechTreeSlotState = TechTreeSlotStates.Hidden;
    }

    public List<Color> stateColor; //0: Hidden, 1: Locked, 2: Unlocked, 3:Buildable.

    public TechTreeSlotStates techTreeSlotState;
    public TechTreeSlotStates TechTreeSlotState
    {
        get
        {
            return techTreeSlotState;
        }
        set
        {
            techTreeSlotState = value;
            for(int i = 0; i < allLineImages.Count; i++)
            {
                // The state's enum value indexes stateColor, so the list needs a colour for each
                // state in enum order.
                allLineImages[i].color = stateColor[(int)techTreeSlotState];
            }
        }
    }
}
