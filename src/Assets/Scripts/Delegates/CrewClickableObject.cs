using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A crew member's body in the world. Besides moving (nav mesh agent) and animating, it draws the crew member with the
/// crew lens materials while the lens is on for them: locked on for them alone, or because a building they belong to is
/// selected; "locked off" (e.g. while riding a transport submarine) overrides both.
/// </summary>
public class CrewClickableObject : LivingObject
{
    [HeaderAttribute("Crew Object Properties")]
    public Crew crew;
    public string crewRefUID = "-1";
    public NavMeshAgent navMeshAgent;
    public Animator animator;
    public SkinnedMeshRenderer skinnedMeshRenderer;
    public SavableEntity savableEntity;

    private readonly List<BuildingModule> crewLensBuildings = new List<BuildingModule>();
    private bool crewLensLockedOn, crewLensLockedOff;

    public bool IsCrewLensActive => !crewLensLockedOff && (crewLensLockedOn || crewLensBuildings.Count > 0);

    public void SetCrewLensLockedOn(bool active) { crewLensLockedOn = active; UpdateRenderer(); }
    public void SetCrewLensLockedOff(bool lockedOff) { crewLensLockedOff = lockedOff; UpdateRenderer(); }

    public void AddCrewLensBuildingSelected(BuildingModule buildingModule)
    {
        if (!crewLensBuildings.Contains(buildingModule)) crewLensBuildings.Add(buildingModule);
        UpdateRenderer();
    }

    public void RemoveCrewLensBuildingSelected(BuildingModule buildingModule)
    {
        crewLensBuildings.Remove(buildingModule);
        UpdateRenderer();
    }

    /// <summary>Clicked: the crew member's panel shows them (the click controller runs the panel update after the click).</summary>
    public override void Select()
    {
        base.Select();
        SceneReferenceController.SR.clickController.clickedCrew = crew;
        SceneReferenceController.SR.menuController.menuControllerClickableObject.currentPanelUpdate = SceneReferenceController.SR.menuController.menuControllerClickableObject.UpdateClickedCrewUI;
    }

    public void UpdateRenderer()
    {
        if (skinnedMeshRenderer == null) return;
        SceneReferenceController sr = SceneReferenceController.SR;
        bool lensOn = !crewLensLockedOff && (IsCrewLensActive || sr.lensController.crewLensActive);
        skinnedMeshRenderer.materials = lensOn ? sr.lensController.crewLensMaterials : sr.crewManager.crewDefaultMaterials;
    }
}
