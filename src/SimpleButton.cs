/*
 * Base for button scripts: Awake wires the Button's click to HandleClick, subclasses override
 * HandleClick, and any Awake override must call base.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public abstract class SimpleButton : MonoBehaviour
{
  protected Button button;

  protected virtual void Awake()
  {
    button = GetComponent<Button>();
    button.onClick.AddListener(HandleClick);
  }

  protected virtual void HandleClick()
  {
    Debug.LogWarning("SimpleButton.HandleClick has not been overridden");
  }
}
