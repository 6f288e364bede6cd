/*
 * A population task that adds nothing of its own; entering and completing both defer to
 * PopulationTaskBase.
 */
using UnityEngine;

public class AddNumberOfCrewTask : PopulationTaskBase
{
    #region Crew Management

    public override void TaskEnter()
    {
        
        base.TaskEnter();
    
        
    }

    public override void TaskComplete()
    {
      
        base.TaskComplete();
        
   
       
    }
    #endregion
}
