using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// <br /> This class provides the sub map icon functionality called by the InventoryBase class.
/// <br /> It adheres to IInventorySharedFunctionality interface methods that are used by the InventoryBase class to create the UI list elements and populate them.
/// </summary>
/// <see cref="InventoryBase"/>
/// <seealso cref="InventoryBase"/>
public class SubMapIconInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;


    [SerializeField, Header("Sub Icon Images")]
    private Sprite explorationSubIcon;
    [SerializeField]
    private Sprite constructionSubIcon;
    [SerializeField]
    private Sprite miningSubIcon;
    [SerializeField]
    private Sprite transportSubIcon;
    [SerializeField]
    private Sprite destroyedSubIcon;

    [Header("Sub Colors")]
    [SerializeField]
    private Color explorationSubColor = Color.grey;
    [SerializeField]
    private Color constructionSubColor = Color.grey;
    [SerializeField]
    private Color miningSubColor = Color.grey;
    [SerializeField]
    private Color transportSubColor = Color.grey;
    [SerializeField]
    private Color destroyedSubColor = Color.red;

    /// <summary>
    /// This is set true by the position loop and false only in ClearInventoryStopUpdate. It keeps a
    /// second loop from being started.
    /// </summary>
    private bool crRunning;

    /// <summary>
    /// Unity stops a MonoBehaviour's coroutines when its GameObject is deactivated. crRunning stays
    /// true through that, so it marks a loop that must be restarted here.
    /// </summary>
    private void OnEnable()
    {
        if(crRunning)
        {
            StopAllCoroutines();
            StartCoroutine(UpdateSubPosition());
        }
    }

    /// <summary>
    /// <br /> This method should be called via the SubmarineManager class when the list is opened as an action button response.
    /// <br /> The call from the UIButtonsSubmarine class and will be called upon to make calls to the MenuControllerSubmarine to update the inventory objects.
    /// </br> No NULL checks should be required as they are only created when the button is pressed.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        // Remove any references to data/list items beyond the count of object list passed to this method.
        for (int i = 0; i < inventoryBase.queuedSlots.Count; i++)
        {
            // Slots past the new count are cleared and hidden so the position loop skips their
            // data.
            if (i >= objectList.Count)
            {
                inventoryBase.ClearQueuedSlotItemData(i);

                inventoryBase.queuedSlots[i].gameObject.SetActive(false);
            }
        }

        // Clear the list of current InventoryItems that the base class exposes.
        inventoryBase.inventorySlots.Clear();

        // Loop through objct list passed to this method, targeting each element of the given class Type T.
        for (int i = 0; i < objectList.Count; i++)
        {
            if (inventoryBase.queuedSlots.Count > i)
            {
                var inventoryItem = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(inventoryItem, objectList[i], i);
            }
            else
            {
                var inventoryItem = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(inventoryItem, objectList[i], i);
            }
        }
        
        // StartCoroutine runs the body up to its first yield immediately, so crRunning is already
        // true when it returns. Later rebuilds keep the running loop, which rereads inventorySlots
        // on each pass.
        if(!crRunning)
        {
            StartCoroutine(UpdateSubPosition());
        }

        return inventoryBase.listOfInventoryItems;
    }

    /// <summary>
    /// Resetting the flag lets the next CreateInventory start a fresh position loop.
    /// </summary>
    public void ClearInventoryStopUpdate()
    {
        inventoryBase.ClearInventory();

        StopAllCoroutines();

        crRunning = false;
    }

    /// <summary>
    /// <br /> Interface method that adheres the classes functionality to the SharedFunctionality Interface.
    /// </br> Used by the inventory base class to create and send data to the list item UI commponents to populate the list item.
    /// </br> Each check for a provided ControllableUnit or DestroyedSubmarine.
    /// </br> The submarine is then colour coded accord to the submarine type or objective.
    /// </summary>
    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object controllableUnit, int inventoryIndex)
    {
        // A controllable unit is checked first. SubmarineType.NULL and any unlisted type leave the
        // slot's colours and sprite unchanged.
        var subControllableInventoryItem = controllableUnit as ControllableUnit;
        var subDestryoedInventoryItem = controllableUnit as DestroyedSubmarine;

        if (subControllableInventoryItem != null)
        {
            inventoryItem.controllableUnit = subControllableInventoryItem;

            switch (inventoryItem.controllableUnit.submarineType)
            {
                case SubmarineType.NULL:
                    break;
                case SubmarineType.ConstructionDrone:
                    inventoryItem.imagesItems[0].color = constructionSubColor;
                    inventoryItem.imagesItems[1].color = constructionSubColor;
                    inventoryItem.imagesItems[1].sprite = constructionSubIcon;
                    break;
                case SubmarineType.Exploration:
                    inventoryItem.imagesItems[0].color = explorationSubColor;
                    inventoryItem.imagesItems[1].color = explorationSubColor;
                    inventoryItem.imagesItems[1].sprite = explorationSubIcon;
                    break;
                case SubmarineType.MiningDrone:
                    inventoryItem.imagesItems[0].color = miningSubColor;
                    inventoryItem.imagesItems[1].color = miningSubColor;
                    inventoryItem.imagesItems[1].sprite = miningSubIcon;
                    break;
                case SubmarineType.Transportation:
                    inventoryItem.imagesItems[0].color = transportSubColor;
                    inventoryItem.imagesItems[1].color = transportSubColor;
                    inventoryItem.imagesItems[1].sprite = transportSubIcon;
                    break;
            }
        }
        else if(subDestryoedInventoryItem != null)
        {
            inventoryItem.destroyedSubmarine = subDestryoedInventoryItem;

            inventoryItem.imagesItems[0].color = destroyedSubColor;
            inventoryItem.imagesItems[1].color = destroyedSubColor;
            inventoryItem.imagesItems[1].sprite = destroyedSubIcon;
        }
    }

    public void HighlightSpecificSub(InventoryItem subInventoryItem)
    {
        for(int i = 0; i < inventoryBase.inventorySlots.Count; i++)
        {
            // Slots match by reference on whichever of the two objects the given item holds. Every
            // non-matching slot has its highlight turned off.
            if(subInventoryItem.controllableUnit != null && inventoryBase.inventorySlots[i].controllableUnit == subInventoryItem.controllableUnit)
            {
                inventoryBase.inventorySlots[i].inventoryItemHighlight.SetActive(true);
            }
            else if (subInventoryItem.destroyedSubmarine != null && inventoryBase.inventorySlots[i].destroyedSubmarine == subInventoryItem.destroyedSubmarine)
            {
                inventoryBase.inventorySlots[i].inventoryItemHighlight.SetActive(true);
            }
            else
            {
                inventoryBase.inventorySlots[i].inventoryItemHighlight.SetActive(false);
            }
        }
    }

    /// <summary>
    /// <br /> Coroutine to update the sub map icons screen space position.
    /// <br /> Uses FixedUpdate to ensure proper frame latency with outher scripts that impliment code in "Update()".
    /// <br /> Converts the vector3 position in world space to the objects screen space when they are active in game.
    /// </summary>
    private IEnumerator UpdateSubPosition()
    {
        // The loop never ends by itself. Only StopAllCoroutines or deactivation of the GameObject
        // stops it.
        while(true)
        {
            crRunning = true;

            for (int i = 0; inventoryBase.inventorySlots.Count > i; i++)
            {
                var inventorySlot = inventoryBase.inventorySlots[i];

                if(inventorySlot.controllableUnit != null)
                {
                    SceneReferenceController.SR.menuController.menuControllerExploration.ShowObjectOnMap(inventorySlot.controllableUnit.transform.position, inventorySlot.gameObject);
                }
                else if(inventorySlot.destroyedSubmarine != null)
                {
                    SceneReferenceController.SR.menuController.menuControllerExploration.ShowObjectOnMap(inventorySlot.destroyedSubmarine.transform.position, inventorySlot.gameObject);
                }
                else
                {
                    // A slot holding neither a unit nor a destroyed sub is hidden on each pass.
                    inventorySlot.gameObject.SetActive(false);
                }
            }
            // One update per physics step, not per rendered frame.
            yield return new WaitForFixedUpdate();
        }
    }
}
