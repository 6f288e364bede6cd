/*
 * Takes notification panels from a shared object pool and places them under one content parent.
 * Threat-attacking alerts use their own pooled prefab and fill method, and every other outcome
 * type passes its payload to the generic populate call. Invalid outcomes also play the
 * building-placement error sound. After each alert, the parent's layout is rebuilt straight away
 * so the list fits the new item. The class also shows and hides an autosave icon.
 */
using UnityEngine;
using UnityEngine.UI;
public class MenuControllerNotification : MonoBehaviour
{
    public GameObject notificationContentParent;
    public RectTransform notificationContentParentRect;
    public NotificationUIItem notificationUIItem;
    public SimpleObjectPooler notificationPool;
    public GameObject AutoSaveIcon;
    public void AlertPanel(object o, OutcomePanels notificationType)
    {
        GameObject gameObjectRef = null;
        // If it's our special Threat Attacking notification, grab that gameObject instead.
        if (notificationType == OutcomePanels.ThreatAttacking)
        {
            // The pool key chooses the prefab: "ThreatInformation" for this case and
            // "Notification" for all others.
            gameObjectRef = notificationPool.GetPooledObject("ThreatInformation", Vector3.zero, notificationContentParent.transform.rotation, notificationContentParent.transform);
        }
        else
        { 
            gameObjectRef = notificationPool.GetPooledObject("Notification", Vector3.zero, notificationContentParent.transform.rotation, notificationContentParent.transform);
        }
        // A null from the pool is logged and ends the call before any component is touched.
        if (gameObjectRef == null)
        {
            Debug.LogError("Couldn't return pooled notification gameobject");
            return;
        }

        // Both pooled prefabs must carry NotificationUIItem, because the result is used without a
        // null check.
        NotificationUIItem notification = gameObjectRef.GetComponent<NotificationUIItem>();
        // The item's anchored position is set to zero and it takes the parent's local scale.
        notification.rect.anchoredPosition3D = Vector3.zero;
        notification.transform.localScale = notificationContentParent.transform.localScale;
        // The item gets the pool reference through SetPool.
        notification.SetPool(notificationPool);
        if(notificationType == OutcomePanels.ThreatAttacking)
        {
            notification.ThreatAttackingAlert();
        }
        else
        {
            notification.PopulateNotification(o, notificationType);
        }
        if(notificationType == OutcomePanels.Invalid)
        {
            SceneReferenceController.SR.gameAudioController.invalidBuildingPlacementAudio.Play();
        }
        // The rebuild runs in the same frame, so the layout group places and sizes the new child
        // at once.
        RebuildUI();
    }

    public void ActivateAutoSaveIcon()
    {
        AutoSaveIcon.gameObject.SetActive(true);
    }

    public void RebuildUI()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(notificationContentParentRect);
    }

    public void DeactivateAutoSaveIcon()
    {
        AutoSaveIcon.gameObject.SetActive(false);
    }
}
