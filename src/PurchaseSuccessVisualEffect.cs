/*
 * Moves its particle object to the world origin, points the first manipulator at targetPosition,
 * and calls Finished after duration seconds.
 */
using System.Collections;
using ParticlePlayground;
using UnityEngine;


public class PurchaseSuccessVisualEffect : VisualEffect
{
	[System.NonSerialized]
	public int amount;

	[System.NonSerialized]
	public Vector3 targetPosition;

	[SerializeField]
	private PlaygroundParticlesC particleSystem;
	[SerializeField]
	private float duration = 0.5f;

	private IEnumerator Start()
	{
		particleSystem.gameObject.transform.position = Vector3.zero;

		particleSystem.manipulators[0].transform.position = targetPosition;

		yield return new WaitForSeconds(duration);

		Finished();
	}
}
