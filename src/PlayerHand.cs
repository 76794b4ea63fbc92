/*
 * Models one hand's cards, bet and state. It derives the total, softness, bust and blackjack from
 * the cards through MathUtils, and builds a display string that shows both totals for a soft hand.
 */
using Newtonsoft.Json;
using MiriTo.Client.Common.Scripts.Extensions;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class PlayerHand
{
    private static int lastPlayerHandId = 0;

    [JsonProperty] public int id;
    [JsonProperty] public CardCollection cards;
    [JsonProperty] public int currentBet;
    [JsonProperty] public PlayerHandState state = PlayerHandState.Open;

    /// <summary>
    /// initialCards is parsed by CardCollection and every card is added face up.
    /// </summary>
    public PlayerHand( string initialCards )
    {
        lastPlayerHandId++;
        cards = CardCollection.Get();
        cards.AddPlayingCardsFromString( initialCards, CardState.FaceUp );
    }
    public PlayerHand()
    {
        lastPlayerHandId++;
        cards = CardCollection.Get();
    }

    public bool isBust
    {
        get { return count > 21; }
    }

    public bool isPair
    {
        get { return cards.isPair; }
    }

    public int count
    {
        get { return MathUtils.GetCardCount( cards ); }
    }

    public bool isSoft
    {
        get { return !isHard; }
    }

    public bool isHard
    {
        get { return MathUtils.IsHardCount( cards ); }
    }

    public bool isBlackjack
    {
        get { return cards.Count == 2 && MathUtils.IsBlackjack( cards[0], cards[1] ); }
    }

    public string countDisplayString
    {
        get
        {
            // Blackjack is tested first, so a two-card blackjack always shows a single number even
            // where isSoft would also hold.
            if(isBlackjack)
            {
                return count.ToString();
            }
            else if(isSoft)
            {
                var softCount = count;
                var hardCount = softCount - 10;
                // For a soft hand whose count is 17 the result is "7/17": the lower figure is
                // always count minus 10.
                return string.Format( "{0}/{1}", hardCount, softCount );
            }
            return count.ToString();
        }
    }
}
