/*
 * Base for bet control buttons: each enable makes the button interactable, and subclasses react
 * when a forced submit is announced.
 */
using UnityEngine;

public abstract class BetControlButton : SimpleButton
{
	[SerializeField]
	protected GameController gameController;

	void Start()
	{
		NotificationManager.AddObserver("FTUEController.ForceSubmitNotification", n =>
		{
			OnForceSubmit();
		});
	}

	void OnEnable()
	{
		button.interactable = true;
	}

	void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
	}

	protected abstract void OnForceSubmit();
}
