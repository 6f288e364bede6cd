/*
 * Switches between a connection slot and an empty slot, so that after either call exactly one of
 * the two objects is active.
 */
using UnityEngine;

public class ConnectionFunctionButton : MonoBehaviour
{
    public GameObject connectionSlot;
    public GameObject emptySlot;

    public void CreateConnection()
    {
        connectionSlot.SetActive(true);
        emptySlot.SetActive(false);
    }

    public void CloseConnection()
    {
        connectionSlot.SetActive(false);
        emptySlot.SetActive(true);
    }
}
