/*
 * Completes a vehicle task once a controllable unit of the configured submarine type exists.
 * TaskEnter checks the current unit list, and otherwise listens for additions to that collection
 * until TaskComplete stops listening.
 */
using System.Collections.Specialized;
using System.Linq;

public class ConstructVehicleTaskBase : EventTaskBase {
    public SubmarineType submarineType;

    public override void TaskEnter() {
        if(SceneReferenceController.SR.controllableUnitManager.controllableUnits.Where(x => x.submarineType == submarineType).ToList().Count > 0) {
            TaskComplete();
            return;
        }
        SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged += EventUpdate;
    }

    public void EventUpdate(object sender, NotifyCollectionChangedEventArgs args) {
        var newItems = args.NewItems;
        // Removals and resets carry no NewItems, so only additions can complete the task.
        if (newItems == null) return;

        for (int i = 0; i < newItems.Count; i++) {

            if (((ControllableUnit)newItems[i]).submarineType == submarineType) {
                TaskComplete();
            }

        }
    }

    public override void TaskComplete() {
        base.TaskComplete();
        SceneReferenceController.SR.controllableUnitManager.controllableUnits.CollectionChanged -= EventUpdate;
    }
}
