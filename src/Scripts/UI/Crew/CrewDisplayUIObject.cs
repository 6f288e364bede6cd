/*
 * Displays one crew member's portrait, name, role, status, level and skills, with buttons to add
 * the crew member to a building or remove them from it. The only behaviour is skill highlighting:
 * SetSkillHighlight recolours the parallel lists of skill texts and skill images so that at most
 * one pair uses the highlight colours.
 */
using Assets.SimpleLocalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CrewDisplayUIObject : MonoBehaviour
{
    /// <summary>
    /// Ten grade labels in ascending order, from "E" at index 0 to "A+" at index 9.
    /// </summary>
    public string[] crewSkillGrades = new string[] {"E","E+", "D", "D+", "C", "C+", "B", "B+", "A", "A+"};
    /// <summary>
    /// Five tooltip localisation keys in the order dexterity, intelligence, mental fortitude,
    /// physicality, social skill, which matches the order of the skill Text fields below.
    /// </summary>
    public string[] crewToolTipSkillLocalisationKeys = new string[] { "_DexterityToolTipText", "_IntelligenceToolTipText", "_MentalFortitudeToolTipText", "_PhysicalityToolTipText", "_SocialSkillToolTipText" };
    [Header("Event Trigger")]
    public List<EventTrigger> eventTriggers = new List<EventTrigger>();

    public Color normalTextColor;
    public Color normalImageColor;
    public Color highlightedTextColor;
    public Color highlightedImageColor;
    public List<Text> allCrewSkillTexts;
    public List<Image> allCrewSkillImages;
    public List<Text> allCrewSkillPercentageTexts;
    public List<Slider> statSliders = new List<Slider>();
    public List<Image> sliderFillImages = new List<Image>();
    public Image crewImage;
    public Text crewNameText;
    public Text roleText;
    public Text statusText;
    public Text levelText;
    public Button addToBuildingButton;
    public Button removeFromBuildingButton;
    [Header("Skill Texts")]
    public Text dexterity;
    public Text intelligence;
    public Text mentalFortitude;
    public Text physicality;
    public Text socialSkill;
    /// <summary>
    /// allCrewSkillImages is indexed with the same i as allCrewSkillTexts, so it needs at least as
    /// many entries. An index outside 0 to 5 clears every highlight. An index that passes the check
    /// but matches no entry, such as 5 with five texts, also leaves every pair normal.
    /// </summary>
    public void SetSkillHighlight(int currentSkillIndex)
    {
        if (currentSkillIndex < 0 || currentSkillIndex > 5)
        {
            for (int i = 0; i < allCrewSkillTexts.Count; i++)
            {
                allCrewSkillTexts[i].color = normalTextColor;
                allCrewSkillImages[i].color = normalImageColor;
            }
            return;

        }

        // Every pair is written on each call, so the previous highlight is cleared without the old
        // index having to be tracked.
        for (int i = 0; i < allCrewSkillTexts.Count; i++)
        {
            if (currentSkillIndex == i)
            {
                allCrewSkillTexts[i].color = highlightedTextColor;
                allCrewSkillImages[i].color = highlightedImageColor;
            }
            else
            {
                allCrewSkillTexts[i].color = normalTextColor;
                allCrewSkillImages[i].color = normalImageColor;
            }
        }
    }
}
