/*
 * Extends the UI dropdown so each created row's CustomDropdownOption is collected while the list
 * is open, and styles a row from a Bait: its amount text, rarity backgrounds and specialist-type
 * colours. The option collection lives only between CreateDropdownList and DestroyDropdownList, so
 * callers of SetOptionsStyle should use it while the list is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomDropdown : Dropdown
{
    public List<CustomDropdownOption> customDropdownOptions;
    public CustomDropdownOption selectedOption;
    protected override GameObject CreateDropdownList(GameObject template)
    {
        // Starts an empty collection before the base class builds the list, so rows from an
        // earlier opening are not kept.
        customDropdownOptions = new List<CustomDropdownOption>(0);
        return base.CreateDropdownList(template);
    }

    protected override void DestroyDropdownList(GameObject dropdownList)
    {
        customDropdownOptions.Clear();
        base.DestroyDropdownList(dropdownList);
    }

    protected override DropdownItem CreateItem(DropdownItem itemTemplate)
    {
        DropdownItem dropDownItem = base.CreateItem(itemTemplate);
        // Records the row component for each item the base class creates, in creation order.
        customDropdownOptions.Add(dropDownItem.GetComponent<CustomDropdownOption>());
        return dropDownItem;
    }

    public void SetOptionsStyle(Bait bait, CustomDropdownOption option)
    {
        // A bait in use counts itself as well: three available animals show as 4 while in use, 3
        // otherwise.
        if (bait.currentlyInUse)
        {
            option.amountText.text = (bait.availableAnimals.Count + 1).ToString();
        }
        else
        {
            option.amountText.text = bait.availableAnimals.Count.ToString();
        }

        // Rarity colours are applied only when the style palette holds at least as many colours as
        // AnimalRarity has names.
        if (UIStyle.Instance.GetColourCount() >= System.Enum.GetNames(typeof(AnimalRarity)).Length)
        {
            option.rarity_BG.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
            if (bait.rarity == AnimalRarity.Vanilla)
            {
                option.targetRarity_BG.color = option.rarity_BG.color = UIStyle.Instance.GetColour(UIColours.DAFFEA);
            }
            else
            {
                option.targetRarity_BG.color = option.rarity_BG.color = UIStyle.Instance.GetColour(UIColours.Green);
            }
            
        }

        // Name and amount backgrounds share the specialist colour; any other type leaves both
        // unchanged.
        switch (bait.genomeType)
        {
            case CrewSpecialistType.Generalist:
                option.name_BG.color = UIStyle.Instance.GetColour(UIColours.Grey);
                option.amount_BG.color = UIStyle.Instance.GetColour(UIColours.Grey);
                break;
            case CrewSpecialistType.Scientist:
                option.name_BG.color = UIStyle.Instance.GetColour(UIColours.DarkTurquoise);
                option.amount_BG.color = UIStyle.Instance.GetColour(UIColours.DarkTurquoise);
                break;
            case CrewSpecialistType.Engineer:
                option.name_BG.color = UIStyle.Instance.GetColour(UIColours.DarkBlue);
                option.amount_BG.color = UIStyle.Instance.GetColour(UIColours.DarkBlue);
                break;
            case CrewSpecialistType.Explorer:
                option.name_BG.color = UIStyle.Instance.GetColour(UIColours.DarkPurple);
                option.amount_BG.color = UIStyle.Instance.GetColour(UIColours.DarkPurple);
                break;
            default:
                break;
        }



    }
}
