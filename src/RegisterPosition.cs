/*
 * On Start and every frame, publishes this object's world position to PositionManager under key,
 * so a moving object stays current. A null key is skipped.
 */
using UnityEngine;

public class RegisterPosition : MonoBehaviour
{
	public string key;

	Vector3 lastPosition;

	private void Start()
	{
		if(key != null)
		{
			this.UpdatePosition();
		}
	}

	private void Update()
	{
		if(key != null)
		{
			this.UpdatePosition();
		}
	}

	void UpdatePosition()
	{
		UpdatePosition(transform.position);
	}

	void UpdatePosition(Vector3 position)
	{
		lastPosition = position;
		PositionManager.RegisterPosition(key, lastPosition);
	}
}
