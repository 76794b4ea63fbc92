/*
 * Asset holding the card art and suit tints that CardFactory reads.
 */
using UnityEngine;

[CreateAssetMenu(fileName="CardConfig", menuName="Configs/Card Configuration", order=1)]
public class CardConfiguration : ScriptableObject {
  public Sprite cardBackSprite;
  public Sprite cardBackgroundSprite;

  [Header("Suits")]
  public Sprite clubSprite;
  public Sprite diamondSprite;
  public Sprite heartSprite;
  public Sprite spadeSprite;

  [Header("Ranks")]
  public Sprite[] rankImages;

  [Header("Colors")]
  public Color redSuitTint = Color.red;
  public Color blackSuitTint = Color.black;
}
