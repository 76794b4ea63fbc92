/*
 * A chip button that bets a configured chip value by click, by drag onto a BetDropLocation, or
 * through PlaceBet. Start reads the value from the board config by index and hides the button when
 * there is no chip for it. After that, notifications keep interactable in step with what the
 * player can bet. A click counts only if the pointer went down and never left the button, and it
 * sends a chip flying to the drop location. A drag makes a chip that follows the pointer and is
 * destroyed when the drag ends; the drop location then calls PlaceBet.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using FMODUnity;

[RequireComponent(typeof(Button))]
public class BetButton : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerExitHandler
{
	[SerializeField]
	private uint index;

	//Connections
	[Header("Connections")]
	[SerializeField]
	private TextMeshProUGUI textMesh;
	[SerializeField]
	protected GameController gameController;
	[SerializeField]
	private GameViewController gameViewController;
	[SerializeField]
	private BetDropLocation dropLocation;
	[SerializeField]
	private StudioEventEmitter DragSound;
	[SerializeField]
	private StudioEventEmitter ClickSound;

	//Prefabs
	[Header("Prefabs")]
	[SerializeField]
	private DraggingBetChip draggingPrefab;

	Image buttonImage;
	Button button;

	/// <summary>
	/// The chip value in base units; the label shows it multiplied.
	/// </summary>
	int value;

	/// <summary>
	/// Set on pointer down and cleared on pointer exit, so a press that leaves the button before
	/// release places no bet by click.
	/// </summary>
	bool enableClick;

	[HideInInspector]
	public DraggingBetChip draggingObject;

	public bool interactable { get { return button.interactable; } }

	void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(HandleClick);
		buttonImage = GetComponent<Image>();
	}

	void Start()
	{
		if (textMesh == null)
		{
			Debug.LogWarning("BetButton: Text Mesh is not set, grabbing the first found in children");
			textMesh = GetComponentInChildren<TextMeshProUGUI>();
		}
		if (gameController == null)
		{
			Debug.LogWarning("BetButton: Game Controller is not set, grabbing the first found in the scene");
			gameController = FindObjectOfType<GameController>();
		}

		if (gameViewController == null)
		{
			Debug.LogWarning("BetButton: Game View Controller is not set, grabbing the first found in the scene");
			gameViewController = FindObjectOfType<GameViewController>();
		}

		GameModeConfig config = GameBoardManager.gameBoard.config;
		// index is unsigned, so only the upper bound needs checking: with three chips, index 3
		// disables the button.
		if (index < config.baseChips.Length)
		{
			value = config.baseChips[index];
		}
		else
		{
			Debug.LogFormat("Config {0} does not contain a chip for button {1}", config.id, index);
			gameObject.SetActive(false);
			return;
		}

		UpdateLabel();

		// A forced submit locks the button; the next bet-amount notification enables it again if
		// the chip is affordable.
		NotificationManager.AddObserver("FTUEController.ForceSubmitNotification", n =>
		{
			button.interactable = false;
		});

		NotificationManager.AddObserver("PlayerBetAmountChangedNotification", n =>
		{
			OnBetAmountChanged();
		});

		OnBetAmountChanged();

	}
	private void OnBetAmountChanged()
	{
		// An equal amount counts as affordable: with 50 bettable, a 50 chip stays enabled.
		if (gameController.GetCurrentPlayerBettableAmount() < value)
		{
			button.interactable = false;
		}
		else
		{
			button.interactable = true;
		}
	}

	protected virtual string ContentLabelValue { get { return GameViewController.GetMultipliedValue(value).ToStringSI(); } }

	public void OnEnable()
	{
		// Before Start has found unset connections, Start updates both itself.
		if (textMesh == null || gameController == null) return;
		UpdateLabel();
		OnBetAmountChanged();
	}

	void UpdateLabel()
	{
		textMesh.text = ContentLabelValue;
	}


	void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
	}

	#region Interaction
	void HandleClick()
	{
		if (enableClick)
		{
			AnimateClick();
		}
	}

	private void AnimateClick()
	{
		ClickSound.Play();
		// The chip is made before the bet and starts at the button's position.
		DraggingBetChip draggingBetChip = CreateDraggingChip();
		MakeBet();
		draggingBetChip.AnimateClick(dropLocation.transform.localPosition);
	}

	public void PlaceBet()
	{
		if (!button.interactable)
		{
			return;
		}
		MakeBet();
	}

	protected virtual void MakeBet()
	{
		// Reads the value again from the config at the same index rather than using the cached
		// value.
		gameController.TryBet(GameBoardManager.gameBoard.config.baseChips[index]);
	}

	void OnValidate()
	{
		if (gameController == null)
		{
			gameController = FindObjectOfType<GameController>();
		}

		if (gameViewController == null)
		{
			gameViewController = FindObjectOfType<GameViewController>();
		}
	}


	public void OnPointerDown(PointerEventData eventData)
	{
		enableClick = true;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		enableClick = false;
	}

	private DraggingBetChip CreateDraggingChip()
	{
		DraggingBetChip chip = Instantiate(draggingPrefab);
		// Sharing the drop location's parent lets AnimateClick use the drop location's
		// localPosition as the chip's target.
		chip.transform.SetParent(dropLocation.transform.parent, false);
		chip.transform.position = transform.position;
		chip.transform.SetAsLastSibling();

		chip.image = buttonImage.sprite;

		chip.transform.localScale = transform.localScale;

		return chip;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (!button.interactable)
		{
			return;
		}
		DragSound.Play();

		draggingObject = CreateDraggingChip();

		SetDraggedPosition(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		SetDraggedPosition(eventData);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (draggingObject != null)
		{
			Destroy(draggingObject.gameObject);
		}
	}

	private void SetDraggedPosition(PointerEventData eventData)
	{
		if (draggingObject == null)
		{
			return;
		}
		RectTransform rectTransform = draggingObject.GetComponent<RectTransform>();

		Vector3 worldPoint;
		// Maps the screen pointer to a world point on the parent's plane; if that fails, the chip
		// keeps its last position.
		if (RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent as RectTransform, eventData.position, eventData.pressEventCamera, out worldPoint))
		{
			rectTransform.position = worldPoint;
		}
	}

	#endregion
}
