/*
 * Plays the assigned particle system when TriggerParticles is called.
 */
using UnityEngine;

public class AnimationEventParticles : MonoBehaviour
{
	public ParticleSystem particles;
	public GameObject objectToDestroy;

	public void TriggerParticles()
	{
		particles.Play();
	}
}
