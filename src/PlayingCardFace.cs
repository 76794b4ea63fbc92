using UnityEngine;

// The face side of a card: background, rank and suit, tinted by suit colour.
public class PlayingCardFace : MonoBehaviour {
  [SerializeField]
  private SpriteRenderer background;

  [SerializeField]
  private SpriteRenderer rankImage;

  [SerializeField]
  private SpriteRenderer suitImage;

  public Color highlightColor {
    set {
      background.color = value;
    }
  }

  public void UpdateForCard(Card card) {
    var tint = CardFactory.SpriteColorForSuit(card.suit);
    background.sprite = CardFactory.SpriteForBackground();
    rankImage.sprite = CardFactory.SpriteForRank(card.rank);
    rankImage.color = tint;
    suitImage.sprite = CardFactory.SpriteForSuit(card.suit);
    suitImage.color = tint;
  }
}
