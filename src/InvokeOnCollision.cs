/*
 * Fires an inspector-configured event with no arguments whenever a 2D collision begins on this
 * object.
 */
using UnityEngine;
using UnityEngine.Events;

public class InvokeOnCollision : MonoBehaviour
{
  [System.Serializable]
  public class CollisionEvent : UnityEvent { }

  [SerializeField]
  private CollisionEvent onCollision;

  private void OnCollisionEnter2D(Collision2D coll)
  {
    if (onCollision != null)
    {
      onCollision.Invoke();
    }
  }
}
