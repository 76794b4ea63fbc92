/*
 * Chooses the dealer's moves from the board state. Bookkeeping states map straight to moves built
 * by the board, and in play the dealer first flips any face-down card, then hits below 17 and on
 * soft 17 and stands otherwise. Unsupported states log an error and return null.
 */
using UnityEngine;

public class DealerPlayer {
	
	protected DealerPlayer() {}

	public Move GetMove(GameBoard board) {
		Debug.LogFormat("Dealer choose move, gamestate is {0}", board.state);
		if (board.state == GameBoardState.EndBets) {
			return board.GetEndBetsMove();
		} else if(board.state == GameBoardState.EndRound) {
			var move = board.GetEndRoundMove();
			// End-of-round and end-of-insurance moves get a fixed delay of 1.0, while the others
			// keep their default.
			move.delay = 1.0f;
			return move;
		} else if(board.state == GameBoardState.EndInsurance) {
			var move = board.GetEndInsuranceMove();
			move.delay = 1.0f;
			return move;
		} else if(board.state == GameBoardState.Deal) {
			var move = board.GetDealMove();
			return move;
		} else if (board.state == GameBoardState.GameOver) {
			return board.GetGameOverMove();
		} else if (board.state == GameBoardState.Play) {
			PlayerHand hand = board.dealer.hands[0];
			// A face-down card is flipped before any hit or stand, and the flip takes a whole
			// move.
			if (HandNeedsFlip(hand)) {
				return board.GetFlipCardMove();
			}
			return GetPlayMove(hand, board);
		} else {
			Debug.LogErrorFormat("Unsupported game board state: {0}", board.state);
			return null;
		}
	}
	
	protected virtual Move GetPlayMove(PlayerHand dealerHand, GameBoard board) {
		MoveType action = GetMoveType(dealerHand);

		switch(action) {
			case MoveType.Hit:
					return board.GetHitMove();
			case MoveType.Stand:
					return board.GetStandMove();
		}
		// Returns null for any other type, although GetMoveType yields only Hit or Stand.
		return null;
	}
	
	bool HandNeedsFlip(PlayerHand hand) {
		for (int i=0;i<hand.cards.Count;i++) {
			if (hand.cards[i].state == CardState.FaceDown) {
				return true;
			}
		}
		return false;
	}
	
	public MoveType GetMoveType(PlayerHand dealerHand) {
		// Soft 17 hits: ace and 6 count 17 and are soft, so the dealer hits, while 10 and 7 stand.
		if (dealerHand.count >= 18) {
			return MoveType.Stand;
		}
		if (dealerHand.count < 17) {
			return MoveType.Hit;
		}
		if (dealerHand.count == 17 && dealerHand.isHard) {
			return MoveType.Stand;
		}
		if (dealerHand.count == 17 && dealerHand.isSoft) {
			return MoveType.Hit;
		}
		return MoveType.Stand;
	}
	
	public static DealerPlayer PlayerForBoard(GameBoard board) {
		if (board is FirstGameBoard) {
			return new FtueDealerPlayer();
		} else {
			return new DealerPlayer();
		}
	}
}
