/*
 * Spawns an error dialog from its prefab, fills in the message and the button caption, and runs
 * the optional handler when the dialog is dismissed.
 */
using UnityEngine;
using TMPro;
using System;

public class ErrorDialog : PresentableGameObject
{
  [SerializeField]
  private TMP_Text buttonTitle;
  [SerializeField]
  private TMP_Text errorMessageLabel;

  private Action completionHandler;

  public static void Show(string message, Action handler = null)
  {
    // The one-argument form uses "OK" as the button caption.
    Show(message, "OK", handler);
  }

  public static void Show(string message, string buttonTitle, Action handler = null)
  {
    GameObject prefab = Resources.Load<GameObject>("Prefabs/Dialogs/ErrorDialog");
    GameObject instance = GameObject.Instantiate(prefab);
    ErrorDialog dialog = instance.GetComponent<ErrorDialog>();
    dialog.completionHandler = handler;
    // Labels are set right after instantiation, through the serialized TMP references on the
    // prefab.
    dialog.errorMessageLabel.text = message;
    dialog.buttonTitle.text = buttonTitle;
  }

  public override void Dismiss()
  {
    if (completionHandler != null)
    {
      completionHandler();
    }
    base.Dismiss();
  }
}
