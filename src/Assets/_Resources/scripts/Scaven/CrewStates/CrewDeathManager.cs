/*
 * Rations crew deaths over time and carries out each death. A coroutine grants one more allowed
 * death for every maxTime one-second ticks, until maxAllowedDeaths is reached, and KillCrew uses
 * up that allowance unless the death is instant. A death moves the crew into the dead state and
 * picks its alert text key. It then shows an alert, records the crew in the crew manager's dead
 * lists and updates the population HUD, and it raises OnCrewDeath last. The timer and allowance
 * fields are saved and restored through ISaveable.
 */
using System.Collections;
using UnityEngine;


public class CrewDeathManager : MonoBehaviour, ISaveable
{
    public CrewManager crewManager;

    public bool crewDeathAvailable;

    //crew death timer.
    public int maxTime;
    /// <summary>
    /// Seconds left until the next allowed death is granted; it counts down only while
    /// currentAllowedDeaths is below maxAllowedDeaths.
    /// </summary>
    public int remainingTimeTick;
    /// <summary>
    /// Deaths that may happen now without isInstantDeath; KillCrew never leaves it below 0.
    /// </summary>
    public int currentAllowedDeaths;
    public int maxAllowedDeaths;

    /// <summary>
    /// Raised at the end of KillCrew, after the crew is in both dead lists and RemoveAllDeadCrew
    /// has run.
    /// </summary>
    public System.Action<Crew> OnCrewDeath;

    public void Start()
    {
        StartCoroutine(CheckCrewAllowedDeaths());
    }

    /// <summary>
    /// Each run waits one second and then starts a fresh copy of itself, which gives a one-second
    /// tick. Example: with maxTime 30, remainingTimeTick 1 and an allowance of 0 of 2, the tick
    /// drops to 0, resets to 30, and the allowance becomes 1.
    /// </summary>
    IEnumerator CheckCrewAllowedDeaths()
    {
        yield return new WaitForSeconds(1);

        if (currentAllowedDeaths < maxAllowedDeaths)
        {
            remainingTimeTick--;
            if (remainingTimeTick <= 0)
            {
                remainingTimeTick = maxTime;
                currentAllowedDeaths++;
            }
        }

        StartCoroutine(CheckCrewAllowedDeaths());
    }

    /// <summary>
    /// Outside god mode, a non-instant death is refused when no allowance is left; an instant death
    /// always goes ahead but still uses up allowance.
    /// </summary>
    public void KillCrew(Crew c, CrewDeathType crewDeathType, bool isInstantDeath = false, bool suppressAlert = false)
    {
        if (DeveloperMode.DM.godMode)
        {
            return;
        }

        if (currentAllowedDeaths <= 0 && !isInstantDeath)
        {
            return;
        }

        currentAllowedDeaths--;

        // An instant death at 0 allowance takes the count to -1, so it is clamped back to 0.
        if (currentAllowedDeaths <= 0)
        {
            currentAllowedDeaths = 0;
        }
       
        crewManager.crewStateManager.SetSpecificCrewState(c, crewManager.crewStateManager.crewDeadState);
        c.stateWaitTime = 4;

        // Cleared first so that a death type with no case below does not carry over a key from an
        // earlier death.
        c.crewDeathTypeLocalizationKey = "";
        
        switch (crewDeathType)
        {
            case CrewDeathType.Unknown:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedText";
                break;
            case CrewDeathType.Drowned:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedDrownedText";
                break;
            case CrewDeathType.Illness:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedIllnessText";
                break;
            case CrewDeathType.Injury:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedInjuryText";
                break;
            case CrewDeathType.Insanity:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedInsanityText";
                break;
            case CrewDeathType.Murdered:
                c.crewDeathTypeLocalizationKey = "_AlsertHasDiedMurderedText";
                break;
            case CrewDeathType.Starvation:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedFoodText";
                break;
            case CrewDeathType.Suffocation:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedOxygenText";
                break;
            case CrewDeathType.Age:
                c.crewDeathTypeLocalizationKey = "_AlertHasDiedAgeText";
                break;
            case CrewDeathType.Decision:
                c.crewDeathTypeLocalizationKey = "_AlsertHasDiedDecisionText";
                break;
            case CrewDeathType.Insomnia:
                c.crewDeathTypeLocalizationKey = "_AlsertHasDiedInsomniaText";
                break;
            case CrewDeathType.Malnourishment:
                c.crewDeathTypeLocalizationKey = "_AlsertHasDiedMalnourishmentText";
                break;
            case CrewDeathType.Pollution:
                c.crewDeathTypeLocalizationKey = "_AlsertHasDiedPollutionText";
                break;
            case CrewDeathType.Anomaly:
                c.crewDeathTypeLocalizationKey = "_AlsertHasDiedAnomalyText";
                break;
        }

        // Age deaths never show an alert, whatever the caller passed.
        if (crewDeathType == CrewDeathType.Age)
        {
            suppressAlert = true;
        }

        if (suppressAlert == false)
        {
            // Leaving for the surface goes through the same kill path but shows the crew-left
            // panel instead of a death panel.
            if (crewDeathType == CrewDeathType.ReturnToSurface)
            {
                c.crewDeathTypeLocalizationKey = "_AlsertHasDiedDecisionText";
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(c, OutcomePanels.CrewLeft);
            }
            else
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(c, OutcomePanels.CrewDeath);
            }    
        }
        
        crewManager.allDeadCrew.Add(c);
        crewManager.deadCrewToBeRemoved.Add(c);

        SceneReferenceController.SR.menuController.menuControllerHUD.populationStatUIItem.ActivateFloatingNumber(-1);
        SceneReferenceController.SR.menuController.menuControllerHUD.UpdatePopulationTexts();

        SceneReferenceController.SR.criticalCrewController.AddRecentCrewDeath(crewDeathType);
      
        // Called only after the crew has been added to both dead lists.
        crewManager.RemoveAllDeadCrew();
        
        OnCrewDeath?.Invoke(c);
    }

    public void KillAllCrew()
    {
        // Walks backward so the indices stay valid if a kill removes crew from allCrew;
        // isInstantDeath makes every kill skip the allowance check.
        for (int i = crewManager.allCrew.Count - 1; i >= 0; i--)
        {
            KillCrew(crewManager.allCrew[i], CrewDeathType.Unknown, true);
        }
    }

    #region ManageData

    public object SaveData()
    {
        return new SavableEntityData
        {
            crewDeathAvailable = this.crewDeathAvailable,
            maxTime = this.maxTime,
            remainingTimeTick = this.remainingTimeTick,
            currentAllowedDeaths = this.currentAllowedDeaths,
            maxAllowedDeaths = this.maxAllowedDeaths
        };
    }

    public void LoadData(object loadData)
    {
        // Unboxes the struct returned by SaveData; any other object type throws
        // InvalidCastException.
        SavableEntityData data = (SavableEntityData)loadData;

        crewDeathAvailable = data.crewDeathAvailable;
        maxTime = data.maxTime;
        remainingTimeTick = data.remainingTimeTick;
        currentAllowedDeaths = data.currentAllowedDeaths;
        maxAllowedDeaths = data.maxAllowedDeaths;

    }

    [System.Serializable]
    public struct SavableEntityData
    {
        public bool crewDeathAvailable;
        public int maxTime;
        public int remainingTimeTick;
        public int currentAllowedDeaths;
        public int maxAllowedDeaths;
    }
    #endregion
}
