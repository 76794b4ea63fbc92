using System;

// Distinct bits, so several states can be tested at once; the names are also the "Stage:" terms
// of the AI delay tables.
[Flags]
public enum GameBoardState
{
	Initialized = 0,
	Bet = 1,
	EndBets = 2,
	Deal = 4,
	Insurance = 8,
	EndInsurance = 16,
	Play = 32,
	EndRound = 64,
	GameOver = 128,
	Finished = 256
}
