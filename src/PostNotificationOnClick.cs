/*
 * Posts a named notification when the button is clicked, either at once or after the delay set on
 * the component.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PostNotificationOnClick : MonoBehaviour
{
  public string notificationId;
  public float delay;

  private void Start()
  {
    // A null id leaves the button without a listener, so clicks post nothing.
    if (notificationId != null)
    {
      GetComponent<Button>().onClick.AddListener(HandleClick);
    }
  }

  private void HandleClick()
  {
    if (delay > 0f)
    {
      AppController.RunAfterDelay(delay, () => {
        PostNotification();
      });
    }
    else
    {
      PostNotification();
    }
  }

  private void PostNotification()
  {
    NotificationManager.PostNotification(notificationId);
  }
}
