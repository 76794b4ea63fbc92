/*
 * Switches a player's bar between idle, a betting bar and an action bar, and exposes button
 * visibility and interactability to callers. The state setter applies changes only when the value
 * differs. enableSubmitBet shows the minimum-bet label whenever it disables submission; Awake and
 * the idle state hide it.
 */
using UnityEngine;

[System.Serializable]
public enum PlayerBarState
{
    Idle,
    Betting,
    Action,
};

public class PlayerBar : MonoBehaviour
{
    [SerializeField]
    private Transform actionBar;

    [SerializeField]
    private Transform betBar;

    [SerializeField]
    private UnityEngine.UI.Button doubleButton;

    [SerializeField]
    private UnityEngine.UI.Button splitButton;

    [SerializeField]
    private UnityEngine.UI.Button submitBetButton;

    [SerializeField]
    private UnityEngine.UI.Button resetBetButton;

    [SerializeField]
    private TMPro.TMP_Text minBetLabel;

    [SerializeField]
    private BetDropLocation betDropLocation;

    /// <summary>
    /// Defaults to Idle, the enum's first value, so an unset bar ends up with both bars hidden once
    /// Start runs.
    /// </summary>
    private PlayerBarState m_state;

    private void Awake()
    {
        minBetLabel.gameObject.SetActive(false);
    }

    public PlayerBarState state
    {
        get
        {
            return m_state;
        }
        set
        {
            if (m_state != value)
            {
                m_state = value;
                StateUpdated();
            }
        }
    }

    /// <summary>
    /// enable decides whether the double button is shown at all; interactable lets it be shown but
    /// not clickable, e.g. EnableDouble(true, false).
    /// </summary>
    public void EnableDouble(bool enable, bool interactable = true)
    {
        this.doubleButton.gameObject.SetActive(enable);
        this.doubleButton.interactable = interactable;
    }

    public bool enableSplit
    {
        set
        {
            splitButton.gameObject.SetActive(value);
        }
    }

    public bool enableResetBet
    {
        set
        {
            resetBetButton.interactable = value;
        }
    }

    public bool enableSubmitBet
    {
        get
        {
            return submitBetButton.interactable;
        }

        set
        {
            submitBetButton.interactable = value;
            minBetLabel.gameObject.SetActive(!value);
        }
    }

    public void ClearBetTokens()
    {
        betDropLocation.ClearToken();
    }

    void Start()
    {
        // Needed because the setter skips unchanged values, so the default Idle would otherwise
        // never be applied.
        StateUpdated();
    }

    private void StateUpdated()
    {
        switch (state)
        {
            case PlayerBarState.Action:
                actionBar.gameObject.SetActive(true);
                betBar.gameObject.SetActive(false);
                break;

            case PlayerBarState.Betting:
                actionBar.gameObject.SetActive(false);
                betBar.gameObject.SetActive(true);
                break;

            case PlayerBarState.Idle:
                actionBar.gameObject.SetActive(false);
                betBar.gameObject.SetActive(false);
                // Only the idle case hides the minimum-bet label; the betting and action cases
                // leave it as enableSubmitBet last set it.
                minBetLabel.gameObject.SetActive(false);
                break;
        }
    }
}
