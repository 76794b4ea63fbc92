using UnityEngine;

public class VFXCompleteDismissDialog : StateMachineBehaviour
{
	/// <summary>
	/// The animator must sit inside a PresentableGameObject; when this state is entered, that dialog
	/// is dismissed.
	/// </summary>
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.GetComponentInParent<PresentableGameObject>().Dismiss();
	}
}
