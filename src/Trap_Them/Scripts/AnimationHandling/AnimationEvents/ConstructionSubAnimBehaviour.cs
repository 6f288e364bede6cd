/*
 * On leaving a state while "Constructing" is true, plays "Both_Arms" with roughly
 * chanceOfVariation percent probability.
 */
using UnityEngine;

public class ConstructionSubAnimBehaviour : StateMachineBehaviour
{
	public float chanceOfVariation;

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (animator.GetBool("Constructing") && Random.Range(0f, 100f) <= chanceOfVariation)
		{
			animator.Play("Both_Arms");
		}
	}
}
