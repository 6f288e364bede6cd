using System;

/***
 * This is a higher level Tutorial Timeline
 * 
 * Each section has several smaller steps that typically require the player to perform tasks to progress
 * 
 * Once all tasks are done in a section, the player will move on to the next TutorialSection
 * **/

[System.Serializable]
public class TutorialSection
{
    public TutorialSectionEnum section;
    public string title;
    public Func<bool> activationFunc;

    /// <summary>
    /// The parameterless form gives a placeholder title and an activation check that always returns
    /// false, so the section never activates by itself.
    /// </summary>
    public TutorialSection()
    {
        title = "Unnamed";
        activationFunc = () => false;
    }

    public TutorialSection(TutorialSectionEnum pSection, string pTitle, Func<bool> pActivationFunc)
    {
        section = pSection;
        title = pTitle;
        activationFunc = pActivationFunc;
    }
}
