/*
 * Shows one mission reward notification taken from a pool. Populating it hides every outcome
 * panel, then fills the header and the active outcomes for an event. It rebuilds the layouts and
 * queues its return to the pool. Hovering cancels the timed return and leaving restarts a shorter
 * one. All returns hand the object back to the pooler under the "MissionReward" key, and do
 * nothing until SetUpPool has supplied a pooler.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MissionRewardUiItem : MonoBehaviour
{

    [SerializeField] private OutcomesChanges outcomesChanges;

    public RectTransform position;
    /// <summary>
    /// Parallel to outcomeInventoryItem: slot i of each list serves outcome i, so both lists need
    /// at least as many entries as the outcomes passed in.
    /// </summary>
    public List<GameObject> outcomesGameObjects;
    public List<InventoryItem> outcomeInventoryItem;

    private SimpleObjectPooler pooler;

    [SerializeField]
    [Header("Header Panel")]
    private InventoryItem headerPanel;

    [Header("Research Outcome")] public GameObject researchReward;
    [SerializeField] private InventoryItem researchOutcomeInventory;
    
    [Header("Expedition Outcome")]
    [SerializeField] private GameObject expeditionReward;
    [SerializeField] private InventoryItem expeditionInventory;

    public RectTransform[] layoutGroups;

    [SerializeField]
    [Header("Highlights")]
    private Image parentImage;

    /// <summary>
    /// Index 0 is the normal colour and index 1 the hover colour, so at least two entries are
    /// required.
    /// </summary>
    [SerializeField] private Color[] highlightColours;

    public void PopulateNotification(object item, List<EventOutcome> outcomes = null)
    {
        //deactivate the outcome panels
        DeactivateOutcomes();

        // Items that are not an EventBase skip the header and the outcomes, so only the panels
        // hidden above and the timed return apply.
        if (item is EventBase)
        {
            //research event node
            EventBase researchNode = (EventBase)item;
            headerPanel.textItemsTMP[0].text = LocalizationManager.Localize(researchNode.eventActivateMessage.messageHeaderTextKey, researchNode.eventActivateMessage.messageHeaderTextValuesForInjection);
            headerPanel.imagesItems[0].color = UIStyle.Instance.GetColour(UIColours.Turquoise);
            headerPanel.imagesItems[1].sprite = UIStyle.Instance.GetSprite(UISprites.MainObjective);
            headerPanel.imagesItems[3].color = UIStyle.Instance.GetColour(UIColours.Turquoise);

            DisplayOutcomes(outcomes);

        }

        RebuildUILayouts();
        
        //use invoker
        Invoker.InvokeDelayed(this.DestroyNotification, 8 * 1f);
    }

    /// <summary>
    /// A null list shows nothing. Outcomes with DisplayOutcome false leave their slot hidden.
    /// </summary>
    private void DisplayOutcomes(List<EventOutcome> outcomes)
    {
        //populate the outcomes the player will gain from the selected decision
        if (outcomes != null)
        {
            for (int i = 0; i < outcomes.Count; i++)
            {
                if (outcomes[i].DisplayOutcome == true)
                {
                    // Research outcomes go to the single research panel and leave slot i hidden; a
                    // second research outcome overwrites the first.
                    if (outcomes[i].isResearchOutcome)
                    {
                        researchReward.SetActive(true);
                        outcomesChanges.PopulateResearchOutcome(researchOutcomeInventory, outcomes[i]);

                        continue;
                    }

                    outcomesGameObjects[i].SetActive(true);
                    outcomesChanges.OutcomeStyleUpdates(outcomeInventoryItem[i], outcomes[i]);
                }
            }
        }
    }

    public void PopulateIgnoreAlert()
    {
        DeactivateOutcomes();

        researchReward.SetActive(false);

        RebuildUILayouts();

        // Besides this item's own layouts, the shared notification container is rebuilt so the
        // stack around it resizes.
        LayoutRebuilder.ForceRebuildLayoutImmediate(SceneReferenceController.SR.menuController.menuControllerMissionRewards.notificationContentParentRect);

        Invoker.InvokeDelayed(this.DestroyNotification, 6 * 1f);

    }

    public void DeactivateOutcomes()
    {
        //deactivate each 
        for (int i = 0; i < outcomesGameObjects.Count; i++)
        {
            outcomesGameObjects[i].SetActive(false);
        }

        researchReward.SetActive(false);
    }

    public void SetUpPool(SimpleObjectPooler _pooler)
    {
        pooler = _pooler;
    }


    /// <summary>
    /// Waits in unscaled real time, so a paused game still counts down before the object is
    /// returned to the pool.
    /// </summary>
    public IEnumerator DestroyNotification(float timeToPool = 6f)
    {
        yield return new WaitForSecondsRealtime(timeToPool);

        var timerPool = pooler;
        timerPool?.ReturnObjectToPool("MissionReward", gameObject);
    }

    //called by other scripts when we already know that a notification is ready to be pooled.
    public void DestroyNotification()
    {
        // Stopping coroutines first cancels a pending hover-exit timer, so the object is not
        // returned to the pool a second time later.
        StopAllCoroutines();
        var timerPool = pooler;
        timerPool?.ReturnObjectToPool("MissionReward", gameObject);
    }


    public void CloseNotification()
    {
        var timerPool = pooler;
        timerPool?.ReturnObjectToPool("MissionReward", gameObject);
    }

    public void OnHoverEnter()
    {
        parentImage.color = highlightColours[1];
        // Cancels the timed return while the pointer is over the notification.
        StopAllCoroutines();
    }

    public void OnHoverExit()
    {
        parentImage.color = highlightColours[0];
        // Leaving restarts a 3-second countdown rather than the original delay.
        StartCoroutine(DestroyNotification(3f));
    }

    public void RebuildUILayouts()
    {
        for(int i = 0; i < layoutGroups.Length; i++)
        {
            // Forced immediate rebuilds make panels activated this frame take their sizes at once,
            // instead of waiting for the next layout pass.
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroups[i]);
        }
    }
}
