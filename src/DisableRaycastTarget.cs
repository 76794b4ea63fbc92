/*
 * Turns off raycastTarget on this object's Graphic at start and whenever the component is
 * validated in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisableRaycastTarget : MonoBehaviour
{
    void Start()
    {
        Disable();
    }

    void Disable()
    {
        GetComponent<Graphic>().raycastTarget = false;
    }

    private void OnValidate()
    {
        Disable();
    }
}
