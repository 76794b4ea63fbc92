// The offline practice game. The debug game types rig the deal to reach the situation they test:
// the dealer's deck gives the up card and then the hole card, and seat 2 is the player. Hits and
// every other game type come from the shoe.
public class PracticeGameBoard : GameBoard
{
	public PracticeGameBoard(GameModeConfig config) : base(config)
	{
	}

	public override DealMove GetDealMove()
	{
		if (state == GameBoardState.Deal)
		{
			RigDeal();
		}
		return base.GetDealMove();
	}

	void RigDeal()
	{
		switch (GameBoardManager.activeGameType)
		{
		case GameType.Insurance:
			// Ace up without a blackjack under it.
			dealer.deck = new DeckCollection("AS,7D");
			break;
		case GameType.InsuranceDealer21:
			dealer.deck = new DeckCollection("AS,KD");
			break;
		case GameType.InsurancePlayer21:
			// Even money: the player's blackjack against an ace.
			dealer.deck = new DeckCollection("AS");
			players[2].deck = new DeckCollection("AH,KC");
			break;
		case GameType.Splitsville:
			players[2].deck = new DeckCollection("8H,8C");
			break;
		}
	}
}
