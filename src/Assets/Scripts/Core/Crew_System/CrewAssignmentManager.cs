using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.SimpleLocalization;
using Pathfinding;
using UnityEngine;

/// <summary>
/// This class will be responsible for checking and assigning crew to buildingModules that are missing roles.
/// </summary>
public class CrewAssignmentManager : MonoBehaviour
{

    [SerializeField]
    private CrewManager crewManager;
    /// <summary>
    /// These lists are cleared and refilled every frame rather than reallocated.
    /// </summary>
    private List<Crew> avaliableCrew = new List<Crew>(100);
    List<Crew> crewToMove = new List<Crew>(100);
    List<BuildingModule> buildingModules = new List<BuildingModule>();
    List<BuildingModule> buildingsToProcess = new List<BuildingModule>();
    List<BuildingRole> rolesRequiringAssignment = new List<BuildingRole>();
    List<BuildingRole> processingQueue = new List<BuildingRole>();
    List<Crew> homelessCrew = new List<Crew>();

    public Action OnBuildingPriorityChanged;

    CrewNavigationCache navigationCache = new CrewNavigationCache();

    bool valid;

    //Initialise.
    public void Initialise(bool isLoaded)
    {
        // CollectionChanged only reports later additions, so buildings that already exist are
        // subscribed in the loop below.
        SceneReferenceController.SR.buildingManager.buildingModules.CollectionChanged += UpdateBuildingSubscriptions;
        crewManager.allCrew.CollectionChanged += UpdateCrewSubscriptions;

        for (var i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
        {
            SceneReferenceController.SR.buildingManager.buildingModules[i].OnBuildingRequestCrew += EnqueueBuilding;
            SceneReferenceController.SR.buildingManager.buildingModules[i].OnBuildingActivityToggleChange +=
                DequeueBuilding;
        }
    }

    public void BuildingPriorityChanged()
    {
        OnBuildingPriorityChanged?.Invoke();
    }

    /// <summary>
    /// Monitors the building collection CollectionChanged event.
    /// </summary>
    private void UpdateBuildingSubscriptions(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        IList newItems = args.NewItems;

        if (newItems != null)
        {
            // Subscribe to the new items
            for (int i = 0; i < newItems.Count; i++)
            {
                BuildingModule currentValue = (BuildingModule)newItems[i];
                currentValue.OnBuildingRequestCrew += EnqueueBuilding;
                currentValue.OnBuildingActivityToggleChange += DequeueBuilding;
            }
        }
    }

    /// <summary>
    /// Monitors the crew collection CollectionChanged event.
    /// </summary>
    private void UpdateCrewSubscriptions(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
    {
        IList newItems = args.NewItems;
        IList oldItems = args.OldItems;

        if (newItems != null)
        {
            // Subscribe to the new items
            for (int i = 0; i < newItems.Count; i++)
            {
                Crew currentValue = (Crew)newItems[i];
                currentValue.OnCrewBecomeUnemployed += EnqueueCrew;
                currentValue.OnCrewBecomeEmployed += DequeueCrew;
                currentValue.OnCrewUnhoused += CheckUnhousedCrew;
                currentValue.OnCrewSuffocating += CheckSuffocatingCrew;
            }
        }
        if (oldItems != null)
        {
            // Unsubscribe from the old items.
            for (int i = 0; i < oldItems.Count; i++)
            {
                Crew currentValue = (Crew)oldItems[i];
                // Taken out of the unemployed pool before its handlers are detached.
                DequeueCrew(currentValue, true);
                currentValue.OnCrewBecomeUnemployed -= EnqueueCrew;
                currentValue.OnCrewBecomeEmployed -= DequeueCrew;
                currentValue.OnCrewUnhoused -= CheckUnhousedCrew;
                currentValue.OnCrewSuffocating -= CheckSuffocatingCrew;
            }
        }
    }

    /// <summary>
    /// Checks for suffocating crew and adds warnings.
    /// </summary>
    private void CheckSuffocatingCrew(object sender, bool suffocating)
    {
        //Update critical crew count.
        SceneReferenceController.SR.criticalCrewController.UpdateCriticalCrewCountFastTrack();
    }

    /// <summary>
    /// Enqueues the crew and checks if it is unhoused.
    /// </summary>
    private void EnqueueCrew(object sender, bool employed)
    {

        Crew crew = (Crew)(sender);

        // Only crew not already pooled, not incapacitated and not locked are added. Otherwise a
        // prisoner is still sent to residential.
        if (!crewManager.allUnemployedCrew.Contains(crew) && !crew.IsCrewMemberIncapacitated && !crew.autoAssignmentLocked)
        {
            crewManager.TryAddCrewMemberToUnemployedList(crew);
            //Check if this crew is not a workplace or residential role so we can send them back to the unemployment agency.
            if (crew.workplaceBuildingModule == null && ((crew.currentBuildingModule != crew.livingQuartersBuildingModule) || crew.iCurrentState == SceneReferenceController.SR.crewManager.crewStateManager.crewMovingToBuilding))
            {
                SendCrewToResidentialBuidling(crew, crew.currentBuildingModule);
            }
        }
        else if (crew.crewPrisonRole != null)
        {
            SendCrewToResidentialBuidling(crew, crew.currentBuildingModule);
        }
        
    }

    /// <summary>
    /// Checks for an unhoused crew destination.
    /// If there isnt don't move the crew else move the crew to its destination.
    /// </summary>
    private void CheckUnhousedCrew(object sender, bool employed)
    {
        Crew crew = (Crew)(sender);
        SendCrewToResidentialBuidling(crew, crew.currentBuildingModule);
    }

    /// <summary>
    /// Removes the crew from the crew unemployment pool.
    /// </summary>
    private void DequeueCrew(object sender, bool employed)
    {
        Crew crew = (Crew)(sender);
        crewManager.allUnemployedCrew.Remove(crew);
    }

    /// <summary>
    /// Adds a building so it can be processed.
    /// </summary>
    /// <param name="sender">The class that called this function.</param>
    /// <param name="buildingModule">The building to enqueue.</param>
    private void EnqueueBuilding(object sender, BuildingModule buildingModule)
    {
        // The Contains check keeps a building from being queued twice.
        if (!buildingModules.Contains(buildingModule))
        {
            buildingModules.Add(buildingModule);
        }
    }

    /// <summary>
    /// Update building queue.
    /// </summary>
    private void Update()
    {
        ProcessBuildingQueue();
        // Runs after this frame's assignments, which filled the cache through
        // CheckCrewPathToDestintation.
        navigationCache.UpdateCache();
    }

    /// <summary>
    /// Removes a building from the process queue.
    /// </summary>
    /// <param name="sender">The class calling the function.</param>
    /// <param name="buildingModule">The building to remove.</param>
    public void DequeueBuilding(object sender, BuildingModule buildingModule)
    {
        buildingModules.Remove(buildingModule);
    }

    /// <summary>
    /// Iterate through all buildings and check crew requirement.
    /// </summary>
    private void ProcessBuildingQueue()
    {
        // An exception ends this pass and is logged. Because every list is rebuilt at the start,
        // the next frame begins from scratch.
        try
        {
            //Make sure that all the crew is on the nav mesh. If they are not move them to the centralhub.
            foreach (Crew crew in crewManager.allCrew)
            {
                // Crew on a transport submarine are exempt from the nav-mesh check.
                if (!crew.onTransportSubmarine)
                {
                    if (!crewManager.crewNavigationManager.IsCrewMemberOnNavMesh(crew))
                    {
                        crewManager.crewNavigationManager.WarpCrewToDestination(SceneReferenceController.SR.buildingManager.centralHubModule, crew);
                    }
                }
            }

            //Clear lists. Add all processable buildings to list. 
            rolesRequiringAssignment.Clear();
            buildingsToProcess.Clear();
            // Every building the manager holds is scanned, not just those enqueued. A copy is
            // iterated so changes to the manager's collection during assignment cannot break the
            // enumeration.
            buildingsToProcess.AddRange(SceneReferenceController.SR.buildingManager.buildingModules);

            //Find all homeless crew members.
            homelessCrew.Clear();
            crewManager.allCrew.Where(ref homelessCrew, (x) => (x.crewResidentialRole == null));

            //Process valid buildings and find what roles on a building are unmanned from a worker or the wrong type.

            foreach (BuildingModule building in buildingsToProcess)
            {

                if (IsValidBuilding(building))
                {
                    // Habitation buildings are only used for housing, so their roles never enter
                    // rolesRequiringAssignment.
                    if (building.habitationModule != null)
                    {
                        CheckCrewLivingQuarters(building, homelessCrew);
                    }
                    else
                    {
                        //Iterate through buildings roles and find unmanned roles.
                        for (int i = 0; i < building.buildingRoles.Count(); i++)
                        {
                            // Locked, automated and prisoner roles are never filled automatically.
                            if (!building.buildingRoles[i].autoAssignmentLocked && !building.buildingRoles[i].IsAutomated && building.buildingRoles[i].roleType != RoleType.Prisoner)
                            {
                                // A role held by the wrong specialist type also counts as needing
                                // assignment.
                                if (building.buildingRoles[i].crewMemberInRole == null || building.buildingRoles[i].specialistTypeRequired != building.buildingRoles[i].crewMemberInRole.crewSpecialistType)
                                {

                                    rolesRequiringAssignment.Add(building.buildingRoles[i]);
                                }
                            }
                        }
                    }
                }
            }

            crewManager.CheckCrewLivingQuartersIsFullyFunctional();

            // Ascending by CrewTypeRanking, then descending by BuildingPriority. With equal
            // ranking, a building of priority 3 comes before one of priority 1.
            rolesRequiringAssignment.Sort((x, y) =>
            {
                //Get building based on the crew type ranking, then sort by building priority.
                int xRole = CrewManager.CrewTypeRanking(x.specialistTypeRequired);
                int yRole = CrewManager.CrewTypeRanking(y.specialistTypeRequired);
                if (xRole != yRole)
                {
                    return xRole.CompareTo(yRole);
                }
                else
                {
                    return y.buildingModule.BuildingPriority.CompareTo(x.buildingModule.BuildingPriority);
                }
            });

            avaliableCrew.Clear();
            // The pool holds crew with no workplace who are not on a transport submarine,
            // incapacitated, imprisoned or Unemployable.
            avaliableCrew.AddRange(crewManager.allCrew.Where(x => x.workplaceBuildingModule == null && !x.onTransportSubmarine && !x.IsCrewMemberIncapacitated && x.crewPrisonRole == null && x.trait != ECATrait.Unemployable));

            // Sorted by the same ranking as the roles.
            avaliableCrew.Sort((x, y) => CrewManager.CrewTypeRanking(x.crewSpecialistType).CompareTo(CrewManager.CrewTypeRanking(y.crewSpecialistType)));
            //First sweep - Find roles requiring a specialist match
            AutoAssignCrewMatchingRole(true, true);

            //Remove any role that has had a crew placed into it
            for (int i = rolesRequiringAssignment.Count - 1; i >= 0; i--)
            {

                // After the first sweep, any role that still has an occupant is dropped, including
                // roles held by a crew of the wrong specialist type. So the second sweep only
                // fills empty roles and never displaces anyone.
                if (rolesRequiringAssignment[i].crewMemberInRole != null)
                {
                    rolesRequiringAssignment.RemoveAt(i);
                }
            }

            //Secound sweep - Just assign a crew to a role, doesn't matter about the specialist type match at this point
            //Fills any gaps left over.
            AutoAssignCrewMatchingRole(false, false);

            //Third sweep - Go through each building and if any are set to prioritised, check if the crew within that building are at a lower priority and can be moved - if so, do it!
            MoveCrewIntoHighPriorityRoles();

            rolesRequiringAssignment.Sort((x, y) =>
            {
                //Get building based on the crew type ranking, then sort by building priority.
                int xRole = CrewManager.CrewTypeRanking(x.specialistTypeRequired);
                int yRole = CrewManager.CrewTypeRanking(y.specialistTypeRequired);

                if (xRole != yRole)
                {
                    return yRole.CompareTo(xRole);
                }
                else
                {
                    return y.buildingModule.BuildingPriority.CompareTo(x.buildingModule.BuildingPriority);
                }
            });

            //Remove building from process queue if all roles are filled correctly.
            foreach (BuildingModule bm in buildingsToProcess)
            {
                // Only buildings whose every role holds the required specialist leave the queue.
                if (AllRolesFilledCorrectly(bm))
                {
                    DequeueBuilding(bm, bm);
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Checks various conditions to see if a building is valid to be processed.
    /// </summary>
    /// <param name="buildingModule">The building to check.</param>
    /// <returns>Whether the building is valid to be processed.</returns>
    public bool IsValidBuilding(BuildingModule buildingModule)
    {
         //If this building is a tunnel module rather than a building modile return false.
        if (buildingModule.tunnelModule != null)
        {
            return false;
        }

        //If this building is the centralHub return true.
        if (buildingModule == SceneReferenceController.SR.buildingManager.centralHubModule)
        {
            // The central hub skips the construction, damage, power and tunnel checks; only the
            // tunnel-module check above applies to it.
            return true;
        }

        //Check if building is complete.
        if (buildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
        {
            return false;
        }

        //Check if building is damaged.
        if (buildingModule.currentBuildingIntegrityState != BuildingModule.BuildingIntegrityState.Undamaged)
        {
            return false;
        }

        //Check if building is going to lose integrity due to no power or oxygen.
        if ((buildingModule.powerGeneratorModule == null) && (buildingModule.oxygenGeneratorModule == null))
        {
            // Only buildings that are neither power nor oxygen generators are checked for
            // shortfalls.
            if (buildingModule.CurrentOxygen < buildingModule.RequiredOxygen)
            {
                return false;
            }
            if (buildingModule.CurrentPower < buildingModule.RequiredPower)
            {
                return false;
            }
        }

        //Check if building within the tolerated breach limits.
        if (buildingModule.buildingManuallyPoweredDown || buildingModule.buildingIntegrity <= SceneReferenceController.SR.buildingManager.buildingIntegrityDamagedThreshold)
        {
            // Integrity at or below the threshold counts as breached, as does a manual power-down.
            return false;
        }

        //Check if building is connected to a tunnel.
        for (int i = 0; i < buildingModule.tunnelConnections.Count; i++)
        {
            // At least one occupied tunnel connection is needed, so a building with none is never
            // valid.
            if (buildingModule.tunnelConnections[i].occupied)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Find crew that match a role and auto assign them there.
    /// </summary>
    /// <param name="requirePerfectMatch">Use crew specific type (Engineer, Officer, Medical, Scientist).</param>
    /// <param name="allowedToReplace">If a better crew can be allocated move the orignal crew to the available pool of crew.</param>
    private void AutoAssignCrewMatchingRole(bool requirePerfectMatch, bool allowedToReplace)
    {
        // With no available crew there is nothing to assign.
        if (avaliableCrew.Count == 0)
        {
            return;
        }
        // Iterate over a copy, because a successful assignment removes the role from
        // rolesRequiringAssignment and would otherwise shift the indices this loop walks.
        processingQueue.Clear();
        processingQueue.AddRange(rolesRequiringAssignment);

        //Iterate over each role in need.
        for (var i = 0; i < processingQueue.Count; i++)
        {

            if (avaliableCrew.Count == 0)
            {
                return;
            }

            //Iterate over each crew member.
            for (int j = 0; j < avaliableCrew.Count; j++)
            {

                //Check the crew is not in the process of being assigned as a prisoner.
                if (avaliableCrew[j].crewSubmarineRole != null)
                {
                    continue;
                }

                //If a specialist type is needed check for match, else continue.
                if (requirePerfectMatch)
                {
                    if (processingQueue[i].specialistTypeRequired != avaliableCrew[j].crewSpecialistType)
                    {
                        continue;
                    }
                }

                //If the new crew is the exact same type then do not move them from a job.
                if ((processingQueue[i].crewMemberInRole != null))
                {
                    if (processingQueue[i].crewMemberInRole.crewSpecialistType == avaliableCrew[j].crewSpecialistType)
                    {
                        continue;
                    }
                }

                //Check the crew are elegible for a role.
                if (processingQueue[i].CrewEliegableForRole(avaliableCrew[j].crewSpecialistType, false, false))
                {
                    //Check the crew is not too irritable to work in a building.
                    if (avaliableCrew[j].DoNotEnterBuildingModule == processingQueue[i].buildingModule)
                    {
                        continue;
                    }

                    //Can the crew reach
                    if (!CheckCrewPathToDestintation(avaliableCrew[j],processingQueue[i].buildingModule))
                    {
                        continue;
                    }

                    //remove old crew?
                    if (processingQueue[i].crewMemberInRole != null)
                    {
                        // The displaced crew rejoins the pool at the end of the list, so later
                        // roles in this sweep can still take them. The Contains check keeps them
                        // from being listed twice.
                        if (!avaliableCrew.Contains(processingQueue[i].crewMemberInRole))
                        {
                            avaliableCrew.Add(processingQueue[i].crewMemberInRole);
                        }
                        // The occupant is removed before assigning because an automatic
                        // AssignCrewToBuilding refuses a role whose crewMemberInRole is still set.
                        processingQueue[i].RemoveCrewFromRole(false, true);
                    }

                    //Assign the crew to the building.
                    AssignCrewToBuilding(avaliableCrew[j], processingQueue[i], false);
                    //Remove the crew from avaliable crew.
                    avaliableCrew.RemoveAt(j);
                    //Remove the role from roles requirinig assignment.
                    rolesRequiringAssignment.Remove(processingQueue[i]);

                    //done. exit loop.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Go through each role and if they are tagged as high priority, check if the crew within that building are at a lower priority and can be moved - if so, do it!
    /// </summary>
    private void MoveCrewIntoHighPriorityRoles()
    {

        processingQueue.Clear();
        // Only empty, unlocked roles in buildings given a userPriority above 0 take part.
        processingQueue.AddRange(rolesRequiringAssignment.Where(x => x != null && !x.autoAssignmentLocked && x.crewMemberInRole == null && x.buildingModule != null && x.buildingModule.userPriority > 0));
        if (processingQueue.Count < 1)
        {
            return;
        }

        //Order by building priority and by building role parameters within the building.
        processingQueue.Sort((x, y) =>
        {
            // Roles of the same building keep their order in buildingRoles, so earlier roles fill
            // first. Across buildings, the higher BuildingPriority comes first.
            if (x.buildingModule == y.buildingModule)
            {
                return x.buildingModule.buildingRoles.IndexOf(x).CompareTo(y.buildingModule.buildingRoles.IndexOf(y));
            }
            return y.buildingModule.BuildingPriority.CompareTo(x.buildingModule.BuildingPriority);
        });

        avaliableCrew.Clear();
        // Unlike the earlier sweeps, this pool holds employed crew. Only those working in
        // buildings with userPriority 0 or 1, and not locked against auto-assignment, are offered.
        avaliableCrew.AddRange(crewManager.allCrew.Where(x => !x.IsCrewMemberIncapacitated && !x.onTransportSubmarine && x.crewPrisonRole == null && x.trait != ECATrait.Unemployable && x.workplaceBuildingModule != null && x.workplaceBuildingModule.userPriority < 2 && !x.autoAssignmentLocked));//Instead of needing to remove/add freed crew, just say which crew memebers are suitable for this

        //Order the available crew by building priority.
        avaliableCrew.Sort((x, y) => x.workplaceBuildingModule.BuildingPriority.CompareTo(y.workplaceBuildingModule.BuildingPriority));

        //For each important role that needs to be assigned, try and find a crew member that is an appropriate role (but not significantly better suited) and can be reached.
        foreach (BuildingRole prioRole in processingQueue)
        {

            //Check for avaliable crew.
            if (avaliableCrew.Count == 0)
            {
                return;
            }

            //Iterate over available crew and check settings.
            for (var i = 0; i < avaliableCrew.Count; i++)
            {

                // A BuildingModule tested through Unity's implicit bool conversion, which is true
                // only for a live, non-null module.
                var hasCrewMemberInRole = avaliableCrew[i].workplaceBuildingModule;

                //Only move the crew if they are a lower priority than the target role/building.
                if ((hasCrewMemberInRole) && (avaliableCrew[i].workplaceBuildingModule.userPriority >= prioRole.buildingModule.userPriority))
                {
                    continue;
                }

                //Check the crew are elegible for a role.
                if (prioRole.CrewEliegableForRole(avaliableCrew[i].crewSpecialistType, false, false))
                {

                    //Dont compare against a crew who is in a mroe important role than the one being checked.
                    if (hasCrewMemberInRole && avaliableCrew[i].workplaceBuildingModule.BuildingPriority >= prioRole.buildingModule.BuildingPriority)
                    {
                        continue;
                    }

                    //Check the crew is not too irritable to work in a building.
                    if (avaliableCrew[i].DoNotEnterBuildingModule == prioRole.buildingModule)
                    {
                        continue;
                    }

                    //Path be clear?
                    if (!CheckCrewPathToDestintation(avaliableCrew[i], prioRole.buildingModule))
                    {
                        continue;
                    }    

                    //Remove the crew occupent and reinsert into the avaliable crew pool.
                    if (prioRole.crewMemberInRole != null)
                    {
                        if (!avaliableCrew.Contains(prioRole.crewMemberInRole))
                        {
                            avaliableCrew.Add(prioRole.crewMemberInRole);
                        }
                        prioRole.RemoveCrewFromRole(false, true);
                    }

                    //Assign the crew to the building.
                    AssignCrewToBuilding(avaliableCrew[i], prioRole, false);

                    //Remove the crew from available crew.
                    avaliableCrew.RemoveAt(i);

                    //Remove the call to fufill the role.
                    rolesRequiringAssignment.Remove(prioRole);

                    //Stop here.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Check if all roles are correctly filled.
    /// </summary>
    /// <param name="bm">Building to process.</param>
    /// <returns>True if building roles are correctly filled else returns false.</returns>
    private bool AllRolesFilledCorrectly(BuildingModule bm)
    {
        bool allFilled = true;

        // Unlike the scan, locked, automated and prisoner roles count here too. A building with no
        // roles counts as filled.
        for (int i = 0; i < bm.buildingRoles.Count(); i++)
        {
            if (((bm.buildingRoles[i].crewMemberInRole == null || bm.buildingRoles[i].crewMemberInRole.crewSpecialistType != bm.buildingRoles[i].specialistTypeRequired)))
            {
                allFilled = false;
                break;
            }
        }

        return allFilled;
    }

    /// <summary>
    /// Assign crew to living quater roles.
    /// </summary>
    /// <param name="livingQuarters">Buildingmodule to process.</param>
    /// <param name="houselessCrew">List of current 'houseless' crew</param>
    public void CheckCrewLivingQuarters(BuildingModule livingQuarters, List<Crew> houselessCrew)
    {
        buildingRoles.Clear();
        // Only empty residential roles in a fully functional building are filled. buildingRoles is
        // the shared scratch field declared at the end of the class.
        livingQuarters.buildingRoles.Where(ref buildingRoles, (x) => x.crewMemberInRole == null && x.roleType == RoleType.Residential && x.buildingModule.FullyFunctional);

        //each living quarter and see if the crew in the building is not the crew in residence.
        for (int i = 0; i < buildingRoles.Count; i++)
        {
            if (houselessCrew.Count <= 0)
            {
                return;
            }

            //Find last crew in list and remove it as we are going to assign it to this building.
            int houseLessCount = houselessCrew.Count - 1;
            // Taking from the end keeps the removal cheap. Because the caller's list is shared, a
            // crew housed here is not offered to the next building.
            Crew crewToAssign = houselessCrew[houseLessCount];

            // Crew without a workplace are assigned and walk to the quarters. Employed crew only
            // get the role reserved and stay at work.
            if (crewToAssign.crewWorkplaceRole == null)
            {
                AssignCrewToBuilding(crewToAssign, buildingRoles[i], false);
            }
            else
            {
                ReserveSpotAtLivingQuarter(buildingRoles[i], crewToAssign);
            }
            
            // Removed whether or not the reservation succeeded. homelessCrew is rebuilt every
            // frame, so an unreachable crew is tried again next pass.
            houselessCrew.RemoveAt(houseLessCount);

        }

        // The building leaves the queue once every role holds a resident.
        if (livingQuarters.allResidentialCrew.Count == livingQuarters.buildingRoles.Count)
        {
            DequeueBuilding(livingQuarters, livingQuarters);
        }
    }

    /// <summary>
    /// Assigns a crew member to a role in a commonly used public interface.
    /// The common interface handles the complications of moving the crew to the building or alerting the player.
    /// </summary>
    /// <param name="currentCrew">The crew member to be assigned.</param>
    /// <param name="buildingRole">The building role to assign to.</param>
    /// <param name="manualAssignment">Has this crew been assigned from user interaction?</param>
    /// <returns>Returns true if crew was successfully assigned to building.</returns>
    public bool AssignCrewToBuilding(Crew currentCrew, BuildingRole buildingRole, bool manualAssignment = true, bool teleport = false)
    {

        //Validate.
        if ((!buildingRole.buildingModule.crewCanAssign || buildingRole.crewMemberInRole != null || currentCrew.crewSubmarineRole != null) && !manualAssignment && buildingRole.roleType != RoleType.HoldingArea)
        {
            return false;
        }

        //Cannot assign crew to non operational building.
        if(buildingRole.buildingModule.buildingManuallyPoweredDown || buildingRole.buildingModule.buildingIntegrity <= SceneReferenceController.SR.buildingManager.buildingIntegrityDamagedThreshold)
        {
            return false;
        }

        //Assign the crew.
        if (manualAssignment)
        {
            // The automatic sweeps only reach buildings that passed IsValidBuilding, so only
            // manual assignment checks construction here.
            if (buildingRole.buildingModule.BuildingStage != BuildingModule.BuildingConstructionStage.ConstructionComplete)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertCrewPlacedInBuildingUnderConstruction", OutcomePanels.Invalid);
                SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleCrewHoverPanel(false);
                return false;
            }

            if (currentCrew.onTransportSubmarine)
            {
                SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel("_AlertCrewInTransportSub", OutcomePanels.Invalid);
                SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleCrewHoverPanel(false);
                return false;
            }
            //Lock so that the autoassignment logic doesnt instantly assign additional crew to the role when it senses a recently vacated position 
            buildingRole.autoAssignmentLocked = true;
        }

        // Without teleport, navigation can fail. An automatic failure returns false without any
        // alert.
        if (TryToNavigateCrewToDestination(currentCrew, buildingRole.buildingModule, teleport))
        {
            OnSuccessfullCrewAssignment(currentCrew, buildingRole, manualAssignment);
            return true;
        }

        if (manualAssignment)
        {
            Debug.LogError("CrewAssignmentManager.AssignCrewToBuilding: Crew can't be assigned to building");
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_AlertCrewRequiresConnectionTunnelText"), OutcomePanels.Negative);
            SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleCrewHoverPanel(false);
        }

        return false;
    }

    public bool CheckCrewPathToDestintation(Crew currentCrew, BuildingModule buildingModule, bool assignPath = true)
    {
        //Check path from crew to destination.
        CrewNavigationCacheEntryKey cache = new CrewNavigationCacheEntryKey()
        {
            crewMember = currentCrew,
            buildingModule = buildingModule
        };

        // Both reachable and unreachable results are cached per crew and building. On a hit,
        // CheckPath is not called at all, so assignPath has no effect then.
        if (navigationCache.IsInCache(cache))
        {
            return navigationCache.GetResult(cache);
        }

        // A direct path is tried before one routed through docks.
        CheckPathDetails checkPathDetails = crewManager.crewNavigationManager.CheckPath(currentCrew, buildingModule, assignPath);

        if (checkPathDetails != null)
        {
            navigationCache.AddResult(cache, true);
            return true;
        }

        var checkPathViaDockDetails = crewManager.crewNavigationManager.CheckPathViaDocks(currentCrew, buildingModule, assignPath);

        if (checkPathViaDockDetails != null)
        {
            navigationCache.AddResult(cache, true);
            return true;
        }

        navigationCache.AddResult(cache, false);
        return false;
    }

    public bool TryToNavigateCrewToDestination(Crew currentCrew, BuildingModule buildingModule, bool teleport = false)
    {
        if (!teleport)
        {
            //Check path from crew to destination.
            CheckPathDetails checkPathDetails = crewManager.crewNavigationManager.CheckPath(currentCrew, buildingModule,
            true);

            if (checkPathDetails != null)
            {
                SetCrewDestination(currentCrew, checkPathDetails, buildingModule);

                SceneReferenceController.SR.menuController.menuControllerClickableObject.ToggleCrewHoverPanel(false);
                return true;
            }

            CheckPathViaDockDetails checkPathViaDocks = null;

            //Check path from crew to destination via an unpowered or inacessable region.
            if (checkPathDetails == null)
            {
                List<BuildingModule> dockModules = new List<BuildingModule>(0);
                SceneReferenceController.SR.buildingManager.buildingModules.Where(ref dockModules,
                    (x) => x.dockModule != null && x.FullyFunctional);

                checkPathViaDocks = crewManager.crewNavigationManager.CheckPathViaDocks(currentCrew, buildingModule, true);
                if (checkPathViaDocks != null)
                {
                    // Via docks the crew walks to the origin dock first. This overload also queues
                    // the transportation route at that dock.
                    SetCrewDestination(currentCrew, checkPathViaDocks);
                    return true;
                }
            }
        }
        else
        {
            // Teleport skips every path check and always reports success.
            currentCrew.crewObject.transform.position = buildingModule.childBuildingPrefab.navMeshFilter.transform.position;
            currentCrew.currentBuildingModule = buildingModule;
            crewManager.crewNavigationManager.WarpNavMeshAgent(currentCrew.crewObject.crewClickableObject);
            crewManager.crewStateManager.SetSpecificCrewState(currentCrew, crewManager.crewStateManager.crewWanderState);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Remove a crew member from the specified building module and adds them back to the unemploy list.
    /// Or assigns them to their own home building.
    /// </summary>
    /// <param name="crewToRemove">Crew to remove.</param>
    /// <param name="buildingModule">Building to remove from.</param>
    /// <param name="manuallyRemoved">Was the removal manually removed or not. If manually removed stop the crew from beeing reasigned.</param>
    public void RemoveCrewFromBuilding(Crew crewToRemove, BuildingModule buildingModule, bool manuallyRemoved = true, bool addToUnemployedCrewList = true, bool teleport = false, bool assigningToNewBuilding = false)
    {
        var buildingToRemove = buildingModule;

        //Check we are not trying to remove crew from their own home.
        if ((buildingToRemove.habitationModule != null) & manuallyRemoved && buildingToRemove == crewToRemove.crewResidentialRole.buildingModule)
        {
            var localizedString = LocalizationManager.Localize("_AlertCannotRemoveText", crewToRemove.crewFirstName,  crewToRemove.crewLastName);
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(localizedString, OutcomePanels.Negative);
            return;
        }

        var buildingRoleToVacate = BTBUtilities.First(buildingToRemove.buildingRoles, (x) => x.crewMemberInRole == crewToRemove);

        //If the crew shouldn't be auto reassigned to a building while they are being removed from one, stop that happening here.
        if (!addToUnemployedCrewList)
        {
            // EnqueueCrew ignores locked crew, so the unemployment event raised while the role is
            // vacated does not put them back into the pool.
            crewToRemove.autoAssignmentLocked = true;
        }

        if (buildingRoleToVacate != null)
        {
            buildingRoleToVacate.RemoveCrewFromRole(manuallyRemoved, true);
        }

        // Cleared unconditionally, so the lock only lasts for the RemoveCrewFromRole call above.
        crewToRemove.autoAssignmentLocked = false;

        //Send removed crew back home.
        if (!assigningToNewBuilding && crewToRemove.workplaceBuildingModule == null)
        {
            SendCrewToResidentialBuidling(crewToRemove, buildingToRemove);
        }

        buildingToRemove.CalculateBuildingSkillScore();
    }

    /// <summary>
    /// Send crew to a residential building - if it's not already their current destinaiton
    /// </summary>
    /// <param name="crew">Crew member to relocate.</param>
    /// <param name="currentBuilding">Newly vacated role the the crew member was in.</param>
    public void SendCrewToResidentialBuidling(Crew crew, BuildingModule currentBuilding = null)
    {
        if (crew.crewResidentialRole != null)
        {
            //Check path from crew to new residential building.
            var checkPathResidential = crewManager.crewNavigationManager.CheckPath(crew, crew.crewResidentialRole.buildingModule, true);
            var residentialBuilding = crew.crewResidentialRole.buildingModule;

            if (checkPathResidential != null)
            {
                SetCrewDestination(crew, checkPathResidential, residentialBuilding);
                return;
            }
            //Check path from crew to destination via an unpowered or inacessable region.
            var checkPathViaDocks = crewManager.crewNavigationManager.CheckPathViaDocks(crew, residentialBuilding, true);
            if (checkPathViaDocks != null)
            {
                SetCrewDestination(crew, checkPathViaDocks);
                return;
            }

            // This is the last resort when neither a direct nor a dock path exists: the crew is
            // teleported home.
            TryToNavigateCrewToDestination(crew, crew.crewResidentialRole.buildingModule, true);

        }
        else if (crew.crewWorkplaceRole == null)
        {
            // Crew with neither a home nor a workplace are teleported to the central hub. Crew
            // with a workplace but no home are left where they are.
            AssignCrewToCentralHub(crew, true);
        }
    }

    /// <summary>
    /// Assign a crew member to the central hub, thus acting as a holding area.
    /// </summary>
    /// <param name="currentCrew">Crew to assign to central hub.</param>
    /// <param name="teleport">Should the crew instant relocate to the new building or walk there.</param>
    /// <returns>Wether the the crew has been successfully assigned 'true' or not 'false'.</returns>
    public bool AssignCrewToCentralHub(Crew currentCrew, bool teleport = false)
    {
        //Rough spawning logic: put the crew within the bounds of the navmesh (roughly) within the central hub at spawn time.
        Vector3 randomPos = BTBUtilities.RandomPointOnMesh(SceneReferenceController.SR.buildingManager.centralHubModule.childBuildingPrefab.navMeshFilter.mesh);
        // The random point is in the navmesh's local space. It is rotated by the building assets'
        // rotation about the origin and then offset by the hub's position to land in world space.
        randomPos = BTBUtilities.RotateVector3(randomPos, SceneReferenceController.SR.buildingManager.centralHubModule.buildingAssets.transform.rotation,
            new Vector3(0, 0, 0));
        randomPos = randomPos + SceneReferenceController.SR.buildingManager.centralHubModule.transform.position;

        currentCrew.crewLastViewedPosition = randomPos;
        currentCrew.currentBuildingModule = SceneReferenceController.SR.buildingManager.centralHubModule;
        SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateBuildingCrewInternalScrollView();

        //Find any existing holding area role for this crew.
        BuildingRole holdingAreaRole = null;
        BuildingModule holdingBuilding = SceneReferenceController.SR.buildingManager.centralHubModule;
        for (int i = 0; i < holdingBuilding.buildingRoles.Count; i++)
        {
            if (holdingBuilding.buildingRoles[i].roleType == RoleType.HoldingArea)
            {
                // A holding role is reused if it is empty or already belongs to this crew, matched
                // by crewRefUID.
                if (holdingBuilding.buildingRoles[i].crewMemberInRole == null || holdingBuilding.buildingRoles[i].crewMemberInRole.crewRefUID == currentCrew.crewRefUID)
                {
                    holdingAreaRole = holdingBuilding.buildingRoles[i];
                    break;
                }
            }
        }

        //If the crew doesnt have one, create a new holding area role for them - they will be added to central hubs building roles.
        if (holdingAreaRole == null)
        {
            // Created locked so auto-assignment never treats it as a vacancy. The hub's role list
            // grows by one each time no reusable holding role exists.
            holdingAreaRole = new BuildingRole()
            {
                autoAssignmentLocked = true,
                buildingModule = holdingBuilding,
                roleType = RoleType.HoldingArea,
            };

            holdingBuilding.buildingRoles.Add(holdingAreaRole);
        }
        var result = AssignCrewToBuilding(currentCrew, holdingAreaRole, false, teleport);

        SceneReferenceController.SR.buildingManager.centralHubModule.CalculateBuildingSkillScore();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateCrewedBuilding(currentCrew, SceneReferenceController.SR.buildingManager.centralHubModule);
        return result;
    }

    //Setup crew movement in the world with this function, once checks are completed
    public void SetCrewDestination(Crew currentCrew, CheckPathDetails checkPathDetails, BuildingModule endDestinationBuildingModule)
    {
        var newCrewObject = crewManager.crewObjectPoolManager.GetCrewObject(currentCrew);
        crewManager.crewNavigationManager.SetCrewDestination(checkPathDetails.destinationPosition, endDestinationBuildingModule, newCrewObject);
        crewManager.crewStateManager.SetSpecificCrewState(currentCrew, crewManager.crewStateManager.crewMovingToBuilding);
    }

    public void SetCrewDestination(Crew currentCrew, CheckPathViaDockDetails checkPathViaDockDetails)
    {
        var newCrewObject = crewManager.crewObjectPoolManager.GetCrewObject(currentCrew);
        crewManager.crewNavigationManager.SetCrewDestination(checkPathViaDockDetails.originDockPath.destinationPosition, checkPathViaDockDetails.originDock, newCrewObject);
        crewManager.crewStateManager.SetSpecificCrewState(currentCrew, crewManager.crewStateManager.crewMovingToBuilding);
        checkPathViaDockDetails.originDock.dockModule.AddToQueue(checkPathViaDockDetails.transportationRoute);
    }

    public void OnSuccessfullCrewAssignment(Crew currentCrew, BuildingRole endDestinationRole, bool manualAssignment)
    {
        //If a crew is being assigned to a workplace role then remove them from a holding area role.
        if (endDestinationRole.roleType != RoleType.HoldingArea && currentCrew.crewHoldingRole != null)
        {
            currentCrew.crewHoldingRole.RemoveCrewFromRole(false, true);
        }
        if (endDestinationRole.roleType == RoleType.Workplace && currentCrew.crewWorkplaceRole != null)
        {
            currentCrew.crewWorkplaceRole.RemoveCrewFromRole(manualAssignment, false);
        }

        // Both the holding role and any old workplace role are released before the new role is
        // taken.
        endDestinationRole.AssignCrewToRole(currentCrew, false);

        // Assigning crew switches a deactivated building back on.
        if (!endDestinationRole.buildingModule.BuildingActivityToggle)
        {
            endDestinationRole.buildingModule.ToggleActivity(true, true);
        }
        SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateBuildingCrewInternalScrollView();
        currentCrew.hasLastViewPosition = true;

        endDestinationRole.buildingModule.CalculateBuildingSkillScore();
        SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateCrewedBuilding(currentCrew, endDestinationRole.buildingModule);
        currentCrew.destinationBuildingModule = endDestinationRole.buildingModule;
    }

    /// <summary>
    /// Assigns an unhoused crew member to a living quarters, if there is availability.
    /// </summary>
    /// <param name="livingQuartersRole">Living quarters building role.</param>
    /// <param name="crewToBeReserved">Crew allocated.</param>
    public void ReserveSpotAtLivingQuarter(BuildingRole livingQuartersRole, Crew crewToBeReserved)
    {
        //Check this location can be reached.
        var canReachLivingQuarter = crewManager.crewNavigationManager.CheckPath(crewToBeReserved, livingQuartersRole.buildingModule, false);
        // Reservation assigns the role without moving the crew, and the path check runs with
        // assignPath false. If neither a direct nor a dock path exists, nothing is reserved.
        if (canReachLivingQuarter == null)
        {
            var canReachLivingQuarterViaDock = crewManager.crewNavigationManager.CheckPathViaDocks(crewToBeReserved, livingQuartersRole.buildingModule, false);
            if (canReachLivingQuarterViaDock != null)
            {
                livingQuartersRole.AssignCrewToRole(crewToBeReserved, false);
            }

        }
        else
        {
            livingQuartersRole.AssignCrewToRole(crewToBeReserved, false);
        }
    }

    public void RemoveAllCrewFromBuilding(BuildingModule buildingModule, bool teleport = false)
    {
        //Remove the child buildings building as well - this just means we don't keep the same crew around as patients and in recreation etc
        //Also means we don't have to permanently assign crew to recreation and medical bay
        if (buildingModule.recreationalModule || buildingModule.medicalBayModule)
        {
            // Walked backwards for the same reason as the main roles below.
            for(int i = buildingModule.secondaryBuildingRoles.Count - 1; i >= 0; i--)
            {
                if (buildingModule.secondaryBuildingRoles[i].crewMemberInRole != null)
                {
                    buildingModule.secondaryBuildingRoles[i].RemoveCrewFromRole(false, true);
                }
            }

        }
        // ToList captures the crew present now, before the removals below move them.
        var crewInBuilding = crewManager.allCrew.Where(x => x.currentBuildingModule == buildingModule).ToList();

        // Walked backwards so an index stays valid if a removal shrinks the list.
        for (int i = buildingModule.buildingRoles.Count - 1; i >= 0; i--)
        {
            if (buildingModule.buildingRoles[i].crewMemberInRole != null)
            {
                RemoveCrewFromBuilding(buildingModule.buildingRoles[i].crewMemberInRole, buildingModule, false,
                    true, teleport);
            }
        }

        //For crew that have been wandering in the building, teleport them to their residential building.
        for (int i = 0; i < crewInBuilding.Count; i++)
        {
            // Every crew captured above, including those just removed from roles, is warped to its
            // habitation module.
            crewManager.crewNavigationManager.WarpCrewToDestination(crewInBuilding[i].GetHabitationModule(), crewInBuilding[i].crewObject);
        }
        
    }

    /// <summary>
    /// Takes a crew member and assigns them to a role on a building.
    /// </summary>
    /// <param name="currentCrew">Crew to assign.</param>
    /// <param name="role">The role that they will be assigned to.</param>
    /// <returns>Retruns true if the crew member is assigned without issue.</returns>
    public bool AssignPatientToHospital(Crew currentCrew, BuildingRole role)
    {
        //Remove the patient from their workplace role - add to the unemployed crew list.
        if (currentCrew.crewWorkplaceRole != null)
        {
            RemoveCrewFromBuilding(currentCrew, currentCrew.crewWorkplaceRole.buildingModule, false, true);
        }

        currentCrew.crewLastViewedPosition =
            role.buildingModule.childBuildingPrefab.navMeshFilter.transform
                .position;

        //Do this after we've freed the crew as that's the only way to get them out of a former room.
        var result = AssignCrewToBuilding(currentCrew, role, false);

        if (result)
        {
            // The current building and patient flag are set only after a successful assignment.
            currentCrew.currentBuildingModule = role.buildingModule;
            currentCrew.isPatient = true;
        }

        return result;
    }

    /// <summary>
    /// Displays a alert panel if the crew cannot be assigned to a role.
    /// </summary>
    /// <param name="currentCrew">Crew to check.</param>
    public void CannotAssignCrewNotification(Crew currentCrew)
    {
        // Only the first matching reason is shown, and there is no alert if none applies.
        if (currentCrew.crewPrisonRole != null)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_CannotAssignImprisonedCrew"), OutcomePanels.Negative);
        }
        else if (currentCrew.IsCrewMemberIncapacitated)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_CannotAssignInjuredCrew"), OutcomePanels.Negative);
        }
        else if (currentCrew.trait == ECATrait.Unemployable)
        {
            SceneReferenceController.SR.menuController.menuControllerAlerts.AlertPanel(LocalizationManager.Localize("_CannotAssignUnemployableCrew"), OutcomePanels.Negative);
        }
    }

    /// <summary>
    /// Scratch list for CheckCrewLivingQuarters, cleared and reused on every call.
    /// </summary>
    List<BuildingRole> buildingRoles = new List<BuildingRole>();
}
