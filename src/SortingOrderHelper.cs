/*
 * Assigns consecutive sorting orders to the listed renderers and returns the next free order.
 */
using UnityEngine;

public class SortingOrderHelper : MonoBehaviour
{
  [SerializeField]
  private Renderer[] objects;

  public int UpdateOrder(int startingOrder)
  {
    for (int index = 0; index < objects.Length; index++)
    {
      Renderer renderer = objects[index];
      if (renderer != null)
      {
        // Null slots still use up a number.
        renderer.sortingOrder = startingOrder + index;
      }
    }
    return startingOrder + objects.Length;
  }
}
