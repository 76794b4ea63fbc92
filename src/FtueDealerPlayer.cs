/*
 * In rounds one to three the dealer keeps hitting while its count is above the local player's
 * first hand; otherwise it follows the normal dealer rule.
 */
using UnityEngine;

public class FtueDealerPlayer : DealerPlayer {


	public FtueDealerPlayer() : base() {}


	protected override Move GetPlayMove(PlayerHand dealerHand, GameBoard board) {
		if (board.CurrentRound <= 3) {
			PlayerHand hand = board.myPlayer.hands[0];
			if (dealerHand.count > hand.count) {
				return board.GetHitMove();
			}
		}
		return base.GetPlayMove(dealerHand, board);
	}
}
