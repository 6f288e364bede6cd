/*
 * Puts crew who work in buildings near a recreation building into recreation roles in that
 * building. Requests are batched: AssignCrewToRecreationBuilding and
 * CheckRecreationBuildingsInRange only set a flag, and LateUpdate runs one assignment pass per
 * frame at most. The in-range module lists live on each building's recreational module.
 * Retroactive detection refreshes them, and BuildingDestroyedInRecreationRange prunes them. When a
 * game is loaded, the list of recreation buildings is rebuilt from the building manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecreationBuildingManager : MonoBehaviour, IInitialise
{
    public List<BuildingModule> recreationBuildings = new List<BuildingModule>();
    /// <summary>
    /// A dirty flag, so several requests in one frame collapse into a single pass.
    /// </summary>
    private bool updateRecreationBuildings = false;

    public void AssignCrewToRecreationBuilding()
    {
        updateRecreationBuildings = true;
    }

    public void LateUpdate()
    {
        if (!updateRecreationBuildings) return;
        // The flag is cleared before the pass, so a request raised during the pass triggers
        // another pass next frame.
        updateRecreationBuildings = false;
        for (int i = 0; i < recreationBuildings.Count; i++)
        {
            // Buildings that are not fully functional are skipped entirely, and their existing
            // roles are left untouched.
            if (recreationBuildings[i].FullyFunctional) 
            {
                BuildingModule recreationModule = recreationBuildings[i];
                for (int j = 0; j < recreationModule.recreationalModule.inRangeBuildingModules.Count; j++)
                {
                    BuildingModule inRangeModule = recreationModule.recreationalModule.inRangeBuildingModules[j];
                    for (int k = 0; k < inRangeModule.buildingRoles.Count; k++)
                    {
                        if (inRangeModule.buildingRoles[k].crewMemberInRole != null)
                        {
                            // The loop does not break, so it picks the last empty secondary role,
                            // not the first.
                            BuildingRole recreationSecondaryRole = null;
                            for (int l = 0; l < recreationModule.secondaryBuildingRoles.Count; l++)
                            {
                                if (recreationModule.secondaryBuildingRoles[l].crewMemberInRole == null)
                                {
                                    recreationSecondaryRole = recreationModule.secondaryBuildingRoles[l];
                                }
                            }

                            // A new Generalist recreation role is added whenever no empty one
                            // exists. This happens even if the crew member below turns out to be
                            // ineligible. In that case the new role stays empty and is reused for
                            // the next crew member, so at most one spare empty role builds up.
                            if (recreationSecondaryRole == null)
                            {
                                BuildingRole newRole = new BuildingRole { specialistTypeRequired = CrewSpecialistType.Generalist, roleType = RoleType.Recreation, buildingModule = recreationModule };
                                newRole.GenerateUniqueID();
                                recreationModule.secondaryBuildingRoles.Add(newRole);
                                recreationSecondaryRole = newRole;
                            }

                            // A crew member is assigned only if they hold no recreation role yet,
                            // which keeps each crew member in one recreation role.
                            if (inRangeModule.buildingRoles[k].crewMemberInRole.crewRecreationRole == null && recreationSecondaryRole.crewMemberInRole == null)
                            {
                                recreationSecondaryRole.AssignCrewToRole(inRangeModule.buildingRoles[k].crewMemberInRole, false);
                                SceneReferenceController.SR.crewManager.CheckCrewRecreationBuildingIsFullyFunctional();
                            }
                        }
                    }
                }

                // A second sweep fills any secondary role still empty with unassigned crew from
                // in-range modules. The emptiness recheck inside the innermost condition stops a
                // role taking more than one crew member.
                for (int j = 0; j < recreationModule.secondaryBuildingRoles.Count; j++)
                {
                    {
                        if (recreationModule.secondaryBuildingRoles[j].crewMemberInRole == null)
                        {
                            for (int k = 0; k < recreationModule.recreationalModule.inRangeBuildingModules.Count; k++)
                            {
                                BuildingModule inRangeModule = recreationModule.recreationalModule.inRangeBuildingModules[k];
                                for (int l = 0; l < inRangeModule.buildingRoles.Count; l++)
                                {
                                    if (inRangeModule.buildingRoles[l].crewMemberInRole != null && inRangeModule.buildingRoles[l].crewMemberInRole.crewRecreationRole == null && recreationModule.secondaryBuildingRoles[j].crewMemberInRole == null)
                                    {
                                        recreationModule.secondaryBuildingRoles[j].AssignCrewToRole(inRangeModule.buildingRoles[l].crewMemberInRole, false);
                                        SceneReferenceController.SR.crewManager.CheckCrewRecreationBuildingIsFullyFunctional();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void CheckRecreationBuildingsInRange(BuildingModule building)
    {
        // Placing a central hub triggers no rescan or reassignment.
        if (building.buildingType == BuildingTypesEnum.CentralHub)
        {
            return;
        }

        // Every recreation building re-detects its eligible modules, and only then is the flag
        // set, so the next LateUpdate works from the refreshed lists.
        for (int i = 0; i < recreationBuildings.Count; i++)
        {
            recreationBuildings[i].recreationalModule.DetectEligibleModulesRetroactively();
        }
        AssignCrewToRecreationBuilding();
    }

    /// <summary>
    /// Removes the destroyed building from each recreation module it had recorded as being in
    /// range. It sets no reassignment flag and leaves roles as they are.
    /// </summary>
    public void BuildingDestroyedInRecreationRange(BuildingModule destroyedBuilding)
    {
        for (int i = 0; i < destroyedBuilding.recreationModulesInRange.Count; i++)
        {
            destroyedBuilding.recreationModulesInRange[i].recreationalModule.inRangeBuildingModules.Remove(destroyedBuilding);
        }
    }

    /// <summary>
    /// The list is filled only when loading. Matching modules are appended without a duplicate
    /// check.
    /// </summary>
    public void Initialise(bool isLoaded)
    {
        if (isLoaded)
        {
            for (int i = 0; i < SceneReferenceController.SR.buildingManager.buildingModules.Count; i++)
            {
                // Unity's implicit bool is true only when the recreational module reference exists
                // and has not been destroyed.
                if (SceneReferenceController.SR.buildingManager.buildingModules[i].recreationalModule)
                {
                    recreationBuildings.Add(SceneReferenceController.SR.buildingManager.buildingModules[i]);
                }
            }
        }
    }
}
