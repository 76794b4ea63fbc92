using UnityEngine;

/// <summary>
/// Listen for tile enablement for FTUE related stand button enablement
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class StandButton : MonoBehaviour
{
    /// <summary>
    /// As with the hit button, the stand button's component enablement follows the first-time
    /// tutorial gate.
    /// </summary>
    UnityEngine.UI.Button button;
    void Awake()
    {
        button = GetComponent<UnityEngine.UI.Button>();
    }

    void OnEnable()
    {
        button.enabled = FTUEController.CanEnableStandButton;
    }
}
