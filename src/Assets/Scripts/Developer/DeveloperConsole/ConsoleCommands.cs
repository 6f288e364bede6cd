/*
 * Developer console commands, each overriding Operation to act on scene managers reached through
 * SceneReferenceController.SR and returning false when it rejects its input. They spawn a prefab
 * at the click controller's last terrain hit point, start darkness actions, queue a named event,
 * set the amount of every resource in range of the selected building's mining relay, and start a
 * threat wave.
 */
using System.Linq;
using UnityEngine;

using Scripts.Developer.DeveloperConsole;
using ZENTANIX.Save;

public class AnomalySpawnCommand : ConsoleCommand
{
    #region Variables
    public GameObject prefab;
    #endregion

    #region Unity Methods
    #endregion

    #region Command Behaviour
    public override bool Operation(string[] args)
    {
        Vector3 spawnPosition = SceneReferenceController.SR.clickController.raycastHitTerrain.point;
        GameObject anomaly = Instantiate(prefab, spawnPosition, Quaternion.identity);

        // ElementAtOrDefault yields null for a missing argument, so TryParse fails and that
        // rotation is skipped; the first integer turns the spawned object about its up axis by
        // that many degrees, the second about its right axis.
        if (int.TryParse(args.ElementAtOrDefault(0), out int xRotation))
        {

            anomaly.transform.Rotate(Vector3.up, xRotation);
        }

        if (int.TryParse(args.ElementAtOrDefault(1), out int zRotation))
        {

            anomaly.transform.Rotate(Vector3.right, zRotation);
        }
        return true;
    }


    #endregion
}
public class DarknessAttackCommand : ConsoleCommand
{
    #region Variables
    #endregion

    #region Unity Methods
    #endregion

    #region Command Behaviour
    public override bool Operation(string[] args)
    {
        SceneReferenceController.SR.threatManager.StartDarknessActions();

        return true;
    }
    #endregion
}

public class EventCommand : ConsoleCommand
{
    #region Variables
    #endregion

    #region Unity Methods
    #endregion

    #region Command Behaviour
    public override bool Operation(string[] args)
    {
        if (args.Length != 1)
        {
            return false;
        }
        // Event asset names are matched case-insensitively and null entries are skipped; the
        // queued item is a copy made by CreateCopyScriptableObject, not the asset in the list.
        EventBase desiredEvent = SceneReferenceController.SR.eventManager.eventTriggerManager.eventSCManager.allEvents.FirstOrDefault(x => x != null && x.name.ToLower() == args[0].ToLower());
        if (desiredEvent == null)
        {
            return false;
        }
        SceneReferenceController.SR.eventManager.AddEventToQueue(BTBUtilities.CreateCopyScriptableObject<EventBase>(desiredEvent));
        return true;
    }


    #endregion
}
public class SetResourcesToNumber : ConsoleCommand
{
    #region Variables
    #endregion

    #region Unity Methods
    #endregion

    #region Command Behaviour
    public override bool Operation(string[] args)
    {

        if (args.Length != 1)
        {
            return false;
        }
        if (!int.TryParse(args[0], out int number))
        {
            return false;
        }
        // Fails unless the building open in the menu has a mining relay module; every resource
        // type it reports in range then gets the given amount.
        if (SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.miningRelayModule == null)
        {
            return false;
        }
        var resource = SceneReferenceController.SR.menuController.menuControllerClickableObject.CurrentBuildingModule.miningRelayModule.GetInRangeResourceTypes();
        for(int i = 0; i < resource.Count; i++)
        {
            resource[i].ResourceAmount = number;
        }
        return true;
    }


    #endregion
}
public class ThreatAttackCommand : ConsoleCommand
{
    #region Variables
    #endregion

    #region Unity Methods
    #endregion

    #region Command Behaviour
    public override bool Operation(string[] args)
    {
        // Without a numeric first argument the wave starts with 0; the command reports success in
        // both cases.
        if (int.TryParse(args.ElementAtOrDefault(0), out int number))
        {
            SceneReferenceController.SR.threatManager.StartThreatWave(number);
            return true;
        }

        SceneReferenceController.SR.threatManager.StartThreatWave(0f);

        return true;
    }

    #endregion
}
