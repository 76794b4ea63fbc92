/*
 * Scene component that shows one Card and animates it. It turns the card's face state into a Y
 * rotation of the container and shows either the face or the back child. It scales the card for
 * hover and drag, adds or removes outcome overlays, and runs iTween moves, turns and scales that
 * call an optional handler when done. Draw order is set through the SortingGroup, using
 * CardFactory's shared counter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using FMODUnity;
using UnityEngine.Rendering;

public class CardController : MonoBehaviour {
  public SpriteRenderer cardBack;
  public SpriteRenderer hintHilight;
  public Transform container;

  [Header("Sounds")]
  [SerializeField]
  private StudioEventEmitter MoveSoundEmitter;

  [SerializeField]
  [Header("Prefabs")]
  private GameObject blackjackOverlayPrefab;

  [SerializeField]
  private GameObject lostOverlayPrefab;

  [SerializeField]
  private GameObject bustOverlayPrefab;

  [SerializeField]
  private PlayingCardFace cardFace;

  [HideInInspector]
  public Action<CardController> CardSelected;

  /// <summary>
  /// Fetched in Awake, so orderInLayer must not be used before the object is awake.
  /// </summary>
  SortingGroup sortingGroup;
  Card card;
  GameObject blackjackOverlay;
  GameObject bustOverlay;
  GameObject lostOverlay;

  private void Awake() {
    sortingGroup = GetComponent<SortingGroup>();
  }

  public Bounds bounds {
    get {
      return cardBack.sprite.bounds;
    }
  }

  public int orderInLayer {
    get {
      return sortingGroup.sortingOrder;
    }
    set {
      sortingGroup.sortingOrder = value;
    }
  }

  bool _isDragging = false;
  /// <summary>
  /// Changing it always clears hover, so a dragged card drops hover scaling and a dropped card goes
  /// back to plain scale.
  /// </summary>
  public bool isDragging {
    get {
      return _isDragging;
    }
    set {
      if (_isDragging != value) {
        _isDragging = value;
        isHovering = false;
        InteractionStateUpdated();
      }
    }
  }

  /// <summary>
  /// The overlay object itself stores this flag. Setting it true makes one copy of the prefab
  /// centred in the container, and setting it false destroys it; setting the same value twice does
  /// nothing. isBust and isBlackjack follow the same pattern.
  /// </summary>
  public bool isLost {
    get {
      return (lostOverlay != null);
    }
    set {
      if (value && lostOverlay == null) {
        lostOverlay = GameObject.Instantiate(lostOverlayPrefab);
        lostOverlay.transform.SetParent(container, false);
        lostOverlay.transform.localPosition = Vector3.zero;
      } else if (!value && lostOverlay != null) {
        GameObject.DestroyObject(lostOverlay);
        lostOverlay = null;
      }
    }
  }

  public bool isBust {
    get {
      return (bustOverlay != null);
    }
    set {
      if (value && bustOverlay == null) {
        bustOverlay = GameObject.Instantiate(bustOverlayPrefab);
        bustOverlay.transform.SetParent(container, false);
        bustOverlay.transform.localPosition = Vector3.zero;
      } else if (!value && bustOverlay != null) {
        GameObject.DestroyObject(bustOverlay);
        bustOverlay = null;
      }
    }
  }

  public bool isBlackjack {
    get {
      return (blackjackOverlay != null);
    }
    set {
      if (value && blackjackOverlay == null) {
        blackjackOverlay = GameObject.Instantiate(blackjackOverlayPrefab);
        blackjackOverlay.transform.SetParent(container, false);
        blackjackOverlay.transform.localPosition = Vector3.zero;
      } else if (!value && blackjackOverlay != null) {
        GameObject.DestroyObject(blackjackOverlay);
        blackjackOverlay = null;
      }
    }
  }

  [NonSerialized]
  public float scaleModifier = 1f;

  Vector3 defaultScale = Vector3.one;
  public float hoverScale = 1.2f;
  public float dragScale = 1.3f;

  public Vector3 localScale {
    get {
      return transform.localScale;
    }
    set {
      transform.localScale = value;
    }
  }

  /// <summary>
  /// Drag beats hover. With SetScale(0.5) and scaleModifier 1, hovering gives 0.5 * 1.2 = 0.6 and
  /// dragging gives 0.5 * 1.3 = 0.65.
  /// </summary>
  void InteractionStateUpdated() {
    if (isDragging) {
      localScale = defaultScale * dragScale * scaleModifier;
    } else if (isHovering) {
      localScale = defaultScale * hoverScale * scaleModifier;
    } else {
      localScale = defaultScale * scaleModifier;
    }
  }

  bool _isHovering = false;

  public bool isHovering {
    get {
      return _isHovering;
    }
    set {
      if (_isHovering != value) {
        _isHovering = value;
        InteractionStateUpdated();
      }
    }
  }

  bool _hilightOnHover = false;
  public bool HilightOnHover {
    get {
      return _hilightOnHover;
    }
    // Turning it off while hovering drops the hover scale at once.
    set {
      _hilightOnHover = value;
      if (!value && isHovering) {
        isHovering = false;
        InteractionStateUpdated();
      }
    }
  }

  public void HilightForHint() {
    hintHilight.gameObject.SetActive(true);
  }

  public void ClearHilightForHint() {
    hintHilight.gameObject.SetActive(false);
  }

  /// <summary>
  /// The setter snaps the container to 0 or 180 degrees on Y to match the card's state, with no
  /// animation. It also reloads the back sprite from the shared configuration and refreshes the
  /// face. Assigning a null card throws.
  /// </summary>
  public Card Card {
    get {
      return card;
    }
    set {
      card = value;
      if (card.state == CardState.FaceUp) {
        container.localRotation = Quaternion.Euler(0f, 0f, 0f);
      } else {
        container.localRotation = Quaternion.Euler(0f, 180f, 0f);
      }
      cardBack.sprite = CardFactory.SpriteForCardBack;
      cardFace.UpdateForCard(card);
      cardFace.gameObject.SetActive(card.state == CardState.FaceUp);
      cardBack.gameObject.SetActive(card.state == CardState.FaceDown);
      CardStateUpdated();
    }
  }

  public bool selected = false;
  public Color selectedColor = new Color(0.608f, 0.757f, 0.78f);
  /// <summary>
  /// Tints the face with selectedColor when selected and white otherwise; the public selected field
  /// bypasses this.
  /// </summary>
  public bool Selected {
    get {
      return selected;
    }
    set {
      selected = value;
      if (selected) {
        cardFace.highlightColor = selectedColor;
      } else {
        cardFace.highlightColor = Color.white;
      }
    }
  }

  public void PlayMoveSound() {
    if (MoveSoundEmitter != null) {
      MoveSoundEmitter.Play();
    }
  }

  public virtual void OnPointerClick(PointerEventData eventData) {
    if (CardSelected != null) {
      CardSelected(this);
    }
  }

  public void XButtonTapped() {
    if (CardSelected != null) {
      CardSelected(this);
    }
  }

  /// <summary>
  /// Starts a coroutine, so it returns before the turn finishes.
  /// </summary>
  public void Flip(float duration = 0.4f) {
    StartCoroutine(AnimatedFlip(duration));
  }

  /// <summary>
  /// Does nothing unless the card is face down; it then shows the face at once, without the flip
  /// animation.
  /// </summary>
  public void RevealCard() {
    if (card.state != CardState.FaceDown) {return;}
    card.state = CardState.FaceUp;
    container.localRotation = Quaternion.identity;
    CardStateUpdated();
    cardBack.gameObject.SetActive(false);
    cardFace.gameObject.SetActive(true);
  }

  void CardStateUpdated() {
    if (card.state == CardState.FaceUp) {
      cardBack.enabled = false;
      cardFace.enabled = true;
    } else {
      cardBack.enabled = true;
    }
  }

  /// <summary>
  /// The card's state changes at the start, not the end. The container turns to 90 degrees,
  /// edge-on, for the first half. The face and back are swapped while hidden, and the second half
  /// finishes at 180 or 0. The default 0.4 gives 0.2 seconds per half.
  /// </summary>
  private IEnumerator AnimatedFlip(float duration) {
    PlayMoveSound();
    var halfDuration = duration/2;
    if (card.state == CardState.FaceUp) {
      card.state = CardState.FaceDown;
      iTween.RotateTo(container.gameObject, new Vector3(0f, 90f, 0f), halfDuration);
      yield return new WaitForSeconds(halfDuration);
      cardBack.gameObject.SetActive(true);
      cardFace.gameObject.SetActive(false);
      CardStateUpdated();
      iTween.RotateTo(container.gameObject, new Vector3(0f, 180f, 0f), halfDuration);
    } else {
      card.state = CardState.FaceUp;
      iTween.RotateTo(container.gameObject, new Vector3(0f, 90f, 0f), halfDuration);
      yield return new WaitForSeconds(halfDuration);
      CardStateUpdated();
      cardBack.gameObject.SetActive(false);
      cardFace.gameObject.SetActive(true);
      iTween.RotateTo(container.gameObject, new Vector3(0f, 0f, 0f), halfDuration);
    }
  }

  public virtual void AnimateToRotation(Quaternion rotation, float duration, Action<CardController> completionHandler = null) {
    StartCoroutine(AnimateToRotationCoroutine(rotation, duration, completionHandler));
  }

  public virtual void AnimateToPosition(Vector3 position, float duration, Action<CardController> completionHandler = null) {
    StartCoroutine(AnimateToPositionCoroutine(position, duration, completionHandler));
  }

  public virtual void AnimateToScale(Vector3 scale, float duration, Action<CardController> completionHandler = null) {
    StartCoroutine(AnimateToScaleCoroutine(scale, duration, completionHandler));
  }

  /// <summary>
  /// The handler runs after a fixed wait of duration seconds, not on a tween callback, so it still
  /// fires after ClearAnimations stops the tween.
  /// </summary>
  IEnumerator AnimateToRotationCoroutine(Quaternion rotation, float duration, Action<CardController> completionHandler) {
    iTween.RotateTo(this.gameObject, iTween.Hash("rotation", rotation, "time", duration, "isLocal", true));
    yield return new WaitForSeconds(duration);
    if (null != completionHandler) {
      completionHandler(this);
    }
  }

  IEnumerator AnimateToPositionCoroutine(Vector3 position, float duration, Action<CardController> completionHandler) {
    iTween.MoveTo(this.gameObject, iTween.Hash("position", position, "time", duration, "isLocal", true));
    yield return new WaitForSeconds(duration);
    if (null != completionHandler) {
      completionHandler(this);
    }
  }

  IEnumerator AnimateToScaleCoroutine(Vector3 scale, float duration, Action<CardController> completionHandler) {
    iTween.ScaleTo(this.gameObject, iTween.Hash("scale", scale, "time", duration, "isLocal", true));
    yield return new WaitForSeconds(duration);
    if (null != completionHandler) {
      completionHandler(this);
    }
  }

  public void Resize() {
    var height = 0f;
    var width = 0f;
    foreach(RectTransform child in transform) {
      if (child.rect.width > width) {
        width = child.rect.width;
      }
      if (child.rect.height > height) {
        height = child.rect.height;
      }
    }
  }

  public void Destroy() {
    GameObject.DestroyObject(this.gameObject);
  }

  /// <summary>
  /// Each call takes the next order from CardFactory's shared counter, so the last card brought
  /// forward draws above the others.
  /// </summary>
  public void BringToFront() {
    CardFactory.BringToFront(this);
  }

  public void ClearAnimations() {
    iTween.Stop(this.gameObject);
  }

  /// <summary>
  /// Sets the base scale that hover and drag multiply, then applies it at once.
  /// </summary>
  public void SetScale(float scale) {
    defaultScale = Vector3.one * scale;
    InteractionStateUpdated();
  }

  public virtual void OnPointerEnter(PointerEventData eventData) {
  }

  public virtual void OnPointerExit(PointerEventData eventData) {
  }
}
