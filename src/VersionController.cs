/*
 * Keeps one static instance in VC and sends EventSystem navigation events only for the console
 * version.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class VersionController : MonoBehaviour
{
  public static VersionController VC;
  public bool isConsoleVersion;

  [SerializeField]
  private EventSystem eventSystem;
  private void Awake()
  {
    if (VC != null)
    {
      Destroy(VC);
    }
    else
    {
      VC = this;
    }

    // Runs in both branches, so the flag is applied on every Awake.
    eventSystem.sendNavigationEvents = isConsoleVersion;
  }

}
