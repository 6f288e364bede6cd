/*
 * Holds UI Text references for a building's name and its oxygen status.
 */
using UnityEngine;
using UnityEngine.UI;

public class OxygenConnection : MonoBehaviour
{
    public Text buildingName;
    public Text oxygenStatus;
}
