// The tutorial game. Every seat, the dealer's included, draws from its own deck, stacked at each
// deal so the scripted rounds of FTUEController play out: in round 1 the player hits once
// without reaching 21, stands, and the dealer busts on a hit; the player also wins rounds 2 and
// 3, the first elimination round. Later rounds deal from the shoe.
public class FirstGameBoard : GameBoard
{
	// Per round, one deck a seat (dealer first). A deck deals its string in order, the deal's two
	// cards and then the hits, and goes on with shuffled cards once the string runs out.
	static readonly string[][] scriptedDecks = new string[][] {
		// Dealer 16 hits a king. Seat 1 hits 15 and busts; the player hits 16 to 18.
		new [] { "10D,6C,KS", "10C,5H,9S", "9H,7S,2C", "8D,9C" },
		// Dealer stands on 17; the player has 19, or 21 with a hit or double.
		new [] { "10S,7H", "10H,6D,8C", "9C,KD,2H", "10D,8S" },
		// As round 2, and seat 1's 16 loses whether it hits or stands.
		new [] { "QH,7C", "10S,6H,10D", "KC,9D,2S", "JC,8H" },
	};

	public FirstGameBoard(GameModeConfig config) : base(config)
	{
		StackDecks();
	}

	public override DealMove GetDealMove()
	{
		if (state == GameBoardState.Deal)
		{
			StackDecks();
		}
		return base.GetDealMove();
	}

	void StackDecks()
	{
		int round = CurrentRound - 1;
		for (int i = 0; i < players.Length; i++)
		{
			if (round < scriptedDecks.Length && i < scriptedDecks[round].Length)
			{
				players[i].deck = new DeckCollection(scriptedDecks[round][i]);
			}
			else
			{
				players[i].deck = cardDeck;
			}
		}
	}
}
