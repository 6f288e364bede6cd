/*
 * Builds the mod editor's property list, with one inventory slot per ModProp showing the property
 * name and an editor control chosen by the property's type. CreateInventory reuses existing slots
 * where it can and calls PopulateInventoryUIElements for each one. That method resets the slot
 * through ModSceneInventoryItem.DisableAll, enables the single matching control, and routes every
 * edit back through the ModProp's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModSceneInventory : MonoBehaviour, IInventorySharedFunctionality
{
    public InventoryBase inventoryBase;
    public TextAssetGenerator generator;

    /// <summary>
    /// Slot i is reused when more than i slots are already queued, otherwise a new slot is created.
    /// Every element must be a ModProp at runtime, or the cast in PopulateInventoryUIElements
    /// throws.
    /// </summary>
    public List<object> CreateInventory<T>(List<T> objectList)
    {
        for (int i = 0; i < objectList.Count; i++)
        {
            if(inventoryBase.queuedSlots.Count > i)
            {
                InventoryItem currentItem = inventoryBase.GetInventoryItem(i);
                PopulateInventoryUIElements(currentItem, objectList[i], i);
            }
            else
            {
                InventoryItem newItem = inventoryBase.CreateInventorySlot(objectList[i]);
                PopulateInventoryUIElements(newItem, objectList[i], i);
            }
        }
        return inventoryBase.listOfInventoryItems;
    }

    public void PopulateInventoryUIElements(InventoryItem inventoryItem, object item, int inventoryIndex)
    {
        ModSceneInventoryItem inventoryItemUI = (ModSceneInventoryItem)inventoryItem;
        //reset input fields
        inventoryItemUI.DisableAll();

        ModProp propItem = (ModProp)item;

        inventoryItemUI.textItems[0].text = propItem.propertyName+":";

        // Header rows get a black background and a bold label; when their type has no editor they
        // show only the label and log nothing.
        if(propItem.header == true)
        {
            inventoryItemUI.imagesItems[0].color = Color.black;
            inventoryItemUI.textItems[0].fontStyle = FontStyle.Bold; 
        }

        System.Type fieldType = propItem.fieldType;
        // GetTypeCode reports an enum by its underlying type, so int-based enums arrive in the
        // Int32 case and are told apart by IsEnum.
        switch (System.Type.GetTypeCode(fieldType))
        {
            case System.TypeCode.Boolean:
                inventoryItemUI.boolToggle.gameObject.SetActive(true);
                inventoryItemUI.boolToggle.isOn = (bool)propItem.propertyValue;
                // Each control's value is assigned before AddListener, so filling it in does not
                // invoke this property's callback.
                inventoryItemUI.boolToggle.onValueChanged.AddListener(( bool value) => {
                    propItem.callback(value);
                });
                break;
            case System.TypeCode.Int32:
                if (fieldType.IsEnum)
                {
                    inventoryItemUI.dropdownInput.gameObject.SetActive(true);
                    string[] enumNames = fieldType.GetEnumNames();
                    for (int i = 0; i < enumNames.Length; i++)
                    {
                        inventoryItemUI.dropdownInput.options.Add(new Dropdown.OptionData(){text = enumNames[i]});
                    }
                    // The dropdown index is set straight from the enum's integer value, which
                    // matches the option position only when the values run 0, 1, 2 with no gaps.
                    inventoryItemUI.dropdownInput.value = (int)propItem.propertyValue;
                    inventoryItemUI.dropdownInput.onValueChanged.AddListener((int value) => {
                        propItem.callback(value);
                    });
                }
                else
                {
                    inventoryItemUI.integerInputField.gameObject.SetActive(true);
                    inventoryItemUI.integerInputField.contentType = InputField.ContentType.IntegerNumber;
                    inventoryItemUI.integerInputField.text  = propItem.propertyValue.ToString();
                    inventoryItemUI.integerInputField.onValueChanged.AddListener((string value) => {
                        // Text that does not parse, such as an empty field or a lone minus sign
                        // while typing, is ignored and no callback fires.
                        if (int.TryParse(value, out int parsedInt))
                        {
                            propItem.callback(parsedInt);
                        }
                    });
                }
                break;
            case System.TypeCode.Single:
                inventoryItemUI.floatInputField.gameObject.SetActive(true);
                inventoryItemUI.floatInputField.text  = propItem.propertyValue.ToString();
                inventoryItemUI.floatInputField.onValueChanged.AddListener((string value) => {
                    // float.TryParse uses the current culture, so the accepted decimal separator
                    // follows the system locale; unparseable text is ignored.
                    if (float.TryParse(value, out float parsedFloat))
                    {
                        propItem.callback(parsedFloat);
                    }
                });
                break;
            case System.TypeCode.String:
                inventoryItemUI.stringInputField.gameObject.SetActive(true);
                inventoryItemUI.stringInputField.text  = propItem.propertyValue.ToString();
                inventoryItemUI.stringInputField.onValueChanged.AddListener((string value) => {
                    propItem.callback(value);
                });
                break;
            default:
                // Any other type, such as double or a class, gets no editor control; only
                // non-header rows log an error.
                if(propItem.header == false)
                {
                    Debug.LogError("ModSceneInventory: Can't determine FieldType: ");
                }
                break;
        }
    }
}
