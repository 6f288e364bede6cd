/*
 * Holds the Text component showing one UI entry's amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class CriticalCrewUIItem : MonoBehaviour
{
    public Text amountText;
}
