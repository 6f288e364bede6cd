/*
 * Component holding only a fauna capture rate multiplier, which is 0.05 by default.
 */
using UnityEngine;

public class FaunaCaptureRateAttachmentModule : MonoBehaviour
{
	public float faunaCaptureRateMultiplier = 0.05f;
}
