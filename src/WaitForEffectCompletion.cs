/*
 * Provides a coroutine yield that waits until Complete is called. GetCompleted returns an already
 * finished instance, so yielding it does not wait.
 */
using UnityEngine;

public class WaitForEffectCompletion : CustomYieldInstruction
{
	bool complete = false;
	public WaitForEffectCompletion() {}

	public override bool keepWaiting {
		get {
			return !complete;
		}
	}

	public void Complete ()
	{
		complete = true;
	}

	public static WaitForEffectCompletion GetCompleted ()
	{
		return new WaitForEffectCompletion () {
			complete = true
		};
	}
}
