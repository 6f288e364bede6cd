/*
 * Completes once the sonar tower has scanned any point of interest. This is checked on entry and
 * then on each addition to the scanned collection.
 */
using System.Collections.Specialized;


public class SonarTowerFindPOITask : EventTaskBase
{
    public override void TaskEnter()
    {
        if(SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.Count > 0)
        {
            TaskComplete();
            return;
        }

        SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.CollectionChanged += ScannedPOICheck;
    }

    public void ScannedPOICheck(object sender, NotifyCollectionChangedEventArgs args)
    {
        var newItems = args.NewItems;
        // Removals and resets carry no new items and are ignored.
        if (newItems != null)
        {
            for (int i = 0; i < newItems.Count; i++)
            {
                TaskComplete();
            }
        }
    }

    public override void TaskComplete()
    {
        base.TaskComplete();

        SceneReferenceController.SR.sonarTowerManager.scannedPointsOfInterest.CollectionChanged -= ScannedPOICheck;
    }
}
