/*
 * Property row with one editor control per supported type. DisableAll hides all five controls and
 * restores the default colour and normal font, clearing header styling before a slot is refilled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModSceneInventoryItem : InventoryItem
{
    public InputField integerInputField;
    public InputField floatInputField;
    public InputField stringInputField;
    public Toggle boolToggle;
    public Dropdown dropdownInput;

    public void DisableAll()
    {
        integerInputField.gameObject.SetActive(false);
        floatInputField.gameObject.SetActive(false);
        stringInputField.gameObject.SetActive(false);
        boolToggle.gameObject.SetActive(false);
        dropdownInput.gameObject.SetActive(false);
        imagesItems[0].color = defaultColour;
        textItems[0].fontStyle = FontStyle.Normal;
    }
}
