/*
 * On state entry, calls Finished on the VisualEffect on the animator's object or a parent.
 */
using UnityEngine;

public class VfxCompleteOnEnterAnimationBehavior : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponentInParent<VisualEffect>().Finished();
	}
}
