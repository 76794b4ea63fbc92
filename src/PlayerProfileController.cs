/*
 * Drives one player's profile panel from game events. Each public setter pushes a value straight
 * into a referenced label, image or child component, and most skip references left unassigned, so
 * a panel may omit those parts. The three flags keep their value in a backing field and update the
 * linked visuals in the same assignment. Start puts the panel into a not-eliminated, no-insurance
 * state.
 */
using TMPro;
using UnityEngine;

public class PlayerProfileController : MonoBehaviour
{
    [SerializeField]
    BankrollLabel bankrollLabel;

    [SerializeField]
    UnityEngine.UI.Image playerNameBgImage;
    [SerializeField]
    TextMeshProUGUI nameLabel;

    [SerializeField]
    Color activeColor = Color.yellow;
    [SerializeField]
    Color inActiveColor = new Color(132 / 255f, 132 / 255f, 131 / 255f, 1f);

    [SerializeField]
    GameRankController playerRank;

    [SerializeField]
    GameObject eliminatedIndicator;

    [SerializeField]
    PlayerTimer playerTimer;

    [SerializeField]
    InsuranceIndicator insuranceIndicator;

    [SerializeField]
    ChatButton chatButton;

    [SerializeField]
    Transform emoteReferencePoint;

    [SerializeField]
    GameObject StartingPlayerMarker;

    [SerializeField]
    UnityEngine.UI.Image playerProfileImage;

    [SerializeField]
    UnityEngine.UI.Image playerRingImage;

    [SerializeField, Header("Prefabs")]
    GameObject[] PlaceHeaders;

    bool _isActive = false;

    bool _isStartingPlayer = false;

    bool _isEliminated = false;

    void Start()
    {
        isEliminated = false;
        insuranceIndicator.Hide();
    }

    public bool isActive
    {
        get
        {
            return _isActive;
        }
        // Also toggles the player timer, whose OnEnable refills its bar and whose OnDisable stops
        // its low-time sound and empties the bar.
        set
        {
            _isActive = value;
            if (_isActive)
            {
                playerNameBgImage.color = activeColor;
                if (playerTimer != null)
                {
                    playerTimer.enabled = true;
                }
            }
            else
            {
                playerNameBgImage.color = inActiveColor;
                if (playerTimer != null)
                {
                    playerTimer.enabled = false;
                }
            }
        }
    }


    public bool isStartingPlayer
    {
        get
        {
            return _isStartingPlayer;
        }
        set
        {
            _isStartingPlayer = value;
            if (StartingPlayerMarker != null)
            {
                StartingPlayerMarker.SetActive(_isStartingPlayer);
            }
        }
    }

    public bool isEliminated
    {
        get
        {
            return _isEliminated;
        }
        set
        {
            _isEliminated = value;
            eliminatedIndicator.SetActive(_isEliminated);
            // The chat button is toggled only in remote games; in other game types its visibility
            // is left untouched.
            if (chatButton != null && GameBoardManager.activeGameType == GameType.PlayRemote)
            {
                chatButton.gameObject.SetActive(!_isEliminated);
            }
            bankrollLabel.gameObject.SetActive(!_isEliminated);
            playerRank.gameObject.SetActive(!_isEliminated);
        }
    }

    /// <summary>
    /// rank indexes PlaceHeaders directly, e.g. rank 0 spawns the first prefab as a child of this
    /// panel; a rank at or past the array length spawns nothing.
    /// </summary>
    public void ShowGameOverHeaders(int rank)
    {
        if (PlaceHeaders != null && PlaceHeaders.Length > rank)
        {
            Instantiate(PlaceHeaders[rank], transform);
        }        
    }

    public void SetRank(int value)
    {
        playerRank.currentRank = value;
    }

    public void SetName(string value)
    {
        if (nameLabel != null)
        {
            nameLabel.text = value;
        }
    }

    public void SetRing(Sprite sprite)
    {
        if (playerRingImage != null)
        {
            playerRingImage.sprite = sprite;
            // A null sprite both clears the ring and hides its object.
            playerRingImage.gameObject.SetActive(sprite != null);
        }        
    }

    public void SetPicture(Sprite sprite)
    {
        if (playerProfileImage != null)
        {
            playerProfileImage.sprite = sprite;
        }
    }

    /// <summary>
    /// Returns null when no profile image is assigned.
    /// </summary>
    public Sprite GetPicture()
    {
        Sprite currentPic = null;
        if (playerProfileImage != null)
        {
            currentPic = playerProfileImage.sprite;
        }
        return currentPic;
    }

    public void ClearMoneyLabel()
    {
        if (bankrollLabel != null)
        {
            bankrollLabel.Clear();
        }
    }

    public void UpdateMoneyLabel(int amount, bool animated = true)
    {
        if (bankrollLabel != null)
        {
            if (animated)
            {
                bankrollLabel.amount = amount;
            }
            else
            {
                bankrollLabel.SetValue(amount);
            }            
        }
    }

    /// <summary>
    /// Unlike the other setters, a missing indicator here is logged as an error rather than
    /// silently skipped.
    /// </summary>
    public void SetInsurance(int amount)
    {
        if (insuranceIndicator != null)
        {
            insuranceIndicator.Show(amount);
        }
        else
        {
            Debug.LogErrorFormat("Can't set insurance for {0}", gameObject.name);
        }
    }

    public void ClearInsurance()
    {
        // Hiding deactivates the indicator's whole object, label included.
        insuranceIndicator.Hide();
    }

    /// <summary>
    /// Helper that tells the central emote dispatcher (known as Chat Controller)
    /// </summary>
    /// <param name="id">Id.</param>
    public void ShowEmote(EmoteID id)
    {
        ChatController.ShowEmote(id, emoteReferencePoint);
    }
}
