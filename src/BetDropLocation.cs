/*
 * Drop target for chips dragged from a BetButton. Hovering with an interactable button highlights
 * it yellow and plays a sound. Dropping calls that button's PlaceBet, which checks interactable
 * again. It can also hold one token copy, which is removed when it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FMODUnity;

public class BetDropLocation : MonoBehaviour, IDropHandler, IPointerEnterHandler, IPointerExitHandler
{
	Image highlightImage;

	[SerializeField]
	private StudioEventEmitter HoverSound;

	private DraggingBetChip token;

	void Awake()
	{
		highlightImage = GetComponent<Image>();
		// Setting false in Awake clears the color, so the highlight starts hidden.
		highlighted = false;
	}

	bool highlighted
	{
		set
		{
			highlightImage.color = value ? Color.yellow : Color.clear;
		}
	}

	public void OnDrop(PointerEventData eventData)
	{
		BetButton betButton = GetDropButton(eventData);

		if (betButton != null)
		{
			betButton.PlaceBet();
		}
	}

	public void OnPointerEnter(PointerEventData data)
	{
		BetButton betButton = GetDropButton(data);

		if (betButton != null && betButton.interactable)
		{
			HoverSound.Play();
			highlighted = true;
		}
	}

	public void OnPointerExit(PointerEventData data)
	{
		highlighted = false;
	}

	BetButton GetDropButton(PointerEventData data)
	{
		// pointerDrag is the object the drag began on, so only drags that start on a BetButton
		// count.
		GameObject go = data.pointerDrag;

		if (go == null)
		{
			return null;
		}

		return go.GetComponent<BetButton>();
	}

	public void AddToken(DraggingBetChip token)
	{
		if (this.token != null)
		{
			Destroy(this.token.gameObject);
		}

		// A copy is made and placed at the center; any earlier copy was destroyed first.
		this.token = Instantiate(token);
		this.token.transform.SetParent(transform, false);
		this.token.transform.localPosition = Vector3.zero;
	}

	public void ClearToken()
	{
		if (token != null)
		{
			Destroy(token.gameObject);
			token = null;
		}
	}

	void OnDisable()
	{
		ClearToken();
	}
}
