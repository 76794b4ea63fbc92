using UnityEngine;

public class VFXCompleteDismissDialog : StateMachineBehaviour
{
	/// <summary>
	/// The animator must sit inside a PresentableCanvas; when this state is entered, that canvas is
	/// dismissed.
	/// </summary>
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponentInParent<PresentableCanvas>().Dismiss();
	}
}
