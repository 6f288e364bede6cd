/*
 * Orbits the camera rig around a ground pivot, either spinning it with a yaw axis input or
 * rotating it freely while the middle mouse button is held. Each CameraOrbit call first drops the
 * pivot (cameraOrbitTarget) onto the terrain under cameraOrbitRaycaster, clamped to
 * CameraMovmentTemp's world bounds. Middle-mouse orbiting relies on state stored on
 * cameraController between calls. While the button is up, the pivot is re-aimed along the view and
 * the distance and pivot height are recorded; on the first pressed frame, the current rotation is
 * locked. Both modes place cameraParentTarget at that distance from the pivot and at least 10
 * units above the sampled terrain.
 */
using UnityEngine;

public class CameraOrbitFunctionality : MonoBehaviour
{
	[Header("Camera Controller")]
	public CameraController cameraController;

	public void CameraOrbit()
	{
		float num = 0f;
		float num2 = 0f;
		SetOrbitPosition();
		// Any nonzero axis value takes the yaw-only path, which keeps the current pitch and the
		// locked distance.
		if (cameraController.inputController.orbitVector2.x > 0f || cameraController.inputController.orbitVector2.x < 0f)
		{
			num2 = cameraController.inputController.orbitVector2.x;
			float x = cameraController.cameraChild.transform.eulerAngles.x;
			float y = cameraController.cameraParent.transform.eulerAngles.y;
			// The sign is flipped, so positive input turns the rig the opposite way around the
			// pivot.
			y += (0f - cameraController.qESensitivity * num2) * cameraController.time;
			Quaternion quaternion = Quaternion.Euler(x, y, 0f);
			Vector3 vector = new Vector3(0f, 0f, 0f - cameraController.lockedCameraZoomDistance);
			Vector3 vector2 = quaternion * vector + cameraController.cameraOrbitTarget.transform.position;
			float num3 = cameraController.objectPlacement.terrainUtilities.SampleTerrainHeight(vector2);
			float num4 = 10f;
			// Terrain clearance: if the orbit point would sit less than 10 units above the ground,
			// only its height is raised. For example, ground at 50 and a candidate y of 55 give y
			// 60.
			if (vector2.y >= num3 + num4)
			{
				cameraController.cameraParentTarget.transform.position = vector2;
				return;
			}
			Vector3 position = new Vector3(vector2.x, num3 + num4, vector2.z);
			cameraController.cameraParentTarget.transform.position = position;
		}
		else
		{
			// Button up: refresh the pivot and snapshot the distance and pivot height, so the next
			// drag starts from where the camera is.
			if (cameraController.inputController.middleMouseInputValue == 0f)
			{
				SetOrbitPivotRaycastPosition();
				// firstToggleOrbit is false only after a drag has run. In that case the target is
				// first snapped to the parent's current position, and the distance below is
				// measured from there.
				if (!cameraController.firstToggleOrbit)
				{
					cameraController.cameraParentTarget.transform.position = cameraController.cameraParent.transform.position;
				}
				cameraController.firstToggleOrbit = true;
				cameraController.lockedCameraZoomDistance = Vector3.Distance(cameraController.cameraOrbitTarget.transform.position, cameraController.cameraParentTarget.transform.position);
				cameraController.lockedCameraZoomYPosition = cameraController.cameraOrbitTarget.transform.position.y;
			}
			if (cameraController.inputController.middleMouseInputValue > 0f)
			{
				num2 = cameraController.inputController.middleMouseDeltaValue.x;
				// The vertical mouse delta is negated before it becomes pitch.
				num = 0f - cameraController.inputController.middleMouseDeltaValue.y;
				float x2 = cameraController.cameraChild.transform.eulerAngles.x;
				float y2 = cameraController.cameraParent.transform.eulerAngles.y;
				Quaternion quaternion2 = Quaternion.Euler(x2, y2, 0f);
				// On the first pressed frame the existing rotation is locked, so a press with no
				// movement leaves the pose unchanged.
				if (cameraController.firstToggleOrbit)
				{
					cameraController.firstToggleOrbit = false;
					cameraController.lockedRotation = quaternion2;
				}
				// Both axes use pitchSensitivity, and pitch is then limited by ClampPitchAngle.
				x2 += cameraController.pitchSensitivity * num * cameraController.time;
				y2 += cameraController.pitchSensitivity * num2 * cameraController.time;
				x2 = cameraController.ClampPitchAngle(x2);
				quaternion2 = Quaternion.Euler(x2, y2, 0f);
				// lockedRotation changes only when the mouse moved, so a still mouse holds the
				// last orbit pose.
				if (num != 0f || num2 != 0f)
				{
					cameraController.lockedRotation = quaternion2;
				}
				Vector3 vector3 = new Vector3(0f, 0f, 0f - cameraController.lockedCameraZoomDistance);
				// Pins the pivot's height to the value captured while the button was up,
				// overriding the terrain height SetOrbitPosition just gave it.
				cameraController.cameraOrbitTarget.transform.position = new Vector3(cameraController.cameraOrbitTarget.transform.position.x, cameraController.lockedCameraZoomYPosition, cameraController.cameraOrbitTarget.transform.position.z);
				Vector3 vector4 = cameraController.lockedRotation * vector3 + cameraController.cameraOrbitTarget.transform.position;
				float num5 = cameraController.objectPlacement.terrainUtilities.SampleTerrainHeight(vector4);
				float num6 = 10f;
				if (vector4.y >= num5 + num6)
				{
					cameraController.cameraParentTarget.transform.position = vector4;
					return;
				}
				Vector3 position2 = new Vector3(vector4.x, num5 + num6, vector4.z);
				cameraController.cameraParentTarget.transform.position = position2;
			}
		}
	}

