/*
 * Raises the Enabled and Disabled UnityEvents whenever this component is enabled or disabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class UIEventHelper : MonoBehaviour
{
    public UnityEvent Enabled;
    public UnityEvent Disabled;

    private void OnEnable()
    {
        Enabled?.Invoke();
    }

    private void OnDisable()
    {
        Disabled?.Invoke();
    }
}
