/*
 * Holds the data for path checks: a destination with its building and elevator modules, and a
 * dock-routed variant.
 */
using UnityEngine;

public class CheckPathDetails
{
	public Vector3 destinationPosition;
	public BuildingModule endDestinationBuildingModule;
    public ElevatorModule elevatorModule;
}

public class CheckPathViaDockDetails
{
	public CheckPathDetails originDockPath;
	public BuildingModule originDock;
	public TransportationRoute transportationRoute;
}
