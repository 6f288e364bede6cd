/*
 * Keeps a list of Tutorial assets together in a single ScriptableObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialSCManager : ScriptableObject
{
    public List<Tutorial> allTutorials;
}
