/*
 * Every 2.5 real-time seconds, recomputes how much oxygen each built module receives from the
 * working generators and publishes totals for the oxygen lens and alerts. UpdateOxygenSystem
 * collects generators and finished oxygen-consuming modules from BuildingManager. For each
 * generator it walks the connected network of tunnels and adjacent buildings with two mutually
 * recursive searches. Those searches share the buildingsRequiringOxygen list and the visited-ID
 * dictionary. The collected modules are then fed oxygen in build order, results are committed to
 * CurrentOxygen, grid air quality is copied onto modules, and events and the low-oxygen alert
 * follow. Initialise must be called to start the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.SimpleLocalization;
using System.Linq;

/// <summary>
/// Working state per pass: TempOxygen on modules builds up across all generators within one pass
/// and is copied to CurrentOxygen only after every generator has pushed.
/// </summary>
public class OxygenManager : MonoBehaviour, IInitialise
{
    public BuildingManager buildingManager;

    public GameObject oxygenLineParentGameObject;

	public float oxygenIncreaseAmount;

	public float oxygenDecreaseAmount;

	public float totalRequiredOxygen;

	/// <summary>
	/// Sum of the consumers' CurrentOxygen as left by the previous pass, each truncated to int
	/// before adding, because it is read before this pass commits new values.
	/// </summary>
	public int totalUsedOxgen;

    private int totalOxygenOutput;
	public int TotalOxygenOutput
	{
		get { return totalOxygenOutput; }
		// Raises OxygenOutputEventHandler only when the value actually changes; assigning the same
		// total does nothing.
		set 
		{ 
			if (value == totalOxygenOutput)
			{
				return;
			}
			totalOxygenOutput = value;
            OxygenOutputEventHandler?.Invoke(this, new EventInfo() { valueFloat = totalOxygenOutput, valueInt = totalOxygenOutput });
		}
	}

	[Header("Oxygen Generators")]
	public List<BuildingModule> allBuildingModules = new List<BuildingModule>();
	public List<BuildingModule> oxygenGenModules = new List<BuildingModule>();
	private List<BuildingModule> oxygenGenerators = new List<BuildingModule>(0);
    private List<BuildingModule> buildingModules = new List<BuildingModule>(0);
    /// <summary>
    /// Shared by the recursive searches for the generator being processed and cleared at the start
    /// of each generator, so one generator's list never mixes in another's buildings.
    /// </summary>
    private List<BuildingModule> buildingsRequiringOxygen = new List<BuildingModule>();
    /// <summary>
    /// Visited set keyed by Unity instance ID; building and tunnel components share it, which works
    /// because instance IDs are unique per object. Only key presence matters; the bool value is
    /// never read.
    /// </summary>
    private Dictionary<int, bool> searchedBuildingIDs = new Dictionary<int, bool>();
    /// <summary>
    /// Cached so the coroutine does not allocate a new wait object each tick; it counts real time,
    /// so updates continue while Time.timeScale is 0.
    /// </summary>
    private readonly WaitForSecondsRealtime updateOxygenDelay = new WaitForSecondsRealtime(2.5f);

    [Header("Oxygen Quality Thresholds")]
	public int UnsafeLowerThreshold1;
	public int SafeThreshold1;

    public enum AirQualityThresholds
    {
        Safe,
        Unsafe,
        Dangerous,
        /// <summary>
        /// Good has the same underlying value as Safe, so a comparison against either matches the
        /// same cases.
        /// </summary>
        Good = Safe,
    }

    [Header("Lens Related")]
    public int oxygenatedBuildings;
    public int unoxygenatedBuildings;
    public int buildingsWithUnsafeAir;
    public int buildingsWithDangerousAir;

    public event System.EventHandler<EventInfo> OxygenOutputEventHandler;
    public event System.EventHandler<int> OxygenGridUnsafeAirQualityEventHandler;
    public event System.EventHandler<int> OxygenGridDangerousAirQualityEventHandler;

    /// <summary>
    /// Stays true while the OxygenCheck cooldown coroutine runs, which limits the low-oxygen alert
    /// to one per cooldown.
    /// </summary>
    bool oxygenAlertTriggered = false;

    public void Initialise(bool isLoaded)
    {
        // isLoaded is not used; each call starts another independent update loop.
        StartCoroutine(DelayedUpdateOxygenSystem());
    }

    public void loadTest (object o)
    {
        // The explicit cast throws InvalidCastException if o is not an EventHandler<EventInfo>.
        OxygenOutputEventHandler += (System.EventHandler<EventInfo>) o;
    }

	public IEnumerator DelayedUpdateOxygenSystem()
	{
		// The first update comes one delay after start, not immediately; the loop never exits on
		// its own and stops only with the coroutine, such as when the GameObject is deactivated or
		// destroyed.
		yield return updateOxygenDelay;
		while (true)
		{
			UpdateOxygenSystem();
			yield return updateOxygenDelay;
		}
	}

	public void UpdateOxygenSystem ()
	{
		oxygenGenerators.Clear();
		buildingModules.Clear();
        totalRequiredOxygen = 0;

		// Generators only need FullyFunctional, while consumers need ConstructionComplete and no
		// generator module, so a module never lands in both lists.
		for (int i = 0; i < buildingManager.buildingModules.Count; i++)
		{
			if (buildingManager.buildingModules[i].oxygenGeneratorModule != null && buildingManager.buildingModules[i].FullyFunctional)
			{
				oxygenGenerators.Add(buildingManager.buildingModules[i]);
			}
			if (buildingManager.buildingModules[i].oxygenGeneratorModule == null && buildingManager.buildingModules[i].requiresOxygen
				&& buildingManager.buildingModules[i].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
			{
				buildingModules.Add(buildingManager.buildingModules[i]);
			}
		}

		totalRequiredOxygen = 0;
		int tempTotalOxygen = 0;
		totalUsedOxgen = 0;

        for (int i = 0; i < buildingModules.Count(); i++)
        {
			// Powered-down modules and the destroyed hub stay in the list and are still reset
			// below, but they add nothing to the demand total.
			if (!buildingModules[i].buildingManuallyPoweredDown && buildingModules[i].buildingType != BuildingTypesEnum.DestroyedCentralHub)
			{
				totalRequiredOxygen += buildingModules[i].RequiredOxygen;
			}
			buildingModules[i].oxygenSupplyFloat = 0;
			buildingModules[i].TempOxygen = 0;
			// Read before this pass commits new values, so it reflects the previous pass.
			totalUsedOxgen += (int)buildingModules[i].CurrentOxygen;
        }
        // Tunnel modules are reset too, because CheckConnectedTunnelForBuildings stamps them with
        // the generator's push amount.
        for (int i = 0; i < buildingManager.tunnels.Count(); i++)
        {
            buildingManager.tunnels[i].buildingModule.oxygenSupplyFloat = 0;
            buildingManager.tunnels[i].buildingModule.TempOxygen = 0;
        }

		// Loop through oxygen generator building modules.
		// We start from a generator as we can calculate the push amount for each connected building or tunnel from the oxygen output of this generator.
		for (int i = 0; i < oxygenGenerators.Count; i++)
		{
			BuildingModule oxygenGenBM = oxygenGenerators[i];
            int buildingID = oxygenGenBM.GetInstanceID();

            // Output is derived from the efficiency score on every pass. The generator keeps
            // min(output, its own requirement) as its own CurrentOxygen, but the full output is
            // still pushed to others.
            oxygenGenBM.oxygenGeneratorModule.currentOxygenOutput = oxygenGenBM.oxygenGeneratorModule.CalculateOxygenOutputFromScore(oxygenGenBM.buildingEfficiencyScore);
            oxygenGenBM.oxygenSupplyFloat = oxygenGenBM.oxygenGeneratorModule.currentOxygenOutput;
            if (oxygenGenBM.CurrentOxygen != Mathf.Min(oxygenGenBM.oxygenSupplyFloat, oxygenGenBM.RequiredOxygen))
            {
                oxygenGenBM.CurrentOxygen = Mathf.Min(oxygenGenBM.oxygenSupplyFloat, oxygenGenBM.RequiredOxygen);
            }

            float pushAmount = oxygenGenBM.oxygenSupplyFloat;

			// The running sum is assigned after each generator, so listeners can receive partial
			// totals during one pass, e.g. 5 and then 12 for generators producing 5 and 7.
			tempTotalOxygen += oxygenGenBM.oxygenGeneratorModule.currentOxygenOutput;
			TotalOxygenOutput = tempTotalOxygen;
            
            float remainingPushAmount = 0;

            buildingsRequiringOxygen.Clear();
            searchedBuildingIDs.Clear();
            // The generator is marked visited so the searches cannot loop back and list it.
            searchedBuildingIDs.TryAdd(buildingID, true);

			// We call a custom recursive function to push oxygen to building modules via tunnel modules.
			// We store a list of buildings that should receive oxygen from this generator due to being in range of a connected tunnel.
            for (int t = 0; t < oxygenGenBM.connectedTunnels.Count(); t++)
            {
                CheckConnectedTunnelForBuildings(oxygenGenBM.connectedTunnels[t], pushAmount, searchedBuildingIDs);
            }

			// We then get additional adjacent buildings that should receive oxygen and recursively search their connected tunnels to see if any additional buildings should be
			// added to the pushlist. This means buildings loop from roof to ground and ground to roof if they are connected via tunnels.
			for (int b = 0; b < oxygenGenBM.connectedAdjacentBuildings.Count; b++)
            {
                // The visited set is reset for each adjacent building, so a building reachable by
                // several paths can be listed more than once; PushOxygenToBuildings skips a repeat
                // once its TempOxygen reaches RequiredOxygen.
                searchedBuildingIDs.Clear();
                searchedBuildingIDs.TryAdd(buildingID, true);
                // The generator's own adjacent buildings are listed without a visited check or a
                // construction-stage check.
                buildingsRequiringOxygen.Add(oxygenGenBM.connectedAdjacentBuildings[b]);
                CheckConnectedBuildingForTunnels(oxygenGenBM.connectedAdjacentBuildings[b], pushAmount, searchedBuildingIDs);
			}
			// We sort the buildings collected for pushing oxygen using their builtOrderID to determine priority.
            buildingsRequiringOxygen.Sort((x, y) => x.builtOrderID.CompareTo(y.builtOrderID));

			// Oxygen is actually pushed via this function.
            remainingPushAmount = PushOxygenToBuildings(buildingsRequiringOxygen, pushAmount);

			// The amount pushed is subtracted from the total pushable amount.
            pushAmount -= remainingPushAmount;

			// Finally we store the remaining oxygen on the generator module.
            oxygenGenBM.oxygenGeneratorModule.oxygenRemaining = Mathf.Max(0, pushAmount);
        }
        // Set again after the loop; with no generators this sets the total to 0.
        TotalOxygenOutput = tempTotalOxygen;

        for (int i = 0; i < buildingModules.Count(); i++)
        {
            if (buildingModules[i].oxygenGeneratorModule == null)
            {
                // Commits the pass: a consumer that no generator reached keeps TempOxygen 0 and so
                // ends with CurrentOxygen 0.
                buildingModules[i].CurrentOxygen = buildingModules[i].TempOxygen;
            }
        }

		// We then calculate the air quality of all connected buildings using oxygen grids.
        CalculateBuildingAirQuality();

        // Finally we invoke events with information to be sent to Oxygen Lens UI Elements.
        OxygenOutputEventHandler?.Invoke(this, new EventInfo() { valueFloat = totalOxygenOutput, valueInt = totalOxygenOutput });
        // Both counts are numbers of grids, not buildings, in each air-quality band, cast from
        // float.
        OxygenGridUnsafeAirQualityEventHandler?.Invoke(this, (int)GetCountForOxygenGridAirQuality(AirQualityThresholds.Unsafe));
        OxygenGridDangerousAirQualityEventHandler?.Invoke(this, (int)GetCountForOxygenGridAirQuality(AirQualityThresholds.Dangerous));

        // Runs last so the alert sees this pass's output and demand.
        CheckOxygenCount();
    }

    /// <summary>
    /// This is called when searching for a building module connected though a tunnel module, recursively searches the tunnel and connected buildings.
    /// </summary>
    void CheckConnectedTunnelForBuildings(TunnelModule tunnelModule, float pushAmount, Dictionary<int, bool> searchedBuildingIDs)
    {
        // Records the push amount on the tunnel's own module; this deducts nothing from the
        // generator.
        tunnelModule.buildingModule.oxygenSupplyFloat = pushAmount;
        // Marked on entry so recursion through connected tunnels cannot revisit this tunnel.
        searchedBuildingIDs.TryAdd(tunnelModule.GetInstanceID(), true);

        // Iterates backwards so that removing a destroyed (null) entry with RemoveAt does not skip
        // the next element.
        for (int i = tunnelModule.connectedBuildingModules.Count() - 1; i >= 0; i--)
        {
            if (tunnelModule.connectedBuildingModules[i] == null)
            {
                tunnelModule.connectedBuildingModules.RemoveAt(i);
                continue;
            }
            int buildingID = tunnelModule.connectedBuildingModules[i].GetInstanceID();
            if (SearchBuildingComp(searchedBuildingIDs, buildingID))
            {
                continue;
            }

			// First we search building modules for any connected building modules.
            if (tunnelModule.connectedBuildingModules[i].BuildingStage == BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                searchedBuildingIDs.TryAdd(buildingID, true);
                buildingsRequiringOxygen.Add(tunnelModule.connectedBuildingModules[i]);
                CheckConnectedBuildingForTunnels(tunnelModule.connectedBuildingModules[i], pushAmount, searchedBuildingIDs);
            }
        }

		// We then search any connected tunnels, repeating the CheckConnectedTunnel method until all connected tunnels are searched.
        searchedBuildingIDs.TryAdd(tunnelModule.GetInstanceID(), true);
        // Recursion depth grows with the length of the tunnel chain.
        for (int i = 0; i < tunnelModule.connectedTunnelModules.Count; i++)
		{
			TunnelModule connectedTunnelModule = tunnelModule.connectedTunnelModules[i];
			int tunnelID = connectedTunnelModule.GetInstanceID();
			// The braces after continue form a plain block that runs only for unvisited tunnels.
			if (SearchBuildingComp(searchedBuildingIDs, tunnelID)) { continue; }
            {
                CheckConnectedTunnelForBuildings(connectedTunnelModule, pushAmount, searchedBuildingIDs);
            }
		}
    }

    /// <summary>
    /// We use the dictionary to check against building component value types as they can't be null once destroyed.
    /// </summary>
    void CheckConnectedBuildingForTunnels(BuildingModule buildingModule, float pushAmount, Dictionary<int, bool> searchedBuildingIDs)
    {
		// We first search any connected tunnels, repeating the CheckConnectedTunnel method until all connected tunnels are searched.
        for (int i = 0; i < buildingModule.connectedTunnels.Count(); i++)
        {
            // Tunnels are marked here before recursing and again on entry to
            // CheckConnectedTunnelForBuildings; TryAdd makes the second mark harmless.
            int tunnelID = buildingModule.connectedTunnels[i].GetInstanceID();
            if (SearchBuildingComp(searchedBuildingIDs, tunnelID))
            {
					continue;
            }
			searchedBuildingIDs.TryAdd(tunnelID, true);
			CheckConnectedTunnelForBuildings(buildingModule.connectedTunnels[i], pushAmount, searchedBuildingIDs);
        }

        // Then we check any adjacent building modules. Adjacent modules are those which are in direct contact with a building module and therefore have adjoining air.
        for (int i = buildingModule.connectedAdjacentBuildings.Count - 1; i >= 0; i--)
        {
            if (buildingModule.connectedAdjacentBuildings[i] == null)
            {
                buildingModule.connectedAdjacentBuildings.RemoveAt(i);
                continue;
            }
            int buildingID = buildingModule.connectedAdjacentBuildings[i].GetInstanceID();
            if (SearchBuildingComp(searchedBuildingIDs, buildingID))
            {
                continue;
            }

            searchedBuildingIDs.TryAdd(buildingID, true);
            buildingsRequiringOxygen.Add(buildingModule.connectedAdjacentBuildings[i]);
            CheckConnectedBuildingForTunnels(buildingModule.connectedAdjacentBuildings[i], pushAmount, searchedBuildingIDs);
        }
    }

    /// <summary>
    /// Recounts the lens figures over all BuildingManager modules that require oxygen, excluding
    /// the destroyed hub; a module with CurrentOxygen at or above RequiredOxygen counts as
    /// oxygenated, the rest as unoxygenated.
    /// </summary>
    public void UpdateOxygenLensRelatedInformation()
    {
        buildingsWithUnsafeAir = 0;
        buildingsWithDangerousAir = 0;
        List<BuildingModule> oxygenatedBuildingModules = SceneReferenceController.SR.buildingManager.buildingModules
            .Where(x => x.requiresOxygen && x.CurrentOxygen >= x.RequiredOxygen
			&& x.buildingType != BuildingTypesEnum.DestroyedCentralHub)
            .ToList();
        oxygenatedBuildings = oxygenatedBuildingModules.Count;
        unoxygenatedBuildings = SceneReferenceController.SR.buildingManager.buildingModules
            .Where(x => x.requiresOxygen && x.CurrentOxygen < x.RequiredOxygen
			&& x.buildingType != BuildingTypesEnum.DestroyedCentralHub)
            .ToList().Count;

        // Only oxygenated modules are classified, so an unoxygenated module with poor air adds to
        // neither air counter.
        for (int i = 0; i < oxygenatedBuildingModules.Count; i++)
        {
            switch (CalculateAirQualityThreshold(oxygenatedBuildingModules[i].CurrentAirQuality))
            {
                case AirQualityThresholds.Unsafe:
                    buildingsWithUnsafeAir++;
                    break;
                case AirQualityThresholds.Dangerous:
                    buildingsWithDangerousAir++;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Serves modules in list order, all or nothing, and returns the total delivered. Example
    /// starting from zero supply, with 10 to push and needs of 4, 8 and 3: the first takes 4
    /// leaving 6; the second needs 8, so it gets nothing and its supply is reset; the third takes
    /// 3. The method returns 7.
    /// </summary>
    float PushOxygenToBuildings(List<BuildingModule> buildingModules, float pushAmount)
    {
		float remainingPushAmount = 0;
        for (int i = 0; i < buildingModules.Count(); i++)
        {
			// Skips inactive modules and modules already filled, possibly by an earlier generator
			// in this pass.
			if (!buildingModules[i].BuildingActivityToggle || buildingModules[i].TempOxygen >= buildingModules[i].RequiredOxygen) { continue; }

			buildingModules[i].oxygenSupplyFloat += Mathf.Max(0, pushAmount);
			if (buildingModules[i].oxygenSupplyFloat >= buildingModules[i].RequiredOxygen)
			{
				buildingModules[i].TempOxygen = buildingModules[i].RequiredOxygen;
				pushAmount -= buildingModules[i].TempOxygen;
				remainingPushAmount += buildingModules[i].TempOxygen;
			}
			else
			{
				buildingModules[i].oxygenSupplyFloat = 0;
			}
            // Stops early once this generator has nothing left to push.
            if (pushAmount <= 0)
            {
                return remainingPushAmount;
            }
        }

		return remainingPushAmount;
    }

    /// <summary>
    /// Each module receives its grid's AirQuality before CalculateGridOxygenInformation runs for
    /// that grid, so if that call changes AirQuality, the modules pick up the new value on the next
    /// pass.
    /// </summary>
    void CalculateBuildingAirQuality()
    {
        for (int i = 0; i < SceneReferenceController.SR.oxygenGridManager.allOxygenGrids.Count; i++)
        {
            for (int ii = 0; ii < SceneReferenceController.SR.oxygenGridManager.allOxygenGrids[i].BuildingModules.Count; ii++)
            {
                SceneReferenceController.SR.oxygenGridManager.allOxygenGrids[i].BuildingModules[ii].CurrentAirQuality = SceneReferenceController.SR.oxygenGridManager.allOxygenGrids[i].AirQuality;
            }
            SceneReferenceController.SR.oxygenGridManager.CalculateGridOxygenInformation(SceneReferenceController.SR.oxygenGridManager.allOxygenGrids[i]);
        }
    }

    /// <summary>
    /// Counts grids, classifying each one through the scene's oxygenManager reference.
    /// </summary>
    public float GetCountForOxygenGridAirQuality(AirQualityThresholds threshold)
    {
        float count = 0;
        for (int i = 0; i < SceneReferenceController.SR.oxygenGridManager.allOxygenGrids.Count(); i++)
        {
            OxygenGrid grid = SceneReferenceController.SR.oxygenGridManager.allOxygenGrids[i];
            if (SceneReferenceController.SR.oxygenManager.CalculateAirQualityThreshold(grid.AirQuality) == threshold)
            {
                count++;
            }
        }
        return count;
    }

	/// <summary>
	/// Output minus demand, so a positive value is a surplus despite the name; demand is truncated
	/// to int, e.g. output 20 and demand 17.6 give 3.
	/// </summary>
	public float GetOxygenDeficit()
	{
		return TotalOxygenOutput - (int)totalRequiredOxygen;
	}

    public void CheckOxygenCount()
    {
        if (!SceneReferenceController.SR.gameController.isGameLoopReady)
        {
            return;
        }
        // Fires when the surplus is 3 or less, only after day 2 and only while no cooldown runs;
        // e.g. output 20 and demand 18 give 2, which triggers the alert.
        if (GetOxygenDeficit() <= 3
            && SceneReferenceController.SR.dayCycleController.CurrentNumberedDay > 2 && !oxygenAlertTriggered)
        {
            StartCoroutine(OxygenCheck(1000));
        }
    }

    /// <summary>
    /// Shows the alert at once, then holds the flag for t scaled seconds (1000 when started from
    /// CheckOxygenCount); WaitForSeconds pauses while Time.timeScale is 0.
    /// </summary>
    IEnumerator OxygenCheck(int t)
    {
        SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_LowOxygenMessageHeaderText"), OutcomePanels.Negative);
        oxygenAlertTriggered = true;
        yield return new WaitForSeconds(t);
        oxygenAlertTriggered = false;
    }

    bool SearchBuildingComp(Dictionary<int, bool> Buildings, int key)
    {
        // Membership test only; the stored bool is discarded.
        return Buildings.TryGetValue(key, out bool value);
    }

    /// <summary>
    /// Example with SafeThreshold1 70 and UnsafeLowerThreshold1 40: 75 is Safe, 50 is Unsafe and 30
    /// is Dangerous. If UnsafeLowerThreshold1 exceeds SafeThreshold1, the Unsafe band is empty.
    /// </summary>
    public AirQualityThresholds CalculateAirQualityThreshold(int airQuality)
    {
        if (airQuality >= SafeThreshold1)
        {
            return AirQualityThresholds.Safe;
        }
        else if (airQuality >= UnsafeLowerThreshold1 && airQuality < SafeThreshold1)
        {
            return AirQualityThresholds.Unsafe;
        }
        return AirQualityThresholds.Dangerous;
    }
}
