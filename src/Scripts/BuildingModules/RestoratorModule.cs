/*
 * Attachment that, once its building has finished construction and been activated, takes the
 * habitat list from the connected building's stabiliser module and restores population in those
 * habitats. While the attachment building is fully functional, it registers itself as a population
 * restorer on each habitat's habitant and runs a coroutine. The coroutine adds productionRate to
 * each habitat's population whenever a countdown, slowed by the connected building's efficiency
 * score, runs out. The OnBuildingFullyFunctional event toggles registration and the coroutine, and
 * deactivation reverses both.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RestoratorModule : AttachmentBase, IBuildingFunctions
{
    /// <summary>
    /// Seconds left in the current production cycle. It is reset to baseProductionTime after each
    /// increase and on every non-functional tick.
    /// </summary>
    [HideInInspector]
    public float timeRemaining;
    [SerializeField]
    [Header("Replenishment")]
    private int productionRate = 1;
    public float baseProductionTime = 120;
    /// <summary>
    /// One cached wait object is reused on every loop iteration instead of allocating a new one.
    /// </summary>
    private WaitForSeconds speciesProductionDelay = new WaitForSeconds(1f);
    public List<Habitat> aoeHabitats = new List<Habitat>();
    /// <summary>
    /// Holds the running coroutine so StopCoroutine can stop that same instance.
    /// </summary>
    private IEnumerator _enumerator;
    private float timeOfLastTick;

    #region REPLENISHMENT

    public override void OnAttachmentComplete()
    {


    }

    protected override void OnAttachmentActivate()
    {
        // Activation is ignored until the attachment building has finished construction.
        if (attachmentBuildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            return;
        }

        StartCoroutine(AttachmentActivateWhenReady());
    }

    protected override void OnAttachmentDeactivate()
    {
        attachmentActive = false;
        // Calls the handler with false to unregister from every habitat and stop the coroutine
        // before unsubscribing from the event.
        OnBuildingFunctionalityChange(this, false);
        attachmentBuildingModule.OnBuildingFullyFunctional -= OnBuildingFunctionalityChange;
        if (costsAppliedToBuilding)
        {
            connectedToBuildingModule.RequiredPower -= powerRequirementIncrease;
        }
    }

    public void OnDestroyAttachmentModule()
    {

    }

    /// <summary>
    /// In case stabiliserModule actions orders differ from the assigned OnAttachmentActivate,
    /// ensure its aoeHabitats are assigned on activate.
    /// </summary>
    /// <returns></returns>
    IEnumerator AttachmentActivateWhenReady()
    {
        // Waits at most one frame, then 0.1 seconds more, for the stabiliser's list to fill. It
        // continues even if the list is still empty.
        if (connectedToBuildingModule.stabiliserModule.aoeHabitats.Count == 0)
        {
            yield return null;
        }

        if (connectedToBuildingModule.stabiliserModule.aoeHabitats.Count == 0)
        {
            yield return new WaitForSeconds(.1f);
        }

        attachmentActive = true;
        // Assigns the stabiliser's list reference, not a copy, so later changes to that list are
        // seen here.
        aoeHabitats = connectedToBuildingModule.stabiliserModule.aoeHabitats;
        // Applies the current functional state immediately, then subscribes for later changes.
        OnBuildingFunctionalityChange(this, attachmentBuildingModule.FullyFunctional);
        attachmentBuildingModule.OnBuildingFullyFunctional += OnBuildingFunctionalityChange;

        if (!costsAppliedToBuilding)
        {
            connectedToBuildingModule.RequiredPower += powerRequirementIncrease;
        }
    }

    private void OnBuildingFunctionalityChange(object sender, bool value)
    {
        RestoreInRangeHabitats(value);
    }

    /// <summary>
    /// Interfaces with Habitat's population restoration registry, which is done
    /// to fascilitate each animal species is restored independently.
    /// </summary>
    /// <param name="toggle">Restoration toggle.</param>
    private void RestoreInRangeHabitats(bool toggle)
    {
        for (int i = 0; i < aoeHabitats.Count; ++i)
        {
            if (toggle)
            {
                aoeHabitats[i].habitant.RegisterPopulationRestorer(this);
            }
            else
            {
                aoeHabitats[i].habitant.RemovePopulationRestorer(this);
            }
        }

        // If this attachment building module has been fully functional, then start the species regeneration process.
        // This instantly starts the production of the duplicates for its species in range.
        if (toggle)
        {
            _enumerator = ReplenishSpecies();
            StartCoroutine(_enumerator);
        }
        else
        {
            if (_enumerator != null)
            {
                StopCoroutine(_enumerator);
            }
        }
    }

    /// <summary>
    /// Process for replenishing species within aoe.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReplenishSpecies()
    {
        timeOfLastTick = Time.time;

        timeRemaining = baseProductionTime;

        while (true)
        {
            // Elapsed time is measured with Time.time instead of assuming the nominal one-second
            // delay.
            float deltaTime = Time.time - timeOfLastTick;
            timeOfLastTick = Time.time;

            if (connectedToBuildingModule.FullyFunctional == true && attachmentBuildingModule.FullyFunctional == true)
            {
                // Efficiency scales the countdown speed. A score of 50 gives 0.5, so a 120-second
                // cycle takes about 240 real seconds.
                float efficiency = (float)connectedToBuildingModule.buildingEfficiencyScore / 100f;
                timeRemaining -= (deltaTime * efficiency);

                // If time reaches 0, increase the population of the habitat then reset timeRemaining.
                if (timeRemaining <= 0f)
                {
                    timeRemaining = baseProductionTime;
                    IncreasePopulationOnInRangeHabitats();
                }
            }
            else
            {
                // Any tick where either building is not fully functional restarts the full cycle.
                timeRemaining = baseProductionTime;
            }

            yield return speciesProductionDelay;
        }
    }

    private void IncreasePopulationOnInRangeHabitats()
    {
        for (int i = 0; i < aoeHabitats.Count; ++i)
        {
            // Adds productionRate (default 1) to each habitat in range and refreshes the trap UI
            // after each one.
            aoeHabitats[i].habitant.Population += productionRate;
            SceneReferenceController.SR.menuController.menuControllerClickableObject.SetUpTrapUI();
        }
    }
    #endregion

    #region FRAMEWORK TEMPLATE IMPLEMENTATION

    public void OnPrePlacement()
    {

    }

    public void OnCancelPrePlacement()
    {

    }

    public void OnPlacementComplete()
    {

    }

    public void OnConstructionComplete()
    {

    }

    public void OnFunctional()
    {

    }

    public void OnNonFunctional()
    {

    }

    public void OnSelect()
    {

    }

    public void OnDeselect()
    {

    }

    public void OnDestroyBuilding()
    {

    }

    public void OnNoEnergy()
    {

    }

    public void OnNoOxygen()
    {

    }

    public void OnManualPowerToggle(bool toggle)
    {

    }

    public void OnConnectionCompleteMale(BuildingModule buildingModule)
    {

    }

    public void OnConnectionCompleteFemale(BuildingModule buildingModule)
    {

    }

    public ValidityResponse OnValidityCheck()
    {
        // Placement is always reported as valid, with an empty message.
        return new ValidityResponse(true, "");
    }
    #endregion
}
