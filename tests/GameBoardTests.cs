using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The practice board as the game runs it: GameBoardManager builds it, the local seat's moves come
// from the board's Get*Move (as GameController does), the dealer's and the computer seats' from
// DealerPlayer and ComputerPlayer (as AIController does).
public class GameBoardTests : GameTest
{
    internal static GameBoard Start(GameType type)
    {
        GameBoardManager.StartPracticeGame(type);
        GameBoardManager.gameBoard.Begin();
        return GameBoardManager.gameBoard;
    }

    internal static void Bet(GameBoard board, params int[] bySeat)
    {
        while (board.state == GameBoardState.Bet)
            board.ApplyMove(board.GetBetMove(bySeat[board.currentPlayerId - 1]));
    }

    // Plays the dealer and the computer seats until the local seat is to act, bets open or the game ends.
    internal static void PlayComputerTurns(GameBoard board)
    {
        DealerPlayer dealer = DealerPlayer.PlayerForBoard(board);
        var seats = new Dictionary<int, ComputerPlayer>();
        while (!board.isPlayerturn && board.state != GameBoardState.Bet && board.state != GameBoardState.Finished)
        {
            int id = board.currentPlayerId;
            if (id != 0 && !seats.ContainsKey(id)) seats[id] = ComputerPlayer.PlayerForBoard(board);
            board.ApplyMove(id == 0 ? dealer.GetMove(board) : seats[id].GetMove(board));
        }
    }

    static int[] Bankrolls(GameBoard board)
    {
        return board.players.Skip(1).Select(p => p.bankroll).ToArray();
    }

    [Fact]
    public void RoundPaysSplitDoubleHitAndBustAgainstTheDealer()
    {
        GameBoard board = Start(GameType.PlayLocal);
        Assert.Equal(2, board.myPlayerId);
        // Dealer 10/6, seat 1 8/8, seat 2 5/6, seat 3 10/6, then the hits in turn order.
        board.cardDeck = new DeckCollection("10S,8C,5C,10H,6H,8D,6D,6S,3H,10D,9C,10C,KD,2D");
        Bet(board, 10, 50, 100);

        // Seat 1 splits its eights against a ten, doubles the 11 (to 20) and stands on 18.
        PlayComputerTurns(board);
        Assert.Equal(2, board.currentPlayerId);
        Assert.Equal(2, board.players[1].hands.Count);
        Assert.Equal(PlayerHandState.Double, board.players[1].hands[0].state);
        board.ApplyMove(board.GetHitMove()); // 21 ends the turn

        // Seat 3 hits 16 and busts; the dealer turns 16, hits to 18 and settles.
        PlayComputerTurns(board);
        Assert.Equal(new[] { 970 + 40 + 10, 950 + 100, 900 }, Bankrolls(board));
        Assert.Equal(new[] { 2, 1, 3 }, board.players.Skip(1).Select(p => p.rank).ToArray());
        Assert.Equal(GameBoardState.Bet, board.state);
        Assert.Equal(2, board.currentPlayerId); // the next round starts one seat on
        Assert.Equal(0, board.players[1].hands.Count);
    }

    [Fact]
    public void DealerBlackjackPaysInsuranceClearsItAndEndsTheFinalRound()
    {
        GameBoard board = Start(GameType.InsuranceDealer21);
        for (int round = 1; round <= 6; round++)
        {
            board.cardDeck = new DeckCollection("9C,9D,9H,7C,7D,7H"); // 16 for every seat
            Bet(board, 10, 10, 10);
            PlayComputerTurns(board); // an ace over a king; the computer seats decline insurance
            Assert.Equal(GameBoardState.Insurance, board.state);
            board.ApplyMove(board.GetInsuranceMove(round == 1 ? board.insuranceCost : 0));
            PlayComputerTurns(board);
            if (round == 1)
            {
                Assert.Equal(new[] { 990, 1000, 990 }, Bankrolls(board)); // insurance 5 returns 15
                Assert.All(board.players, p => Assert.Equal(0, p.insurance));
            }
        }
        // Round 3 eliminated nobody (seats 1 and 3 tie); round 6 is the last.
        Assert.Equal(GameBoardState.Finished, board.state);
        Assert.Equal(6, board.completedRounds.Count);
        Assert.Equal(new[] { 940, 950, 940 }, Bankrolls(board));
        Assert.Equal(1, board.myRank);
    }

    static GameBoard Deal(GameType type)
    {
        GameBoard board = Start(type);
        Bet(board, 10, 10, 10);
        DealerPlayer dealer = DealerPlayer.PlayerForBoard(board);
        board.ApplyMove(dealer.GetMove(board));
        board.ApplyMove(dealer.GetMove(board));
        return board;
    }

    [Fact]
    public void DebugGameTypesRigTheDeal()
    {
        GameBoard board = Deal(GameType.Insurance);
        Assert.Equal(GameBoardState.Insurance, board.state);
        Assert.Equal(1, board.dealerHand.cards[0].rank);
        Assert.False(board.dealerHand.isBlackjack);

        Assert.True(Deal(GameType.InsuranceDealer21).dealerHand.isBlackjack);

        board = Deal(GameType.InsurancePlayer21);
        Assert.Equal(1, board.dealerHand.cards[0].rank);
        Assert.True(board.myPlayer.hands[0].isBlackjack);

        Assert.True(Deal(GameType.Splitsville).myPlayer.hands[0].isPair);
    }

    [Fact]
    public void WatchGameHasNoLocalSeatAndItsGameOverDialogCloses()
    {
        GameBoard board = Start(GameType.Watch);
        Assert.Equal(-1, board.myPlayerId);
        bool closed = false;
        GameOverDialog.Show(null, () => closed = true);
        Object.FindObjectOfType<GameOverDialog>().Dismiss();
        Assert.True(closed);
    }
}
