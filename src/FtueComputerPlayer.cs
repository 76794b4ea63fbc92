/*
 * Scripted variant for FirstGameBoard. Player 1 bets half its bankroll and always hits in rounds
 * one and two, and other bets before round four are capped at half the bankroll.
 */
using UnityEngine;

public class FtueComputerPlayer : ComputerPlayer {


	public FtueComputerPlayer() : base() {}


	protected override BetMove GetBetMove(GameBoard board) {
		// The table-based bet is still computed first, so its log lines appear even when the
		// amount is replaced.
		BetMove move = base.GetBetMove(board);
		if (board.CurrentRound == 1 && board.currentPlayerId == 1) {
			move.amount = board.currentPlayer.bankroll/2;
		} else if (board.CurrentRound == 2 && board.currentPlayerId == 1) {
			move.amount = board.currentPlayer.bankroll/2;
		} else if (board.CurrentRound < 4) {
			move.amount = Mathf.Min(move.amount, board.currentPlayer.bankroll/2);
		}
		return move;
	}

	protected override Move GetPlayMove(GameBoard board) {
		Move move = null;
		if (board.currentPlayerId == 1 && (board.CurrentRound == 1 || board.CurrentRound == 2)) {
			move = board.GetHitMove();
		} else {
			move = base.GetPlayMove(board);
		}
		return move;
	}
}
