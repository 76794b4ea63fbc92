using System;
using UnityEngine;

// A one-shot effect prefab. Whatever ends it (its animation, or a subclass's own timer) calls
// Finished, which releases the handler and anyone waiting, then removes the effect.
public class VisualEffect : MonoBehaviour
{
	public Action handler;

	public WaitForEffectCompletion wait;

	public void Finished()
	{
		if (handler != null)
		{
			handler();
		}
		if (wait != null)
		{
			wait.Complete();
		}
		Destroy(gameObject);
	}
}
