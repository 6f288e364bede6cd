/*
 * An objective whose outcome defers entirely to the inherited ActivateOutcome, with nothing added.
 */
using UnityEngine;

public class TechTreeTierUnlockObjective : ObjectiveEventBase
{
    #region ResourceObjective

    public override void ActivateOutcome()
    {
        base.ActivateOutcome();
    }

    

   
    #endregion
}
