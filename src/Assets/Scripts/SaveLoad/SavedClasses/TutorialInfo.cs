/*
 * Holds the advisor's tutorial state for a save. The constructor copies each value, replacing a
 * null completion dictionary with an empty one and a null step class name with an empty string, so
 * neither is null after loading.
 */
using System.Collections.Generic;

/// <summary>Saved state of the advisor's tutorial: the current section and step, what is done.</summary>
[System.Serializable]
public class TutorialInfo
{
    public TutorialSectionEnum currentTutorialSection;
    public Dictionary<TutorialSectionEnum, bool> tutorialSectionCompletion;
    /// <summary>
    /// The step is stored as a type name, which is empty when no step was active.
    /// </summary>
    public string currentTutorialStepClassName;
    public bool objective1Complete;
    public bool objective2Complete;
    public bool objective3Complete;

    public TutorialInfo(TutorialSectionEnum pCurrentTutorialSection, Dictionary<TutorialSectionEnum, bool> pTutorialSectionCompletion, string pCurrentTutorialStepClassName,
        bool pObjective1Complete, bool pObjective2Complete, bool pObjective3Complete)
    {
        currentTutorialSection = pCurrentTutorialSection;
        tutorialSectionCompletion = pTutorialSectionCompletion ?? new Dictionary<TutorialSectionEnum, bool>();
        currentTutorialStepClassName = pCurrentTutorialStepClassName ?? "";
        objective1Complete = pObjective1Complete;
        objective2Complete = pObjective2Complete;
        objective3Complete = pObjective3Complete;
    }
}
