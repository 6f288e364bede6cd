/*
 * Holds inspector references for a prisoner slot: assignment buttons, result-chance indicators,
 * sentence choice, sentence progress, a closed-prison overlay, and a slot state index that starts
 * at -1. It has no behaviour of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrisonerUI : MonoBehaviour
{
    public GameObject Background;
    
    [Header("Crew Assigin")]
    public GameObject PrisonerAssignment;
    public GameObject AddPrisonerButton;
    public GameObject RemovePrisonerButton;
    
    [Header("Result Chance Panel")]
    public GameObject ResultChancePanel;
    public Image LeftIndicator;
    public Image RightIndicator;
    
    [Header("Sentance Decison")]
    public GameObject SentanceCrewPanel;
    public TextMeshProUGUI SentanceLengthText;
    public GameObject SentanceButton;
    
    [Header("Sentance Updates")]
    public GameObject PrisonerProgressPanel;
    public Slider SentenceCompletionSlider;
    public TextMeshProUGUI DaysLeftText;
    
    [Header("PrisonClosedPanel")]
    public Image CrewSlotClosedOverlay;
    
    public int CurrentSlotState = -1;
}
