/*
 * UI button handlers that forward to the scene camera controller. One sends the camera to the
 * central hub module; the other two cycle backward or forward through outposts.
 */
using UnityEngine;

public class OutpostUIFunctions : MonoBehaviour
{
	public void ReturnToCentralHub()
	{
        SceneReferenceController.SR.cameraController.SendCameraToPosition(SceneReferenceController.SR.buildingManager.centralHubModule.transform);
	}

	public void MoveToPreviousOutpost()
	{
        SceneReferenceController.SR.cameraController.CycleThroughOutposts(forward: false);
	}

	public void MoveToNextOutpost()
	{
        SceneReferenceController.SR.cameraController.CycleThroughOutposts(forward: true);
	}
}
