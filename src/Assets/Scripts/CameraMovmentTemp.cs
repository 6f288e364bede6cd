/*
 * Pans the rig's cameraParentTarget across the ground each time UpdateMovement is called, then
 * clamps it to a rectangular world X/Z range. Input comes from cameraController.inputController. A
 * drag vector that is large enough translates the target directly and wipes any built-up glide.
 * Otherwise ApplyCameraMovement steers along the child camera's flattened right and forward axes,
 * either at full MaxSpeed or, when isAcceleration is set and the build is not the console version,
 * at a per-axis speed ramped by DirectionalAcceleration. That path applies the same offsets to
 * cameraOrbitRaycaster as to the pan target.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

public class CameraMovmentTemp : MonoBehaviour
{
	[Header("Camera Controller")]
	public CameraController cameraController;
	/// <summary>
	/// Upper length of the per-call drag translation in UpdateMovement.
	/// </summary>
	private float maxRightClickSpeed = 30f;
	/// <summary>
	/// Multiplier applied by the MaxSpeed getter; at 1 it leaves speed unchanged.
	/// </summary>
	public float currentShiftMult = 1f;
	public float maxShiftMult = 1.5f;

	public bool isAcceleration;

	[Header("Properties")]
	[SerializeField]
	[Range(0f, 500f)]
	private float maxSpeed;

	[Range(0f, 5f)]
	public float deaccelerationRate;

	[Range(0f, 5f)]
	public float accelerationRate;

	private Vector2 direction;

	private Vector2 accelerations;

	private float acceleration;

	/// <summary>
	/// Per-axis ramp values that DirectionalAcceleration keeps within -1..1. A positive LR value
	/// moves along the camera's left, and a positive FB value (next field) moves along its back.
	/// </summary>
	private float accelerationLR;

	private float accelerationFB;

	/// <summary>
	/// True while directional input is held, so ApplyCameraMovement can zero acceleration on the
	/// first frame of a new press.
	/// </summary>
	private bool isFirstPress;

	/// <summary>
	/// These world bounds clamp the pan target here and the orbit pivot in
	/// CameraOrbitFunctionality.
	/// </summary>
	public float minWorldXRestriction;

	public float minWorldZRestriction;

	public float maxWorldXRestriction;

	public float maxWorldZRestriction;

	/// <summary>
	/// The getter scales the stored base speed by currentShiftMult, e.g. 100 * 1.5 = 150. The
	/// setter stores the value unscaled, so assigning the getter's result back would compound the
	/// multiplier.
	/// </summary>
	public float MaxSpeed
	{
		get
		{
			return maxSpeed * currentShiftMult;
		}
		set
		{
			maxSpeed = value;
		}
	}

	public void UpdateMovement()
	{
		Vector2 movementVector2NoAcceleration = cameraController.inputController.movementVector2NoAcceleration;
		// A squared length above 0.01 means a drag vector longer than 0.1. Smaller values fall
		// through to ApplyCameraMovement.
		if (movementVector2NoAcceleration.sqrMagnitude > 0.01f)
		{
			Vector3 vector = new Vector3(movementVector2NoAcceleration.x, 0f, movementVector2NoAcceleration.y);
			// Caps the step at maxRightClickSpeed. This step is not multiplied by
			// cameraController.time, and only cameraParentTarget moves.
			vector = Vector3.ClampMagnitude(vector, maxRightClickSpeed);
			cameraController.cameraParentTarget.transform.Translate(vector, Space.World);
			// Zeroing both ramps keeps leftover glide from the acceleration path from resuming
			// once the drag ends.
			accelerationLR = 0f;
			accelerationFB = 0f;
		}
		else
		{
			ApplyCameraMovement();
		}
		// X and Z are clamped independently after either movement path, and Y is left alone.
		// Because of the else-if, a coordinate is compared with the minimum only when it is below
		// the maximum.
		if (cameraController.cameraParentTarget.transform.position.x >= maxWorldXRestriction)
		{
			cameraController.cameraParentTarget.transform.position = new Vector3(maxWorldXRestriction, cameraController.cameraParentTarget.transform.position.y, cameraController.cameraParentTarget.transform.position.z);
		}
		else if (cameraController.cameraParentTarget.transform.position.x <= minWorldXRestriction)
		{
			cameraController.cameraParentTarget.transform.position = new Vector3(minWorldXRestriction, cameraController.cameraParentTarget.transform.position.y, cameraController.cameraParentTarget.transform.position.z);
		}
		if (cameraController.cameraParentTarget.transform.position.z >= maxWorldZRestriction)
		{
			cameraController.cameraParentTarget.transform.position = new Vector3(cameraController.cameraParentTarget.transform.position.x, cameraController.cameraParentTarget.transform.position.y, maxWorldZRestriction);
		}
		else if (cameraController.cameraParentTarget.transform.position.z <= minWorldZRestriction)
		{
			cameraController.cameraParentTarget.transform.position = new Vector3(cameraController.cameraParentTarget.transform.position.x, cameraController.cameraParentTarget.transform.position.y, minWorldZRestriction);
		}
	}

	private void ApplyCameraMovement()
	{
		direction = cameraController.inputController.movementVector2;
		// Any input raises acceleration toward MaxSpeed; no input lowers it toward 0 and clears
		// isFirstPress.
		if (direction.sqrMagnitude > 0f)
		{
			if (!isFirstPress)
			{
				isFirstPress = true;
				acceleration = 0f;
			}
			acceleration += accelerationRate * cameraController.time;
			acceleration = Mathf.Clamp(acceleration, 0f, MaxSpeed);
		}
		else
		{
			isFirstPress = false;
			acceleration -= accelerationRate * cameraController.time;
			acceleration = Mathf.Clamp(acceleration, 0f, MaxSpeed);
		}
		// Caps the input length at 1, so diagonal input such as (1,1) is no faster than a single
		// axis.
		if (direction.sqrMagnitude > 1f)
		{
			direction = direction.normalized;
		}
		DirectionalAcceleration();
		// The input is negated here and the camera axes below are negated too, so the two cancel.
		// Positive direction.x moves right and positive direction.y moves forward.
		Vector3 vector = new Vector3(0f - direction.x, 0f, 0f - direction.y);
		Vector3 vector2 = -cameraController.cameraChild.transform.forward;
		Vector3 vector3 = -cameraController.cameraChild.transform.right;
		// Dropping Y keeps panning horizontal even when the camera is pitched down.
		vector2.y = 0f;
		vector3.y = 0f;
		// Direct path: each flattened axis moves by MaxSpeed times cameraController.time, with no
		// ramp.
		if (!isAcceleration || VersionController.VC.isConsoleVersion)
		{
			cameraController.cameraParentTarget.transform.Translate(vector3 * vector.x * MaxSpeed * cameraController.time, Space.World);
			cameraController.cameraParentTarget.transform.Translate(vector2 * vector.z * MaxSpeed * cameraController.time, Space.World);
			cameraController.cameraOrbitRaycaster.transform.Translate(vector3 * vector.x * MaxSpeed * cameraController.time, Space.World);
			cameraController.cameraOrbitRaycaster.transform.Translate(vector2 * vector.z * MaxSpeed * cameraController.time, Space.World);
			return;
		}
		accelerations = new Vector2(accelerationLR, accelerationFB);
		// Normalizing when both ramps are near 1 keeps diagonal speed at MaxSpeed instead of about
		// 1.41 times it.
		if (accelerations.sqrMagnitude > 1f)
		{
			accelerations = accelerations.normalized;
		}
		cameraController.cameraParentTarget.transform.Translate(vector3.normalized * accelerations.x * MaxSpeed * cameraController.time, Space.World);
		cameraController.cameraParentTarget.transform.Translate(vector2.normalized * accelerations.y * MaxSpeed * cameraController.time, Space.World);
		cameraController.cameraOrbitRaycaster.transform.Translate(vector3.normalized * accelerations.x * MaxSpeed * cameraController.time, Space.World);
		cameraController.cameraOrbitRaycaster.transform.Translate(vector2.normalized * accelerations.y * MaxSpeed * cameraController.time, Space.World);
	}

	/// <summary>
	/// Eases accelerationLR and accelerationFB toward +1 or -1, always opposite in sign to the
	/// input axis, and toward 0 at deaccelerationRate when that axis is idle. If a ramp currently
	/// points the other way, its step is doubled so it reverses faster. With accelerationRate 2 and
	/// time 0.1, the step is 0.4 on a reversal and 0.2 otherwise.
	/// </summary>
	public void DirectionalAcceleration()
	{
		if (direction.x < 0f)
		{
			if (accelerationLR < 0f)
			{
				accelerationLR = Mathf.MoveTowards(accelerationLR, 1f, accelerationRate * 2f * cameraController.time);
			}
			else
			{
				accelerationLR = Mathf.MoveTowards(accelerationLR, 1f, accelerationRate * cameraController.time);
			}
		}
		else if (direction.x > 0f)
		{
			if (accelerationLR > 0f)
			{
				accelerationLR = Mathf.MoveTowards(accelerationLR, -1f, accelerationRate * 2f * cameraController.time);
			}
			else
			{
				accelerationLR = Mathf.MoveTowards(accelerationLR, -1f, accelerationRate * cameraController.time);
			}
		}
		else
		{
			accelerationLR = Mathf.MoveTowards(accelerationLR, 0f, deaccelerationRate * cameraController.time);
		}
		if (direction.y < 0f)
		{
			if (accelerationFB < 0f)
			{
				accelerationFB = Mathf.MoveTowards(accelerationFB, 1f, accelerationRate * 2f * cameraController.time);
			}
			else
			{
				accelerationFB = Mathf.MoveTowards(accelerationFB, 1f, accelerationRate * cameraController.time);
			}
		}
		else if (direction.y > 0f)
		{
			if (accelerationFB > 0f)
			{
				accelerationFB = Mathf.MoveTowards(accelerationFB, -1f, accelerationRate * 2f * cameraController.time);
			}
			else
			{
				accelerationFB = Mathf.MoveTowards(accelerationFB, -1f, accelerationRate * cameraController.time);
			}
		}
		else
		{
			accelerationFB = Mathf.MoveTowards(accelerationFB, 0f, deaccelerationRate * cameraController.time);
		}
	}
}
