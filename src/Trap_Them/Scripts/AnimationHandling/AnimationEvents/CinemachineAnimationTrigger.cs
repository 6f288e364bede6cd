/*
 * Exposes three parameterless public methods that forward to the shared cinemachine manager: one
 * switches to the cinematic camera, one switches to the game camera, and one ends the cutscene.
 */
using UnityEngine;

public class CinemachinaAnimationEvents : MonoBehaviour
{
	public void SwitchToCinematicCameraAnimationTrigger()
	{
		SceneReferenceController.SR.cineMachineManager.SwitchToCinematicCamera();
	}

	public void SwitchToGameCameraAnimationTrigger()
	{
		SceneReferenceController.SR.cineMachineManager.SwitchToGameCamera();
	}

	public void CutsceneEndAnimationTrigger()
	{
		SceneReferenceController.SR.cineMachineManager.CutSceneEnd();
	}
}
