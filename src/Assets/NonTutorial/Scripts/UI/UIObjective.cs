using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIObjective : MonoBehaviour
{
    public string eventUID;
    public string eventAssociatedID;
    public TextMeshProUGUI objectiveHeaderText;
    public Text objectiveShortDescriptionText;
    public Text objectiveTimeRemainingText;
    ///Below is for scaling the UIObjective based on the size of the 
    ///text that describes the various tasks that the objective has
    public RectTransform rectTransform;

    [SerializeField] Color defaultTextColour;

    public List<UIObjectiveTask> UIObjectiveTasks;

    public GameObject PinObjectiveButton;
    public GameObject CancelObjectiveButton;
    public GameObject AudioIcon;
    bool toolTipActive = false;

    public Image backgroundImage;

    /// <summary>
    /// Only events without a time limit open the extended view. The associated event must be among
    /// the active events, since the result is used without a null check.
    /// </summary>
    public void OnClickObjective()
    {
        //Checks if the current message's associated event has a time limit before opening the extended view
        if (GetRelatedEventForPinnedObjective().hasTimeLimitToComplete == false)
        {
            //The main thing needed to view the extended view is the current message the user clicked on
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.currentMessage = SceneReferenceController.SR.messageManager.recievedMessages.FirstOrDefault(x => x.eventUID == eventUID);
            //And the associated event for said message( Shortened from DCE objective Description to keep save file as small )
            SceneReferenceController.SR.menuController.menuControllerMessagingSystem.pinnedObjectiveEventBase = GetRelatedEventForPinnedObjective();
            //Lastly we open the extended view as the message "screen"
            SceneReferenceController.SR.menuController.menuControllerFullscreenMenus.OpenMessageLogFromPinnedObjective(3);
        }
    }

    /// <summary>
    /// Gets the DCE related to this UIObjective, based on the eventAssociatedID param
    /// </summary>
    /// <returns>Returns the ECAEvent from the SR eventmanager</returns>
    EventBase GetRelatedEventForPinnedObjective()
    {
        // Matches eventID against eventAssociatedID, not against eventUID.
        return SceneReferenceController.SR.eventManager.currentActiveEvents.FirstOrDefault(x => x.eventID == eventAssociatedID);
    }

    public void OnClickPin()
    {
        // Hides the objective text for this eventUID and closes the shared tooltip.
        SceneReferenceController.SR.menuController.menuControllerObjective.DeactivateObjectiveText(eventUID);
        SceneReferenceController.SR.menuController.menuControllerToolTip.DeactivateToolTip();
    }

    public void OnClickCancel()
    {
        // The tooltip is closed before the event resolves with outcome false.
        SetToolTipState(false);
        GetRelatedEventForPinnedObjective().ActivateOutcome(false);
    }

    public void CompleteObjective()
    {
        //Completion now triggered in DCE, the objective should be deactivating itself via the menucontroller call
    }

    public void ActivateTimeRemainingText()
    {
        objectiveTimeRemainingText.gameObject.SetActive(true);
    }

    public void DeactivateTimeRemainingText()
    {
        objectiveTimeRemainingText.gameObject.SetActive(false);
    }

    public void SetTimeRemainingText(string timeRemaining)
    {
        objectiveTimeRemainingText.text = timeRemaining;
    }

    /// <summary>
    /// Sets eventUID to "-1" and hides the objective and every task row. Each row gets its default
    /// text colour back and its completed image hidden.
    /// </summary>
    public void Reset()
    {
        eventUID = "-1";
        gameObject.SetActive(false);
        for (int i = 0; i < UIObjectiveTasks.Count; i++)
        {
            UIObjectiveTasks[i].stepText.color = defaultTextColour;
            UIObjectiveTasks[i].isCompletedImage.gameObject.SetActive(false);
            UIObjectiveTasks[i].gameObject.SetActive(false);
        }
        SetToolTipState(false);
    }

    public void OnHoverEnter()
    {
        SetToolTipState(true);
    }

    public void OnHoverExit()
    {
        SetToolTipState(false);
    }

    /// <summary>
    /// toolTipActive lets only a change of state reach the manager. For example, two hover-enter
    /// calls activate the tooltip once.
    /// </summary>
    private void SetToolTipState(bool newState)
    {
        if (newState && !toolTipActive)
        {
            SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.ActivateToolTip();
            toolTipActive = true;
        }
        else if (!newState && toolTipActive)
        {
            SceneReferenceController.SR.menuController.menuControllerToolTip.toolTipManager.DeactivateToolTip();
            toolTipActive = false;
        }
    }
}
