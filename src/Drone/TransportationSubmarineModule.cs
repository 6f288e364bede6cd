/*
 * Carries crew for a transport drone along a TransportationRoute. SetUpRoute keeps a route that
 * has a destination dock; otherwise it warps the crew straight to the destination building.
 * OnArrival takes the dock's next pending route, OnDeparture disembarks the crew and clears the
 * route, and OnDestroy disembarks any crew still aboard before telling the crew navigation
 * manager. Loading only rebuilds the unit's state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TransportationSubmarineModule : MonoBehaviour, ISaveable
{
    [Serializable]
    public struct SavableEntityData
    {
        public string msg;
    }

    public TransportationRoute currentTransportationRoute = new TransportationRoute();
    public int maxCarryCrew;

    /// <summary>
    /// In the warp case the current route is left unchanged.
    /// </summary>
    public void SetUpRoute(TransportationRoute transportationRoute)
    {
        if (transportationRoute.destinationDock != null)
        {
            currentTransportationRoute = transportationRoute;
        }
        else
        {
            SceneReferenceController.SR.crewManager.crewNavigationManager.WarpCrewToDestination(transportationRoute.destinationBuildingModule, transportationRoute.crew.crewObject);
        }
    }

    public void OnArrival(DockModule dockModule)
    {
        TransportationRoute transportationRoute = dockModule.pendingRoutes.Dequeue();

        SetUpRoute(transportationRoute);
    }

    /// <summary>
    /// Call only with a route set, since currentTransportationRoute is read before it is cleared.
    /// </summary>
    public void OnDeparture()
    {
        SceneReferenceController.SR.crewManager.crewNavigationManager.DisembarkCrewToDock(currentTransportationRoute);
        currentTransportationRoute = null;
    }

    public object SaveData()
    {
        return new TransportationSubmarineModule.SavableEntityData() { msg = "Please work" };
    }

    public void LoadData(object loadData)
    {
        ControllableUnit unit = GetComponent<ControllableUnit>();
        unit.controllableUnitManager.LoadState(unit);
    }

    /// <summary>
    /// Crew are disembarked before the manager is notified, so a destroyed drone leaves no crew on
    /// board.
    /// </summary>
    public void OnDestroy()
    {
        if (currentTransportationRoute != null && currentTransportationRoute.crew != null)
        {
            OnDeparture();
        }

        SceneReferenceController.SR.crewManager.crewNavigationManager.OnTransportDroneDestroyed();
    }
}
