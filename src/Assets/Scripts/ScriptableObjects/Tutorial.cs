/*
 * Data for tutorials. A Tutorial asset wraps one TutorialPromptInformation, which holds the header
 * and description localisation keys, a completion flag and an ordered list of steps. Each step
 * pairs a list of media with a description key.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class Tutorial : ScriptableObject
{
    public TutorialPromptInformation tutorialPromptInformation;
}

[System.Serializable]
public class TutorialPromptInformation
{
    /// <summary>
    /// Defaults to -1 unless an id is set in the asset.
    /// </summary>
    public int id = -1;
    public string tutorialHeaderKey;
    public string tutorialDescriptionKey;
    public bool hasTutorialCompleted;
    public List<TutorialStepInformation> tutorialSteps;

    public string strategyDescriptionLocalisationKey;
    public bool longOverviewText;
}

[System.Serializable]
public class TutorialStepInformation
{
    public List<TutorialMedia> tutorialMedia;
    public string descriptionLocalisationKey;
}
