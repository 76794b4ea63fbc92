using UnityEngine;

/// <summary>
/// Listen for tile enablement for FTUE related hit button enablement
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class HitButton : MonoBehaviour
{
    /// <summary>
    /// The Button is cached in Awake because OnEnable reads it each time the object is shown.
    /// </summary>
    UnityEngine.UI.Button button;
    void Awake()
    {
        button = GetComponent<UnityEngine.UI.Button>();
    }

    void OnEnable()
    {
        // This toggles the component rather than interactable, so a blocked button still looks
        // normal but ignores clicks.
        button.enabled = FTUEController.CanEnableHitButton;
    }
}