	private void SetOrbitPosition()
	{
		// Casts straight down up to 1000 units on the terrain mask. On a miss, the pivot keeps its
		// last position.
		if (Physics.Raycast(cameraController.cameraOrbitRaycaster.transform.position, -Vector3.up, out cameraController.orbitRaycastHit, 1000f, cameraController.terrainLayerMask))
		{
			cameraController.cameraOrbitTarget.transform.position = GetOrbitTargetTrasnformPosition(cameraController.orbitRaycastHit);
		}
	}

	private void SetOrbitPivotRaycastPosition()
	{
		// Casts along the view direction and copies only X and Z of the hit, so the raycaster
		// keeps its own height for the downward cast.
		if (Physics.Raycast(cameraController.cameraChild.transform.position, cameraController.cameraChild.transform.forward, out cameraController.orbitRaycastHit, 1000f, cameraController.terrainLayerMask))
		{
			cameraController.cameraOrbitRaycaster.transform.position = new Vector3(cameraController.orbitRaycastHit.point.x, cameraController.cameraOrbitRaycaster.transform.position.y, cameraController.orbitRaycastHit.point.z);
		}
	}

	/// <summary>
	/// Copies the hit point and clamps X and Z into the pan bounds, in the same max-then-min order
	/// as UpdateMovement.
	/// </summary>
	public Vector3 GetOrbitTargetTrasnformPosition(RaycastHit raycastHit)
	{
		Vector3 result = new Vector3(raycastHit.point.x, raycastHit.point.y, raycastHit.point.z);
		if (result.x >= cameraController.cameraMovmentTemp.maxWorldXRestriction)
		{
			result.x = cameraController.cameraMovmentTemp.maxWorldXRestriction;
		}
		else if (result.x <= cameraController.cameraMovmentTemp.minWorldXRestriction)
		{
			result.x = cameraController.cameraMovmentTemp.minWorldXRestriction;
		}
		if (result.z >= cameraController.cameraMovmentTemp.maxWorldZRestriction)
		{
			result.z = cameraController.cameraMovmentTemp.maxWorldZRestriction;
		}
		else if (result.z <= cameraController.cameraMovmentTemp.minWorldZRestriction)
		{
			result.z = cameraController.cameraMovmentTemp.minWorldZRestriction;
		}
		return result;
	}
}
