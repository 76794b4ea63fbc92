/*
 * Static access to card art and to creating card views. Sprites and tints come from a
 * CardConfiguration loaded once from Resources. Card objects are made from a prefab by one
 * persistent factory object, made on demand. A static counter hands out rising sort orders so the
 * latest card drawn forward appears on top.
 */
using UnityEngine;

public class CardFactory : MonoBehaviour {
  public bool debugMode = false;
  static CardConfiguration s_config;

  static CardConfiguration config {
    get {
      if (s_config == null) {
        s_config = Resources.Load<CardConfiguration>("DefaultCardConfig");
      }
      return s_config;
    }
  }

  /// <summary>
  /// Goes up by 10 on each BringToFront, so three calls give orders 0, 10 and 20 until
  /// ResetOrdering.
  /// </summary>
  static int orderInLayer = 0;

  public static void ResetOrdering() {
    orderInLayer = 0;
  }

  public static void BringToFront(CardController cc) {
    cc.orderInLayer = orderInLayer;
    orderInLayer += 10;
  }

  /// <summary>
  /// Ace, rank 1, maps to rankImages[0] and King to rankImages[12].
  /// </summary>
  public static Sprite SpriteForRank(int rank) {
    return config.rankImages[rank - 1];
  }

  public static Sprite SpriteForSuit(CardSuit suit) {
    switch (suit) {
      case CardSuit.Clubs:
        return config.clubSprite;
      case CardSuit.Diamonds:
        return config.diamondSprite;
      case CardSuit.Hearts:
        return config.heartSprite;
      case CardSuit.Spades:
        return config.spadeSprite;
    }
    return null;
  }

  public static Color SpriteColorForSuit(CardSuit suit) {
    switch (suit) {
      case CardSuit.Clubs:
        return config.blackSuitTint;
      case CardSuit.Diamonds:
        return config.redSuitTint;
      case CardSuit.Hearts:
        return config.redSuitTint;
      case CardSuit.Spades:
        return config.blackSuitTint;
    }
    // Magenta is returned only for a value outside the four suits.
    return Color.magenta;
  }

  public static Sprite SpriteForCardBack {
    get {
      return config.cardBackSprite;
    }
    // Writes into the loaded configuration asset, so every card set up afterwards through
    // CardController.Card uses the new back.
    set {
      config.cardBackSprite = value;
    }
  }

  public static Sprite SpriteForBackground() {
    return config.cardBackgroundSprite;
  }

  static CardFactory s_sharedFactory;

  /// <summary>
  /// When none exists it makes a new object. AddComponent runs Awake at once, which stores the
  /// instance in s_sharedFactory and keeps it across scene loads.
  /// </summary>
  static CardFactory sharedFactory {
    get {
      if (s_sharedFactory == null) {
        var factory = new GameObject("CardFactory");
        return factory.AddComponent<CardFactory>();
      }
      return s_sharedFactory;
    }
  }

  void Awake() {
    s_sharedFactory = this;
    DontDestroyOnLoad(this.gameObject);
  }

  GameObject m_cardPrefab;

  GameObject cardPrefab {
    get {
      if (m_cardPrefab == null) {
        m_cardPrefab = (GameObject) Resources.Load("Prefabs/Cards/Card", typeof(GameObject));
      }
      return m_cardPrefab;
    }
  }

  /// <summary>
  /// Brings the new controller to the front, so each new card draws above earlier ones.
  /// </summary>
  CardController createControllerForCard(Card card) {
    var go = GameObject.Instantiate(cardPrefab);
    CardController controller = go.GetComponent<CardController>();
    controller.Card = card;
    controller.BringToFront();
    return controller;
  }

  public static CardController controllerForCard(Card card) {
    return sharedFactory.createControllerForCard(card);
  }


}
