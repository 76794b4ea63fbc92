/*
 * Checks card basics: DeckCollection deals the cards of its string in order and refills once
 * empty, CardController turns a card face up by flipping or revealing it, and PlayerHand reports
 * soft, hard, blackjack, bust and pair hands.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CardsTests : GameTest
{
    [Fact]
    public void DeckDealsCardIdsInStringOrderThenRefills()
    {
        var deck = new DeckCollection("AS,10H,KD");
        Assert.Equal(3, deck.Count);
        Assert.Equal(1, deck.DealCard().rank);
        Card ten = deck.DealCard();
        Assert.Equal(10, ten.rank);
        Assert.Equal(CardSuit.Hearts, ten.suit);
        Assert.Equal(13, deck.DealCard().rank);
        Assert.NotNull(deck.DealCard());
        // The fourth deal refills to a full deck: 52 minus the card just dealt leaves 51.
        Assert.Equal(51, deck.Count);

        // Two aces of spades of a shoe are one card as a key.
        var shoe = new DeckCollection("AS,AS");
        Assert.Single(new HashSet<Card> { shoe.DealCard(), shoe.DealCard() });
    }

    [Fact]
    public void CardsFlipAndRevealTheirFace()
    {
        // A card whose prefab has no move sound, which is optional, flips all the same.
        CardController flipped = CardFactory.controllerForCard(new Card { rank = 1 });
        // The private field is cleared by reflection, so Flip runs with no emitter.
        typeof(CardController).GetField("MoveSoundEmitter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(flipped, null);
        flipped.Flip();
        // A second of frames, with a condition that never holds, lets the flip finish; RevealCard
        // needs no frames.
        RunUntil(() => false, 1);
        CardController revealed = CardFactory.controllerForCard(new Card { rank = 2 });
        revealed.RevealCard();

        foreach (CardController card in new[] { flipped, revealed })
        {
            Assert.Equal(CardState.FaceUp, card.Card.state);
            Assert.False(card.cardBack.gameObject.activeSelf);
            Assert.True(((Component)GameScene.Get(card, "cardFace")).gameObject.activeSelf);
        }
    }

    [Fact]
    public void HandTotalsSoftHardBlackjackAndBust()
    {
        var soft = new PlayerHand("AS,6H");
        // The ace counts 11 here: 11 + 6 = 17, and isSoft says it may still drop to 1.
        Assert.Equal(17, soft.count);
        Assert.True(soft.isSoft);
        Assert.False(soft.isBlackjack);

        var hard = new PlayerHand("AS,6H,10D");
        // Now the ace must count 1: 1 + 6 + 10 = 17.
        Assert.Equal(17, hard.count);
        Assert.True(hard.isHard);

        Assert.True(new PlayerHand("AS,KH").isBlackjack);
        // 21 from three cards is no blackjack.
        Assert.False(new PlayerHand("AS,5H,5D").isBlackjack);

        var bust = new PlayerHand("KS,QH,2D");
        // 10 + 10 + 2 = 22.
        Assert.True(bust.isBust);
        Assert.True(new PlayerHand("8S,8H").isPair);
    }
}
