/*
 * Builds a three-objective emergency event from the colony's current shortfalls.
 * SetUpLastDitchEvent reads resources, crew, buildings and critical-crew counts from
 * SceneReferenceController.SR. For each shortage it finds, it obtains a task object through the
 * event trigger manager from one of the serialized task fields, sets that object's goal, and
 * records the matching text key and number. If fewer than three demands are found, three
 * building-material stockpile demands are appended. The first three demands become the event's
 * objectives, and their localized lines are joined between the intro and outro text to form the
 * activation message.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization;
using System.Linq;
using UnityEngine;

public class LastDitchEvent : EventBase {
    /// <summary>
    /// Localization key for the text that opens the activation message, ahead of the three demand
    /// lines.
    /// </summary>
    [SerializeField]
    [Header("Base Event Texts")]
    [Header("Event Specific Properties")] 
    private string introText;
    [SerializeField]
    private string outroText;

    [Header("Food")]
    [SerializeField] private string foodText;
    [SerializeField] private ResourceStockpileTaskBase foodTask;
    /// <summary>
    /// Scales the food goal; the result is then raised to at least 20.
    /// </summary>
    [SerializeField] float foodGoalMultiplier = 2;

    [Header("O2")] 
    [SerializeField] private string o2Text;
    [SerializeField] private ConstructionTaskBase o2Task;
    [SerializeField] float o2GoalMultiplier = 1.2f; 
    
    [Header("Lights/Power")] 
    [SerializeField] private string lightsText;
    [SerializeField] private PowerGenModuleBuildingTask lightsTask;
    [SerializeField] float lightsGoalMultiplier = 1.2f;
    
    [SerializeField] [Header("Recreation")] 
    private string recreationText;
    [SerializeField] private RecreationModuleBuildingTask recreationTask;
    [SerializeField] float recreationGoalMultiplier = 1.1f;
    
    [Header("Living Quarters")] 
    [SerializeField] private string livingQuartersText;
    [SerializeField] private ResidentialModuleBuildingTask livingQuartersTask;
    [SerializeField] float livingQuartersGoalMultiplier = 1.2f;
    
    [SerializeField] [Header("Crew Number")] 
    private string crewNumberText;
    [SerializeField] private AddNumberOfCrewTask crewNumberTask;
    [SerializeField] float crewNumberGoalMultiplier = 1.1f;
    /// <summary>
    /// When the crew count is below this value, a population demand is generated.
    /// </summary>
    [SerializeField] private int crewNumberThresold;

    [Header("Building Materials")] 
    [SerializeField] private string buildingMaterialsConcreteText;
    [SerializeField] private ResourceStockpileTaskBase buildingMaterialsConcreteTask;
    [SerializeField] float buildingMaterialsGoalMultiplier = 1.2f;

    [SerializeField] private string buildingMaterialsSteelText;
    [SerializeField] private ResourceStockpileTaskBase buildingMaterialsSteelTask;
    [SerializeField] float buildingMaterialsGoalSteelMultiplier = 1.2f;

    [SerializeField] private string buildingMaterialsGlassText;
    [SerializeField] private ResourceStockpileTaskBase buildingMaterialsGlassTask;
    [SerializeField] float buildingMaterialsGoalGlassMultiplier = 1.2f;

    /// <summary>
    /// These three lists run in parallel: index i in each describes the same demand, so every
    /// branch must add exactly one entry to each list.
    /// </summary>
    private List<string> demandTexts = new List<string>();
    private List<EventTaskBase> demandTasks = new List<EventTaskBase>();
    private List<int> demandValuesForInjection = new List<int>();

    public void SetUpLastDitchEvent()
    {
        // Clearing first lets the method run again without the previous call's demands taking the
        // first three slots.
        demandTasks.Clear();
        demandTexts.Clear();
        demandValuesForInjection.Clear(); 
        
        ResourceController resourceController = SceneReferenceController.SR.resourceController;
        CrewManager crewManager = SceneReferenceController.SR.crewManager;
        IList<BuildingModule> buildingModules = SceneReferenceController.SR.buildingManager.buildingModules;
        CriticalCrewController criticalCrewController = SceneReferenceController.SR.criticalCrewController;
        
        
        // Recreation module count, compared further down against one block per four crew.
        List<BuildingModule> recModules = buildingModules.Where(x => x.recreationalModule != null).ToList();

        
        //Detect food shortage
        if (resourceController.TotalFood < crewManager.allCrew.Count)
        {
            // Runs only when food is below the crew count. Example: 5 crew and 3 food with
            // multiplier 2 gives (5 + 3) * 2 = 16, which the next line raises to 20.
            int quantity = (int) ((crewManager.allCrew.Count + resourceController.TotalFood) * foodGoalMultiplier);
            quantity = quantity < 20 ? 20 : quantity;
            
            // The goal is written to the object returned here, not to the serialized foodTask
            // field itself.
            ResourceStockpileTaskBase foodTaskCopy = (ResourceStockpileTaskBase) SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(foodTask);
            foodTaskCopy.stockpileAmount = quantity;
            demandTasks.Add(foodTaskCopy);
            demandTexts.Add(foodText);
            demandValuesForInjection.Add(quantity);
        }
        
        //Detect oxygen shortage
        if (criticalCrewController.NumberOfLowOxygenCrew > 0)
        {
            int numNotLowOxyModules = 0;
            int currentlyRequiredOxy = 0;

            // Adds up RequiredOxygen, truncated per module, over every non-hub module that
            // requires oxygen, and counts the oxygen generators among those modules.
            for (int i = 0; i < buildingModules.Count; i++)
            {
                if(buildingModules[i].buildingType == BuildingTypesEnum.CentralHub)
                    continue;
                
                if (buildingModules[i].requiresOxygen)
                {
                    if (buildingModules[i].buildingType == BuildingTypesEnum.OxygenGenerator)
                    {
                        numNotLowOxyModules++;
                    }

                    currentlyRequiredOxy += (int) buildingModules[i].RequiredOxygen;
                }
            }
            // Example: a total of 45 with 2 generators gives 45 / 10 - 2 = 2; the floor keeps it
            // at least 1; then 2 * 1.2 truncates to 2 generators.
            currentlyRequiredOxy = ((currentlyRequiredOxy / 10) - numNotLowOxyModules);
            currentlyRequiredOxy = currentlyRequiredOxy < 1 ? 1 : currentlyRequiredOxy;
            currentlyRequiredOxy = (int)(currentlyRequiredOxy * o2GoalMultiplier);

            ConstructionTaskBase o2TaskCopy = (ConstructionTaskBase) SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(o2Task);
            o2TaskCopy.targetNumberOfBuildings = currentlyRequiredOxy;
            demandTasks.Add(o2TaskCopy);
            demandTexts.Add(o2Text);
            demandValuesForInjection.Add(currentlyRequiredOxy);
        }

        //Detect crew shortage for living quarters demand
        if(criticalCrewController.NumberOfHomelessCrew > 0)
        {
            // Example: 10 crew gives 10 / 4 = 2, and 2 * 1.2 truncates to 2. With fewer than 4
            // crew the target is 0.
            int numOfResBlocksNeeded = crewManager.allCrew.Count / 4;
            numOfResBlocksNeeded = (int) (numOfResBlocksNeeded * livingQuartersGoalMultiplier);
            ConstructionTaskBase resBlockTask = (ConstructionTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(livingQuartersTask);
            resBlockTask.targetNumberOfBuildings = numOfResBlocksNeeded;
            // The add order differs from other branches, but one entry still goes to each list, so
            // the indices stay aligned.
            demandTexts.Add(livingQuartersText);
            demandValuesForInjection.Add(numOfResBlocksNeeded);
            demandTasks.Add(resBlockTask);
        }

        //Detect power shortage
        if (criticalCrewController.NumberOfInDarknessCrew > 0)
        {
            int currentPowerDemand = 0;
            for (int i = 0; i < buildingModules.Count; i++)
            {
                if(buildingModules[i].buildingType == BuildingTypesEnum.CentralHub)
                    continue;
                // Both the central hub and the destroyed central hub are left out of the power
                // total.
                if (buildingModules[i].requiresPower && buildingModules[i].buildingType != BuildingTypesEnum.DestroyedCentralHub)
                {
                    currentPowerDemand += (int) buildingModules[i].RequiredPower;
                }
                
            }
            
            // Integer division runs before the multiplier, and the floor of 1 is applied after it.
            // Example: a demand of 37 gives 3, and 3 * 1.2 truncates to 3.
            currentPowerDemand = (int) ((currentPowerDemand / 10) * lightsGoalMultiplier);
            currentPowerDemand = currentPowerDemand < 1 ? 1 : currentPowerDemand;

            ConstructionTaskBase lightsTaskCopy = (ConstructionTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(lightsTask);
            lightsTaskCopy.targetNumberOfBuildings = currentPowerDemand;
            demandTasks.Add(lightsTaskCopy);
            demandTexts.Add(lightsText);
            demandValuesForInjection.Add(currentPowerDemand);
        }

        //Detect crew shortage overall
        if (crewManager.allCrew.Count < crewNumberThresold)
        {
            int unoccupiedJobSpots = 0;
            for (int i = 0; i < buildingModules.Count; i++)
            {
                if (buildingModules[i].buildingType == BuildingTypesEnum.CentralHub)
                    continue;

                // Open spots per module are its building roles minus its current workplace crew.
                unoccupiedJobSpots += buildingModules[i].buildingRoles.Count - buildingModules[i].allWorkplaceCrew.Count;
            }
            unoccupiedJobSpots = (int) (unoccupiedJobSpots * crewNumberGoalMultiplier);
            PopulationTaskBase populationCopy = (PopulationTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(crewNumberTask);
            // The goal counts the current crew plus the scaled open spots, but the number shown in
            // the text is only the open spots. Example: 6 open spots * 1.1 truncates to 6; with 20
            // crew the goal is 26 and the text shows 6.
            populationCopy.populationGoal = unoccupiedJobSpots + crewManager.allCrew.Count();
            demandTasks.Add(populationCopy);
            demandTexts.Add(crewNumberText);
            demandValuesForInjection.Add(unoccupiedJobSpots);
        }

        //Detect lack of recreation
        if(recModules.Count < crewManager.allCrew.Count / 4)
        {
            //4 crew per rec block, if all are working, there should be crew active in rec modules
            int numOfRecBlocksNeeded = (crewManager.allCrew.Count / 4);
            // Example: 12 crew gives 3 blocks, and 3 * 1.1 truncates to 3.
            numOfRecBlocksNeeded = (int) (numOfRecBlocksNeeded * recreationGoalMultiplier);
            ConstructionTaskBase recBlockTask = (ConstructionTaskBase) SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(recreationTask);
            recBlockTask.targetNumberOfBuildings = numOfRecBlocksNeeded;
            demandTexts.Add(recreationText);
            demandTasks.Add(recBlockTask);
            demandValuesForInjection.Add(numOfRecBlocksNeeded);
        }
        
        
        //Random remaining tasks if less than three were generated
        if(demandTexts.Count < 3)
        {
            //Random building material demand
            //Random building material requirement
            int quantity = (int) (UnityEngine.Random.Range(25, 75) * buildingMaterialsGoalMultiplier);
            ResourceStockpileTaskBase buildingMaterialsTaskCopy = (ResourceStockpileTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(buildingMaterialsConcreteTask);
            // Adding the current stock of that resource type puts the goal above what is already
            // stockpiled. The stock is read by casting the task's resource type to an index.
            quantity += (int)resourceController.allResources[(int)buildingMaterialsTaskCopy.taskResourceType];
            buildingMaterialsTaskCopy.stockpileAmount = quantity;
            demandTexts.Add(buildingMaterialsConcreteText);
            demandTasks.Add(buildingMaterialsTaskCopy);
            demandValuesForInjection.Add(quantity);

            int quantitySteel = (int)(UnityEngine.Random.Range(25, 75) * buildingMaterialsGoalSteelMultiplier);
            ResourceStockpileTaskBase buildingMaterialsTaskCopySteel = (ResourceStockpileTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(buildingMaterialsSteelTask);
            quantitySteel += (int)resourceController.allResources[(int)buildingMaterialsTaskCopySteel.taskResourceType];
            buildingMaterialsTaskCopySteel.stockpileAmount = quantitySteel;
            demandTexts.Add(buildingMaterialsSteelText);
            demandTasks.Add(buildingMaterialsTaskCopySteel);
            demandValuesForInjection.Add(quantitySteel);

            int quantityGlass = (int)(UnityEngine.Random.Range(25, 75) * buildingMaterialsGoalGlassMultiplier);
            ResourceStockpileTaskBase buildingMaterialsTaskCopyGlass = (ResourceStockpileTaskBase)SceneReferenceController.SR.eventTriggerManager.CreateCopyScriptableObject(buildingMaterialsGlassTask);
            quantityGlass += (int)resourceController.allResources[(int)buildingMaterialsTaskCopyGlass.taskResourceType];
            buildingMaterialsTaskCopyGlass.stockpileAmount = quantityGlass;
            demandTexts.Add(buildingMaterialsGlassText);
            demandTasks.Add(buildingMaterialsTaskCopyGlass);
            demandValuesForInjection.Add(quantityGlass);
        }
        // The message body is built from text that is already localized, not from keys.
        string messageBody = LocalizationManager.Localize(introText) + "\n\n";
        //Assign demand tasks
        allObjectiveTasks.Clear();
        // Exactly three demands are used; the fallback block guarantees the lists hold at least
        // three. Demands are picked in branch order: food, oxygen, living quarters, power, crew,
        // recreation, then materials.
        for (int i = 0; i < 3; i++)
        {
            // The demand number is injected into the localized text, and the resulting string, not
            // a key, is stored as the task's description.
            demandTasks[i].shortDescriptionKey = LocalizationManager.Localize(demandTexts[i], demandValuesForInjection[i]);
            messageBody += LocalizationManager.Localize(demandTexts[i], demandValuesForInjection[i]) + "\n";
            allObjectiveTasks.Add(demandTasks[i]);
        }

        messageBody += "\n\n" + LocalizationManager.Localize(outroText);
        // The field receives the fully assembled text rather than a localization key.
        eventActivateMessage.messageBodyTextKey = messageBody;
    }

    public override bool EventSpecificConditionsMet()
    {
        // Always returns false, so this event's own condition check never reports it ready to
        // trigger.
        return false;
    }
}
