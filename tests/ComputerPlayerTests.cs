using System.Linq;
using Xunit;

// Decisions from the AI title data (the bundled title-data, as PlayFabManager.TitleData serves it
// before a login) and the dealer's rules.
public class ComputerPlayerTests : GameTest
{
    [Fact]
    public void SecondPlaceStarterBetsToPassTheLowestLiveBankroll()
    {
        GameBoard board = GameBoardTests.Start(GameType.Watch);
        // Dealer 20 beats three 17s: 990, 950, 900 after round 1.
        board.cardDeck = new DeckCollection("10S,10C,10D,10H,QS,7C,7D,7H");
        GameBoardTests.Bet(board, 10, 50, 100);
        GameBoardTests.PlayComputerTurns(board);
        Assert.Equal(2, board.currentPlayerId);
        Assert.Equal(900, board.currentRound.lowestStartingBankroll);

        // Rank 2 opening round 2: 1.5 to 1.75 times the lowest bankroll less its own, up to the table max.
        Move move = ComputerPlayer.PlayerForBoard(board).GetMove(board);
        Assert.Equal(MoveType.Bet, move.type);
        Assert.Equal(100, ((BetMove)move).amount);
        Assert.InRange(move.delay, 1f, 2f);
    }

    [Fact]
    public void SoftHandsAreReadAsSoft()
    {
        GameBoard board = GameBoardTests.Start(GameType.PlayLocal);
        DealerPlayer dealer = DealerPlayer.PlayerForBoard(board);
        Assert.Equal(MoveType.Hit, dealer.GetMoveType(new PlayerHand("AS,6H")));
        Assert.Equal(MoveType.Stand, dealer.GetMoveType(new PlayerHand("10S,7H")));

        ComputerPlayer player = ComputerPlayer.PlayerForBoard(board);
        var soft18 = new PlayerHand("AS,7H");
        Assert.Equal(MoveType.Double, player.GetMoveType(soft18, new PlayerHand("3C")));
        Assert.Equal(MoveType.Stand, player.GetMoveType(soft18, new PlayerHand("3C"), true, false));
        Assert.Equal(MoveType.Hit, player.GetMoveType(soft18, new PlayerHand("9C")));
    }

    [Fact]
    public void EveryBetProfileOfTheWeightedPickIsDrawn()
    {
        GameBoard board = GameBoardTests.Start(GameType.Watch);
        // Three bet profiles of weight 1: sixty seats miss one with odds of about 1e-10.
        var drawn = Enumerable.Range(0, 60).Select(i => ComputerPlayer.PlayerForBoard(board).Identifier).Distinct().OrderBy(id => id);
        Assert.Equal(new[] { "basic-b1", "basic-b2", "basic-b3" }, drawn);
    }
}
