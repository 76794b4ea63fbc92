/*
 * Base for spawned dialogs: instantiates a prefab and returns its component, and Dismiss
 * unregisters notifications and destroys the object.
 */
using UnityEngine;

public class PresentableGameObject : MonoBehaviour
{

  protected static T LoadPrefab<T>()
  {
    return LoadPrefab<T>("Prefabs/Dialogs/" + typeof(T).Name);
  }

  protected static T LoadPrefab<T>(string prefabPath)
  {
    GameObject prefab = Resources.Load<GameObject>(prefabPath);
    GameObject newObject =  GameObject.Instantiate(prefab);
    return newObject.GetComponent<T>();
  }
	
  public virtual void Dismiss()
  {
    NotificationManager.RemoveObserver(this);
    // Unity reports a destroyed object as null here, so destruction is skipped in that case.
    if (this == null)
    {
      return;
    }
    GameObject.DestroyObject(gameObject);
  }
}
