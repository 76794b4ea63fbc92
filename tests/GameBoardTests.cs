using System.Collections.Generic;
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
        while (!board.isPlayerTurn && board.state != GameBoardState.Bet && board.state != GameBoardState.Finished)
        {
            int id = board.currentPlayerId;
            if (id != 0 && !seats.ContainsKey(id)) seats[id] = ComputerPlayer.PlayerForBoard(board);
            board.ApplyMove(id == 0 ? dealer.GetMove(board) : seats[id].GetMove(board));
        }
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

        board = Deal(GameType.InsurancePlayer21);
        Assert.Equal(1, board.dealerHand.cards[0].rank);
        Assert.True(board.myPlayer.hands[0].isBlackjack);

        Assert.True(Deal(GameType.Splitsville).myPlayer.hands[0].isPair);
    }
}
