/*
 * Shows a cloning lab's staffing and bonus state. UpdateStaff pairs each icon with the building
 * role at the same index and hides any icons past the role count. Each GeneticSequenceStaffIcon
 * colours its frame and icon from its stored specialist type and filled flag. Three indicator
 * objects are shown only when the lab's efficiency, engineer speed or mutation reduction value is
 * positive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GeneticSequenceStaffIcon : MonoBehaviour
{
    public Image frame;
    public Image icon;
    private CrewSpecialistType _crewType;
    private bool _filled;

    /// <summary>
    /// Changing the type recolours the icon, so the stored filled state is reapplied with the new
    /// type's colours.
    /// </summary>
    public void SetType(CrewSpecialistType crewType)
    {
        _crewType = crewType;
        UpdateColour();
        icon.sprite = UIStyle.Instance.GetSpecialistSprite(_crewType);
    }
    
    public void SetFilled(bool filled)
    {
        _filled = filled;
        UpdateColour();
    }

    private void UpdateColour()
    {
        // A filled role uses the full colour and an empty one the muted colour.
        var colour = _filled
            ? UIStyle.Instance.GetCrewSpecialistColour(_crewType)
            : UIStyle.Instance.GetCrewSpecialistMutedColour(_crewType);
        frame.color = colour;
        icon.color = colour;
    }
}

public class GeneticSequenceStaffUI : MonoBehaviour
{
    [SerializeField] private List<GeneticSequenceStaffIcon> staffIcons;
    [SerializeField] private GameObject labOperational;
    [SerializeField] private GameObject engineerBonus;
    [SerializeField] private GameObject mutationBonus;
    
    public void UpdateStaff(CloningLabModule currentCloningLab)
    {
        // Roles beyond the icon count get no icon.
        for (int i = 0; i < staffIcons.Count; i++)
        {
            if (i < currentCloningLab.buildingModule.buildingRoles.Count)
            {
                staffIcons[i].gameObject.SetActive(true);
                staffIcons[i].SetType(currentCloningLab.buildingModule.buildingRoles[i].specialistTypeRequired);
                // A role is empty only with no crew member and no automation, so an automated role
                // counts as filled without staff.
                if (currentCloningLab.buildingModule.buildingRoles[i].crewMemberInRole == null && !currentCloningLab.buildingModule.buildingRoles[i].IsAutomated)
                {
                    staffIcons[i].SetFilled(false);
                }
                else
                {
                    staffIcons[i].SetFilled(true);
                }
            }
            else
            {
                staffIcons[i].gameObject.SetActive(false);
            }
        }

        var operational = currentCloningLab.GetBuildingEfficiencyBonus() > 0;
        var engineerSpeedBonus = currentCloningLab.GetEngineerSpeedBonus() > 0;
        var mutationBonus = currentCloningLab.GetBuildingMutationReduction() > 0;
        
        labOperational.SetActive(operational);
        engineerBonus.SetActive(engineerSpeedBonus);
        this.mutationBonus.SetActive(mutationBonus);
    }
}
