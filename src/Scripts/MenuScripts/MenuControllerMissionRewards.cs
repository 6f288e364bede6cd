/*
 * Builds mission-reward entries from the notification pool, content parent and layout rect that it
 * inherits from MenuControllerNotification. Both overloads ask for the "MissionReward" pooled
 * object, stop with a logged error when none is returned, zero its anchored position and copy the
 * notification parent's scale. The first overload places the item under the notification parent
 * and fills it as an ignore alert. The second places it under a parent the caller gives and fills
 * it with a payload and optional decision outcomes. It then forces a rebuild of the notification
 * layout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MenuControllerMissionRewards : MenuControllerNotification
{
    public MissionRewardUiItem missionRewardUiItem;
    public GameObject objectivePopupCanvasRewardContentParent;

    public void MissionRewardAlert(bool isIgnored)
    {
        // The item goes under the inherited notification content parent.
        GameObject gameObjectRef = notificationPool.GetPooledObject("MissionReward", Vector3.zero, notificationContentParent.transform.rotation, notificationContentParent.transform);
        if (gameObjectRef == null)
        {
            Debug.LogError("Couldn't return pooled notification Game Object");
            return;
        }

        MissionRewardUiItem missionRewards = gameObjectRef.GetComponent<MissionRewardUiItem>();
        missionRewards.position.anchoredPosition3D = Vector3.zero;
        missionRewards.transform.localScale = notificationContentParent.transform.localScale;
        missionRewards.SetUpPool(notificationPool);
        missionRewards.PopulateIgnoreAlert();
    }
    public void MissionRewardAlert(object item, Transform parentTransform, int timeToDestroy = 4, bool isAdditionalReward = false, List<EventOutcome> decisionOutcomes = null)
    {
        // The parent comes from the caller, but the rotation still comes from the notification
        // content parent.
        GameObject gameObjectRef = notificationPool.GetPooledObject("MissionReward", Vector3.zero, notificationContentParent.transform.rotation, parentTransform);
        if (gameObjectRef == null)
        {
            Debug.LogError("Couldn't return pooled notification Game Object");
            return;
        }

        MissionRewardUiItem missionRewards = gameObjectRef.GetComponent<MissionRewardUiItem>();
        missionRewards.position.anchoredPosition3D = Vector3.zero;
        missionRewards.transform.localScale = notificationContentParent.transform.localScale;
        missionRewards.SetUpPool(notificationPool);
        missionRewards.PopulateNotification(item, decisionOutcomes);

        // This rebuilds the notification content parent's rect, whichever transform the item was
        // placed under.
        LayoutRebuilder.ForceRebuildLayoutImmediate(notificationContentParentRect);
    }
}
