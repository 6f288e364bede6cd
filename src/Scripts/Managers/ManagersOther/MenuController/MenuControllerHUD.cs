/*
 * Keeps the HUD stat panels in step with game state. Initialise builds the resource-to-item map,
 * subscribes to the power and oxygen grid selection events, writes starting values and starts the
 * floating-number coroutine. GameStart then adds a 2-second population refresh and a 0.5-second
 * resource refresh. Floating numbers pass through a fixed ring buffer: RequestFloatingNumber adds
 * a request or merges it with a pending one by item id, and the Process coroutine removes one
 * entry every 0.25 real seconds. Grid texts change only when the grid managers raise their
 * selection events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class MenuControllerHUD : MonoBehaviour, IInitialise
{

    public MenuController menuController;
    //Power Text Changes
    public HUDStatUIItem powerStatUIItem;
    //Oxygen Details Panel Changes
    public HUDStatUIItem oxygenStatUIItem;
    //Air quality text Changes
    public HUDStatUIItem airQualityStatUIItem;
    //Food Changes
    public HUDStatUIItem foodStatUIItem;
    //Housing Text Changes
    public HUDStatUIItem populationStatUIItem;
    //Coal Details Text Change
    public HUDStatUIItem coalStatUIItem;
    //Concrete Details Text
    public HUDStatUIItem concreteStatUIItem;
    //Iron Details Text Changes
    public HUDStatUIItem ironStatUIItem;
    //Steel Details Text Changes
    public HUDStatUIItem steelStatUIItem;
    //Quartz Glass Details Text Changes
    public HUDStatUIItem quartzGlassStatUIItem;
    //Low Tech Research Changes
    public HUDStatUIItem sciencePointsUIItem;
    //Copper Changes
    public HUDStatUIItem copperStatUIItem;
    //Lead Changes
    public HUDStatUIItem leadStatUIItem;
    //Aluminium Changes
    public HUDStatUIItem aluminiumStatUIItem;
    //Oil Changes
    public HUDStatUIItem oilStatUIItem;
    //Uranium Changes
    public HUDStatUIItem uraniumStatUIItem;
    //Ammo Changes
    public HUDStatUIItem ammoStatUIItem;
    public HUDStatUIItem generalistsStatUIItem;
    public HUDStatUIItem scientistStatUIItem;
    public HUDStatUIItem engineerStatUIItem;
    public HUDStatUIItem explorerStatItem;
    public HUDStatUIItem genomeStatItem;

    /// <summary>
    /// These exploration items are second copies of food, coal, oil and uranium; only Initialise
    /// and UpdatePopulationTexts fill them, not the resource dictionary.
    /// </summary>
    [Header("Exploration HUD Stat Instances")]
    [SerializeField]
    private HUDStatUIItem foodStatExplorationUIItem;
    [SerializeField]
    private HUDStatUIItem coalStatExplorationUIItem;
    [SerializeField]
    private HUDStatUIItem oilStatExplorationUIItem;
    [SerializeField]
    private HUDStatUIItem uraniumStatExplorationUIItem;


    /// <summary>
    /// Searched by id whenever a queued floating number is shown or updated, so each id passed to
    /// RequestFloatingNumber needs an item here with that id.
    /// </summary>
    public List<HUDStatUIItem> allStatUIItem = new List<HUDStatUIItem>();


    /// <summary>
    /// Filled by ConstructResourceUIDictionary; TrackResourceAmounts walks it to refresh every
    /// mapped item.
    /// </summary>
    private Dictionary<ResourceType, HUDStatUIItem> resourceTypeToUIItem = new Dictionary<ResourceType, HUDStatUIItem>();

    #region Event Queue Properties
    
    /// <summary>
    /// One queued floating number: id selects the HUDStatUIItem in allStatUIItem, and amount is the
    /// running total to show.
    /// </summary>
    public struct floatingNumber
    {
        public int id;
        public int amount;
    };
    
    #endregion

    #region Event Queue Properties
    [Header("Event Queue Properties")]
    const int MAXPendingRequests = 16;
    /// <summary>
    /// Ring buffer: entries from head up to, but not including, tail are pending, and head == tail
    /// means empty. One slot always stays free, so at most 15 of the 16 slots hold requests.
    /// </summary>
    private floatingNumber[] pendingRequests = new floatingNumber[MAXPendingRequests];
    int head = 0;
    int tail = 0;
    /// <summary>
    /// Real-time delay between removals, so at most one floating number appears every 0.25 seconds.
    /// </summary>
    float bufferTimer = 0.25f;
   
    #endregion




    //Updates the Numbers on the screen with a buffer to smooth the update
    private IEnumerator Process(float waitTime)
    {
        // The realtime wait keeps the queue draining even when Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(waitTime);
        ProcessRequests();
        // Restarts itself instead of looping, so the chain goes on for as long as Unity keeps
        // running this object's coroutines.
        StartCoroutine(Process(bufferTimer));
    }

    /// <summary>
    /// Shows the oldest pending entry, then moves head forward by one with wraparound; returns at
    /// once when the queue is empty.
    /// </summary>
    public void ProcessRequests()
    {
        if (head == tail)
        {
            return;
        }

        allStatUIItem.FirstOrDefault(x => x.id == pendingRequests[head].id).ActivateFloatingNumber(pendingRequests[head].amount);
        
        head = (head + 1) % MAXPendingRequests;
    }

    public void RequestFloatingNumber(int id, int amount)
    {

        // Queue full: with head 0 and tail 15, (15 + 1) % 16 is 0, so the request is dropped and
        // the oldest entry is kept.
        if ((tail + 1) % MAXPendingRequests == head)
        {
            return;
        }
        // Scans the pending entries for the same id, so repeated changes to one stat merge into
        // one floating number. For example, +5 and then -2 for one id leave a single entry of 3,
        // and UpdateFloatingNumber receives the new total.
        int i = head ;

        while (i != tail)
        {
            if (pendingRequests[i].id == id)
            {
                pendingRequests[i].amount += amount;
                allStatUIItem.FirstOrDefault(x => x.id == pendingRequests[i].id).UpdateFloatingNumber(pendingRequests[i].amount);

                return;
            }
            i = (i + 1) % MAXPendingRequests;
        }

        // No entry for this id is pending, so the request is written at tail and tail moves
        // forward with wraparound.
        pendingRequests[tail].id = id;
        pendingRequests[tail].amount = amount;
        tail = (tail + 1) % MAXPendingRequests;

    }

    /// <summary>
    /// Uses scaled WaitForSeconds, so unlike the queue this refresh stops while Time.timeScale is
    /// zero. It has nothing to iterate until Initialise fills the dictionary.
    /// </summary>
    private IEnumerator TrackResourceAmounts()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);

            foreach (var pair in resourceTypeToUIItem)
            {
                ResourceType resourceType = pair.Key;
                HUDStatUIItem uiItem = pair.Value;
                int resourceAmount = GetResourceAmount(resourceType);
                uiItem.SetText(resourceAmount, resourceType);
            }
        }
    }

    private void ConstructResourceUIDictionary()
    {
        resourceTypeToUIItem.Add(ResourceType.Coal, coalStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Oil, oilStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Steel, steelStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Iron, ironStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Concrete, concreteStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.QuartzGlass, quartzGlassStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Copper, copperStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Aluminium, aluminiumStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Lead, leadStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Ammo, ammoStatUIItem);
        resourceTypeToUIItem.Add(ResourceType.Uranium, uraniumStatUIItem);
    }

    private int GetResourceAmount(ResourceType resourceType)
    {
        // Casts the enum value straight to an index into allResources, so the order of
        // ResourceType must match the order of that array.
        int index = (int)resourceType;
        return (int)SceneReferenceController.SR.resourceController.allResources[index];
    }

    /// <summary>
    /// Must run only once per instance, because on a second call Dictionary.Add throws on keys
    /// already present. Passing null to both grid handlers shows "--" until a selection event
    /// arrives.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        ConstructResourceUIDictionary();
        SceneReferenceController.SR.powerGridManager.NewSelectedPowerGridEventHandler += UpdatePowerText;
        SceneReferenceController.SR.oxygenGridManager.NewSelectedOxygenGridEventHandler += UpdateOxygenText;

        populationStatUIItem.statText.text = SceneReferenceController.SR.crewManager.allCrew.Count.ToString();
        UpdatePowerText(this, null);
        UpdateOxygenText(this, null);

        // Starting values come from fixed positions in allResources. For items in
        // resourceTypeToUIItem, TrackResourceAmounts later overwrites them through the index taken
        // from the enum.
        foodStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[1].ToString();
        coalStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[3].ToString();
        concreteStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[2].ToString();
        ironStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[12].ToString();
        quartzGlassStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[8].ToString();
        steelStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[15].ToString();
        sciencePointsUIItem.statText.text = SceneReferenceController.SR.techTreeController.TotalResearchData.ToString();

        copperStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[10].ToString();
        aluminiumStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[11].ToString();
        leadStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[13].ToString();
        oilStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[17].ToString();
        uraniumStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[9].ToString();
        genomeStatItem.statText.text = SceneReferenceController.SR.menuController.menuControllerCloning.GetCategoryCount(CrewSpecialistType.Any).ToString();
        foodStatExplorationUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[1].ToString();
        coalStatExplorationUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[3].ToString();
        oilStatExplorationUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[17].ToString();
        uraniumStatExplorationUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[9].ToString();
        ammoStatUIItem.statText.text = SceneReferenceController.SR.resourceController.allResources[21].ToString();
        StartCoroutine(Process(bufferTimer));
    }

    /// <summary>
    /// UpdatePopulationTexts runs at once and then every 2 seconds. InvokeRepeating calls it by its
    /// name as a string, so renaming that method stops the refresh without any compile error.
    /// </summary>
    public void GameStart()
    {
        //CalculateAverageCrewOxygen has been moved inside UpdatePopulationTexts
        InvokeRepeating("UpdatePopulationTexts", 0f, 2f);
        StartCoroutine(TrackResourceAmounts());
    }

    public void UpdatePopulationTexts()
    {
        // Recalculates the crew oxygen average every 2 seconds, on the same timing as these texts.
        SceneReferenceController.SR.crewManager.CalculateAverageCrewOxygen();

        int crewMemberNoRole = 0;
        for (int i = 0; i < SceneReferenceController.SR.crewManager.allCrew.Count; i++)
        {
            if (SceneReferenceController.SR.crewManager.allCrew[i].crewWorkplaceRole == null)
            {
                crewMemberNoRole++;
            }
        }


        populationStatUIItem.SetText(SceneReferenceController.SR.crewManager.allCrew.Count);
        // Food shows TotalFoodCount rather than a single allResources entry and passes
        // ResourceType.LowQualityFood as its type.
        foodStatUIItem.SetText(SceneReferenceController.SR.resourceController.TotalFoodCount(), ResourceType.LowQualityFood);
        sciencePointsUIItem.statText.text = SceneReferenceController.SR.techTreeController.TotalResearchData.ToString();
        genomeStatItem.statText.text = SceneReferenceController.SR.menuController.menuControllerCloning.GetCategoryCount(CrewSpecialistType.Any).ToString();
        foodStatExplorationUIItem.SetText(SceneReferenceController.SR.resourceController.TotalFoodCount(), ResourceType.LowQualityFood);
        coalStatExplorationUIItem.SetText((int)SceneReferenceController.SR.resourceController.allResources[3], ResourceType.Coal);
        oilStatExplorationUIItem.SetText((int)SceneReferenceController.SR.resourceController.allResources[17], ResourceType.Oil);
        uraniumStatExplorationUIItem.SetText((int)SceneReferenceController.SR.resourceController.allResources[9], ResourceType.Uranium);
    }

    /// <summary>
    /// Handles the power grid selection event. The balance is output minus demand, truncated toward
    /// zero, so 12.7 - 5.2 = 7.5 shows 7. With no grid selected it shows "--".
    /// </summary>
    public void UpdatePowerText(object o, PowerGrid newGrid)
    {
        if (newGrid != null)
        {
            int powerBalance = (int)(newGrid.totalGridPowerOutput - newGrid.totalGridPowerDemand);

            if (SceneReferenceController.SR.powerGridManager.allPowerGrids.Count > 1)
            {
                // With more than one grid, the last character of the grid name goes before the
                // balance: a grid named "Grid 2" with a balance of 7 shows "2|7".
                powerStatUIItem.SetText(powerBalance, true, $"{newGrid.powerGridName.Substring(newGrid.powerGridName.Length - 1)}|{powerBalance}");
            }
            else
            {
                powerStatUIItem.SetText(powerBalance, true, $"{powerBalance}");
            }
        }
        else
        {
            powerStatUIItem.SetText(0, true, $"--");
        }
    }

    /// <summary>
    /// Follows the same scheme as UpdatePowerText for oxygen, with integer balances, and also sets
    /// air quality from the same grid.
    /// </summary>
    public void UpdateOxygenText(object o, OxygenGrid newGrid)
    {
        if (newGrid != null)
        {
            bool multipleGrids = SceneReferenceController.SR.oxygenGridManager.allOxygenGrids.Count > 1;
            int oxygenBalance = newGrid.totalOxygenOutput - newGrid.totalOxygenDemand;

            if (multipleGrids)
            {
                oxygenStatUIItem.SetText(oxygenBalance, true, $"{newGrid.OxygenGridName.Substring(newGrid.OxygenGridName.Length - 1)}|{oxygenBalance}");
            }
            else
            {
                oxygenStatUIItem.SetText(oxygenBalance, true, $"{oxygenBalance}");
            }

            int airQualityBalance = newGrid.AirQualityDisplayValue;
            // Air quality is shown as a percentage, with no grid-name prefix whatever the grid
            // count.
            airQualityStatUIItem.SetText(newValue: airQualityBalance, false, newText: $"{airQualityBalance}%");
        }
        else
        {
            // With no grid selected, both the oxygen and air quality items show "--".
            oxygenStatUIItem.SetText(0, true, $"--");
            airQualityStatUIItem.SetText(0, false, $"--");
        }
    }
}
