/*
 * Fills the research lab panel for one research module: its main info and science output, then one
 * slot per snapped attachment, matched by index. All slots are hidden first and only those whose
 * attachment building is fully functional are shown again. The destroy button removes the
 * attachment in a slot and redraws the panel for the same module, and hovering records the
 * attachment under the pointer.
 */
using UnityEngine;
using Assets.SimpleLocalization;
using TMPro;
using Steamworks;

public class ResearchModuleInfoDisplay : MonoBehaviour
{
    [SerializeField]
    private ResearchLabInfo researchLabInfo;
    [SerializeField]
    private ResearchLabInfo[] researchAttachementInfos;
    private ResearchModule researchModule;

    public void ShowReseachModuleInfo(ResearchModule _researchModule)
    {
        researchModule = _researchModule;
        researchLabInfo.SetResearchLabInfo(researchModule);
        // Set up always on static texts.
        SceneReferenceController.SR.menuController.menuControllerClickableObject.scienceProductionText.text = 
            "+" + LocalizationManager.Localize("_UnlockCostText",SceneReferenceController.SR.clickController.ClickedBuildingModule.researchModule.CurrentScienceOutput);


        // Deactivate all potential attachement data infos.
        for (int i = 0; i < researchAttachementInfos.Length; i++)
        {
            researchAttachementInfos[i].parentGameObject.SetActive(false);
        }

        // Reactivate and set only existing research attachments.
        for (int i = 0; i < researchModule.researchModuleSnapBuildingModules.Count; i++)
        {
            if (researchModule.researchModuleSnapBuildingModules[i].attachmentBuildingModule.FullyFunctional)
            {
                
                researchAttachementInfos[i].researchModule = researchModule;
                researchAttachementInfos[i].parentGameObject.SetActive(true);
                researchAttachementInfos[i].SetResearchresearchAttachmentModuleInfo(researchModule.researchModuleSnapBuildingModules[i]);
            }
        }
    }

    #region Button Functions

    /// <summary>
    /// Executed when the destroy button is pressed.
    /// </summary>
    /// <param name="index">The index of the attachmnet that is being destroyed.</param>
    public void DestroyResearchModule(int index)
    {
        // The attachment's own destroy handler runs before the manager destroys its building.
        researchAttachementInfos[index].attachmentModule.OnDestroyAttachmentModule();

        SceneReferenceController.SR.buildingManager.DestroyBuilding(researchAttachementInfos[index].attachmentModule.attachmentBuildingModule, false);


        // Redraws so the slots reflect the module's attachments after the removal.
        ShowReseachModuleInfo(researchModule);
    }

    #endregion
    public void SetHoveredAttachmentModule(int index)
    {
        SceneReferenceController.SR.menuController.menuControllerClickableObject.currentHoveredBuildingAttachmentModule = researchModule.researchModuleSnapBuildingModules[index].attachmentBuildingModule;
    }
}
