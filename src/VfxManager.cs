/*
 * Base class for the scene VFX managers. CreateEffect instantiates a VisualEffect prefab,
 * optionally under a canvas or at a world position, and stores the handler on the instance.
 * ShowEffect wraps that: it creates a WaitForEffectCompletion, assigns it to the instance's wait
 * field and returns the same object to the caller.
 */
using System;
using UnityEngine;

public class VfxManager : MonoBehaviour
{
	/// <summary>
	/// The only static overload; it keeps the position stored in the prefab.
	/// </summary>
	protected static T CreateEffect<T>(T prefab, Action handler = null) where T : VisualEffect
	{
		T effect = Instantiate(prefab);

		effect.handler = handler;

		return effect;
	}

	protected T CreateEffect<T>(T prefab, Vector3 position, Action handler) where T : VisualEffect
	{
		T effect = Instantiate(prefab);

		effect.handler = handler;

		effect.transform.position = position;

		return effect;
	}

	protected T CreateEffect<T>(T prefab, Vector3 position, Canvas canvas, Action handler) where T : VisualEffect
	{
		// Instantiating with a parent places the prefab relative to the canvas. The next
		// assignment then sets the world position.
		T effect = Instantiate(prefab, canvas.transform);

		effect.handler = handler;

		effect.transform.position = position;

		return effect;
	}

	protected T CreateEffect<T>(T prefab, Canvas canvas, Action handler) where T : VisualEffect
	{
		T effect = Instantiate(prefab, canvas.transform);

		effect.handler = handler;

		return effect;
	}

	protected WaitForEffectCompletion ShowEffect(VisualEffect prefab, Vector3 position, Canvas canvas, Action handler)
	{
		WaitForEffectCompletion waitCompletion = new WaitForEffectCompletion();
		CreateEffect(prefab, position, canvas, handler).wait = waitCompletion;
		return waitCompletion;
	}

	protected WaitForEffectCompletion ShowEffect(VisualEffect prefab, Vector3 position, Action handler = null)
	{
		// A null prefab returns GetCompleted() and creates nothing, leaving the handler unused.
		if (prefab == null)
		{
			return WaitForEffectCompletion.GetCompleted();
		}
		WaitForEffectCompletion waitCompletion = new WaitForEffectCompletion();
		CreateEffect(prefab, position, handler).wait = waitCompletion;
		return waitCompletion;
	}

	protected WaitForEffectCompletion ShowEffect(VisualEffect prefab, Action handler = null)
	{
		if (prefab == null)
		{
			return WaitForEffectCompletion.GetCompleted();
		}
		WaitForEffectCompletion waitCompletion = new WaitForEffectCompletion();
		CreateEffect(prefab, handler).wait = waitCompletion;
		return waitCompletion;
	}
}
