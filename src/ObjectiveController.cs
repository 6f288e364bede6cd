using UnityEngine;

public class ObjectiveController : MonoBehaviour
{
    #region Public Variables
    [Header("General References")] public CrewManager crewManager;

    #region Objective Settings

    /// <summary>
    /// Add a number to this for the population the objective needs.
    /// </summary>
    [Header("Objective Settings")]
    public int populationGoal;

    /// <summary>
    /// Is set to true when the objective is won.
    /// </summary>
    public bool isCompletedObjective;

    /// <summary>
    /// Set to true when the objective is lost.
    /// </summary>
    public bool isFailedObjctive;

    /// <summary>
    /// This turns into true when either is reached.
    /// </summary>
    public bool isEndScreen;

    #endregion
    #endregion

    #region Public Functions
    /// <summary>
    /// Shows the win screen before the flags are set. SR must already be assigned and its
    /// menuController filled in, or the call throws and the flags stay false.
    /// </summary>
    public void ObjectiveWin()
    {
        SceneReferenceController.SR.menuController.menuControllerObjective.ActivateWinScreen();
        isCompletedObjective = true;
        isEndScreen = true;

    }
    /// <summary>
    /// Nothing stops both this and ObjectiveWin from running, so both outcome flags can end up
    /// true. isEndScreen only records that at least one ran.
    /// </summary>
    public void ObjectiveLose()
    {
        SceneReferenceController.SR.menuController.menuControllerObjective.ActivateLoseScreen();
        isFailedObjctive = true;
        isEndScreen = true;
    }
    #endregion
}
