/*
 * Gives keyboard focus to this object's TMP input field whenever it is enabled.
 */
using TMPro; 
using UnityEngine;

public class SetFocusOnEnable : MonoBehaviour
{
  private void OnEnable()
  {
    TMP_InputField input = GetComponent<TMP_InputField>();
    input.ActivateInputField();
  }
}
