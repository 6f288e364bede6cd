/*
 * Holds a building's name, its power-required text and a connection-removal button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerGeneratorScrollViewPrefab : MonoBehaviour
{
    public Text buildingNameText;
    public Text powerRequiredText;
    public Button removeConnection;
}
