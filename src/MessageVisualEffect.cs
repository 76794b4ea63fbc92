/*
 * Shows a text message at its own position through MessageController for displayDuration seconds,
 * then calls Finished. Subclasses can override GetDisplayMessage.
 */
using System.Collections;
using UnityEngine;

public class MessageVisualEffect : VisualEffect
{
	[SerializeField]
	protected string message;

	[SerializeField]
	private float displayDuration = 1f;

	IEnumerator Start()
	{
		MessageController.Show(GetDisplayMessage(), transform.position, displayDuration);
		yield return new WaitForSeconds(displayDuration);
		Finished();
	}

	protected virtual string GetDisplayMessage()
	{
		return message;
	}
}
