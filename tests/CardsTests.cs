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
        Assert.Equal(51, deck.Count);
    }

    [Fact]
    public void HandTotalsSoftHardBlackjackAndBust()
    {
        var soft = new PlayerHand("AS,6H");
        Assert.Equal(17, soft.count);
        Assert.True(soft.isSoft);
        Assert.False(soft.isBlackjack);

        var hard = new PlayerHand("AS,6H,10D");
        Assert.Equal(17, hard.count);
        Assert.True(hard.isHard);

        Assert.True(new PlayerHand("AS,KH").isBlackjack);
        Assert.False(new PlayerHand("AS,5H,5D").isBlackjack);

        var bust = new PlayerHand("KS,QH,2D");
        Assert.True(bust.isBust);
        Assert.True(new PlayerHand("8S,8H").isPair);
    }
}
