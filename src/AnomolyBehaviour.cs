/*
 * Plays the retract animation and schedules this object's timed destruction after one third of the
 * retract clip's length.
 */
using UnityEngine;
using Animator = UnityEngine.Animator;

public class AnomalyBehaviour : MonoBehaviour
{
    public Animator animator;

    public TimedDestroy td;

    public void Retract()
    {
        animator.Play("retract");
        foreach(AnimationClip a in animator.runtimeAnimatorController.animationClips)
        {
            if (a.name == "retract")
            {
                // For a retract clip of 1.5 seconds the destruction is scheduled after 0.5
                // seconds.
                td.Activate(a.length / 3);
            }
        }
    }
}
