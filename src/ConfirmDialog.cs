/*
 * Spawns a confirm dialog from its prefab and reports the choice once: Reset passes true, Dismiss
 * passes false, and either one then destroys the dialog.
 */
using UnityEngine;
using TMPro;
using System;

public class ConfirmDialog : PresentableGameObject
{
  private Action<bool> completionHandler;

  public static void Show(Action<bool> handler = null)
  {
    GameObject prefab = Resources.Load<GameObject>("Prefabs/Dialogs/ConfirmDialog");
    GameObject instance = GameObject.Instantiate(prefab);
    ConfirmDialog dialog = instance.GetComponent<ConfirmDialog>();
    dialog.completionHandler = handler;
  }

  public void Reset()
  {
    if (completionHandler != null)
    {
      completionHandler(true);
    }
    // Calls the base Dismiss directly so the override below does not also report false.
    base.Dismiss();
  }

  public override void Dismiss()
  {
    if (completionHandler != null)
    {
      completionHandler(false);
    }
    base.Dismiss();
  }
}
