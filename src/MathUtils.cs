/*
 * Blackjack payout and hand-count arithmetic, where one ace counts as 11 whenever that keeps the
 * total at 21 or below.
 */
using UnityEngine;

public static class MathUtils {

	public static int BetToBlackjackReward(int amount) {
		// Stake plus 1.5 times the stake rounded up: 25 gives 25 + 38 = 63.
		amount += (int)Mathf.Ceil(amount * 1.5f);
		return amount;
	}
	
	public static int BetToWinReward(int amount) {
		return amount * 2;
	}
	
	public static int BetToPushReward(int amount) {
		return amount;
	}
	
	public static bool IsBlackjack(Card card1, Card card2) {
		bool isBlackjack = false;
		// Either order of the two cards counts, as long as the other card's value is 10.
		isBlackjack |= (card1.rank == 1) && (card2.value == 10);
		isBlackjack |= (card2.rank == 1) && (card1.value == 10);
		
	   	return isBlackjack;
	}
	
	public static int GetCardCount(CardCollection cards) {
		int aceCount = cards.countAces;
		int rankCount = cards.nonAceCount;
		
		if (aceCount == 0) {
			return rankCount;
		}
		
		if (aceCount == 1) {
			if (rankCount <= 10) {
				return rankCount + 11;
			} else {
				return rankCount + 1;
			}
		}
		
		// Only one ace can count as 11, so each extra ace adds 1: two aces and 9 give 10, then 21.
		rankCount += (aceCount - 1);
		if (rankCount <= 10) {
			return rankCount + 11;
		} else {
			return rankCount + 1;
		}
	}
	
	public static bool IsHardCount(CardCollection cards) {
		int aceCount = cards.countAces;
		if (aceCount == 0) {
			return true;
		}
		
		int rankCount = cards.nonAceCount;
		// Hard when even one ace at 11 would bust: ace, ace and 10 give 11, which is above 10. A
		// total of 21 or more is also hard, so ace plus 10 is hard.
		if (rankCount + aceCount - 1 > 10) {
			return true;
		}
		
		int total = MathUtils.GetCardCount(cards);
		if(total >= 21) {
			return true;
		}
		return false;
	}

}
