using Cinemachine;
using PrimeTween;
using Steamworks;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = System.Random;
using System.Linq;
using UnityEngine.InputSystem;
using System.Timers;
using UnityEngine.EventSystems;
using UnityEngine.VFX;

public class PersistentInputSystem : MonoBehaviour
{
    public InputManager playerControls;

    /// <summary>
    /// Gamepads are disabled at start and again whenever any device is added, so a newly plugged
    /// gamepad is disabled as well. Reconnected devices are not disabled again here.
    /// </summary>
    public void Awake()
    {
         DisableAllGamepads();

        InputSystem.onDeviceChange +=
	(device, change) =>
	{
		switch (change)
		{
			case InputDeviceChange.Added:
				// New Device.
				DisableAllGamepads();
				break;
			case InputDeviceChange.Disconnected:
				// Device got unplugged.
				break;
			case InputDeviceChange.Reconnected:
				// Plugged back in.
				break;
			case InputDeviceChange.Removed:
				// Remove from Input System entirely; by default, Devices stay in the system once discovered.
				break;
			default:
				// See InputDeviceChange reference for other event types.
				break;
		}
	};
    }

    /// <summary>
    /// Copies the reference held by RebindController; call this again after that reference changes.
    /// </summary>
    public void UpdatePlayerControls()
    {
        playerControls = RebindController.inputManager;
    }

    public void DisableAllGamepads()
    {
        foreach (Gamepad device in Gamepad.all)
        {
            InputSystem.DisableDevice(device);
        }
    }
}
