/*
 * Holds phrase lists and colours, and rewrites text by wrapping listed phrases in rich-text tags
 * of the kind TextMesh Pro reads. Each method walks its lists in order, doing a case-insensitive
 * Replace on the growing string. Text inserted by an earlier replacement is therefore searched by
 * the later ones. Because the wrapped text is the list's own spelling, a matched phrase takes the
 * list's casing rather than the input's. ClickLinkCallback answers the link ID that SetKeyWordLink
 * inserts.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialWordsManager : ScriptableObject
{
    //You add any keyPhrases you wish to be identified by the SetKeyWordColours function

    [Header("Special Word Colours")]
    public Color buildingColour;
    public Color keyPhraseColour;
    public Color resourceColour;
    public Color fuelColour;
    public Color oxygenColour;
    public Color foodColour;
    public Color scienceColour;
    [Header("Special Word Colours")]
    public List<string> allKeyPhrases = new List<string> ();
    public List<string> allPowerRelatedPhrases = new List<string> ();
    public List<string> allResourceRelatedPhrases = new List<string> ();
    public List<string> allBuildingRelatedPhrases = new List<string> ();
    public List<string> allOxygenRelatedPhrases = new List<string> ();
    public List<string> allFoodRelatedPhrases = new List<string> ();
    public List<string> allScienceRelatedPhrases = new List<string> ();

    //Set Keyphrases to uppercase
    public string SetKeyWordUpperCase(string currentText)
    {
        //<uppercase>
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            // For example, with "power grid" in the list, "POWER Grid online" becomes
            // "<uppercase>power grid</uppercase> online".
            newText = newText.Replace(allKeyPhrases[i], "<uppercase>" + allKeyPhrases[i] + "</uppercase>", System.StringComparison.OrdinalIgnoreCase);
        }
        return newText;
    }

    //Set Keyphrases to italic
    public string SetKeyWordItalic(string currentText)
    {
        //<i>
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            newText = newText.Replace(allKeyPhrases[i], "<i>" + allKeyPhrases[i] + "</i>", System.StringComparison.OrdinalIgnoreCase);
        }
        return newText;
    }
    public string SetKeyWordSprite(string currentText)
    {
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            // The sprite tag goes in front of the phrase and needs no closing tag. Index 1 refers
            // to the sprite asset used by the text component.
            newText = newText.Replace(allKeyPhrases[i], "<sprite index=1>" + allKeyPhrases[i], System.StringComparison.OrdinalIgnoreCase);
        }
        return newText;
    }
    //Set Keyphrases to bold
    public string SetKeyWordBold(string currentText)
    {
        //<b>
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            newText = newText.Replace(allKeyPhrases[i], "<b>" + allKeyPhrases[i] + "</b>", System.StringComparison.OrdinalIgnoreCase);
        }
        return newText;
    }
    public string SetKeyWordLink(string currentText)
    {
        //<link="test">
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            // Every key phrase gets the same link ID, test, which is the only ID ClickLinkCallback
            // reacts to.
            newText = newText.Replace(allKeyPhrases[i], "<link=test>" + allKeyPhrases[i] + "</link>", System.StringComparison.OrdinalIgnoreCase);
        }
        return newText;
    }
    public string SetKeyWordUnderline(string currentText)
    {
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            newText = newText.Replace(allKeyPhrases[i], "<u>" + allKeyPhrases[i] + "</u>", System.StringComparison.OrdinalIgnoreCase);
        }
        return newText;
    }

    public string SetCustomStyle(string currentText)
    {
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            // Each style name must exist in the style sheet in use for the tag to change anything.
            // A phrase that appears in two lists ends up inside two nested style tags, with the
            // earlier list's tag innermost.
            newText = newText.Replace(allKeyPhrases[i], "<style=KeyPhrase>" + allKeyPhrases[i] + "</style>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allPowerRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allPowerRelatedPhrases[i], "<style=PowerPhrase>" + allPowerRelatedPhrases[i] + "</style>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allResourceRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allResourceRelatedPhrases[i], "<style=ResourcePhrase>" + allResourceRelatedPhrases[i] + "</style>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allOxygenRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allOxygenRelatedPhrases[i], "<style=OxyPhrase>" + allOxygenRelatedPhrases[i] + "</style>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allFoodRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allFoodRelatedPhrases[i], "<style=FooPhrase>" + allFoodRelatedPhrases[i] + "</style>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allScienceRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allScienceRelatedPhrases[i], "<style=SciPhrase>" + allScienceRelatedPhrases[i] + "</style>", System.StringComparison.OrdinalIgnoreCase);
        }

        return newText;
    }

    public string SetKeyWordColours(string currentText)
    {
        string newText = currentText;
        for (int i = 0; i < allKeyPhrases.Count; i++)
        {
            // ToHtmlStringRGB gives six hex digits and drops alpha. For example, pure red becomes
            // "<color=#FF0000>", so transparency set on these colours has no effect here.
            newText = newText.Replace(allKeyPhrases[i], "<color=#" + ColorUtility.ToHtmlStringRGB(keyPhraseColour) + ">" + allKeyPhrases[i] + "</color>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allPowerRelatedPhrases.Count; i++)
        {
            // Power-related phrases are coloured with fuelColour. Oxygen phrases are handled last
            // here, unlike in SetCustomStyle.
            newText = newText.Replace(allPowerRelatedPhrases[i], "<color=#" + ColorUtility.ToHtmlStringRGB(fuelColour) + ">" + allPowerRelatedPhrases[i] + "</color>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allResourceRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allResourceRelatedPhrases[i], "<color=#" + ColorUtility.ToHtmlStringRGB(resourceColour) + ">" + allResourceRelatedPhrases[i] + "</color>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allFoodRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allFoodRelatedPhrases[i], "<color=#" + ColorUtility.ToHtmlStringRGB(foodColour) + ">" + allFoodRelatedPhrases[i] + "</color>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allScienceRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allScienceRelatedPhrases[i], "<color=#" + ColorUtility.ToHtmlStringRGB(scienceColour) + ">" + allScienceRelatedPhrases[i] + "</color>", System.StringComparison.OrdinalIgnoreCase);
        }
        for (int i = 0; i < allOxygenRelatedPhrases.Count; i++)
        {
            newText = newText.Replace(allOxygenRelatedPhrases[i], "<color=#" + ColorUtility.ToHtmlStringRGB(oxygenColour) + ">" + allOxygenRelatedPhrases[i] + "</color>", System.StringComparison.OrdinalIgnoreCase);
        }
        return newText;
    }

    /// <summary>
    /// Only the ID test is handled, and it just writes a log line. Any other link ID does nothing.
    /// </summary>
    public void ClickLinkCallback(string linkID)
    {
        if (linkID == "test")
        {
            Debug.Log("I just clicked the test link");
        }
    }
}
