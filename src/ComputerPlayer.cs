/*
 * Chooses moves for a non-dealer seat. The constructor picks weighted-random play, delay and bet
 * profiles from the AI configuration in title data, and flattens the play table into a dictionary
 * keyed by "row,column" labels. GetMove dispatches on the board state. In play, it looks up the
 * hand and dealer up-card label in that dictionary and converts the stored AIMove, depending on
 * whether doubling is allowed. In betting, it builds BetMoveParameters from the board and passes
 * them to one of three bet formulas chosen by the bet profile id. Each move it returns then gets a
 * delay rolled from the delay table, and the profiles and dictionary stay fixed for the object's
 * lifetime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class ComputerPlayer {
	
	/// <summary>
	/// Filled once by LoadConfiguration and read by GetMoveType; keys have the same "hand,dealer"
	/// shape that CreateKey and CreatePairKey build.
	/// </summary>
	Dictionary<string, AIMove> moves;
	PlayProfile playProfile;
	CSVTable playTable;
	/// <summary>
	/// Each row holds a Conditions string, a TotalWeight and integer weights from column index 2
	/// on; the headers of those weight columns are the delay values GetDelay returns.
	/// </summary>
	CSVTable delayTable;
	BetProfile betProfile;
	
	/// <summary>
	/// Reads the AI configuration immediately, so that configuration has to be present whenever a
	/// player is created.
	/// </summary>
	protected ComputerPlayer() {
		LoadConfiguration(PlayFabManager.TitleData.aiConfig);
	}
	
	/// <summary>
	/// Joins the play and bet profile ids with a hyphen, so a play id p and bet id b2 give "p-b2".
	/// </summary>
	public string Identifier {
		get {
			return  $"{playProfile.id}-{betProfile.id}";
		}
	}
	
	/// <summary>
	/// An unknown cell code is logged and becomes None, which ConvertToMoveType later turns into
	/// MoveType.None.
	/// </summary>
	AIMove ConfigValueToAIMove(string value) {
		switch(value) {
			case "H":
				return AIMove.Hit;
			case "Dh":
				return AIMove.DoubleOrHit;
			case "Ds":
				return AIMove.DoubleOrStand;
			case "S":
				return AIMove.Stand;
			case "SP":
				return AIMove.Split;
			default:
				Debug.LogErrorFormat("Could not determine move type for '{0}'", value);
				return AIMove.None;
		}
	}
	
	/// <summary>
	/// Weighted pick. With weights 3 and 1 the roll is 0..3: rolls 0-2 pick the first profile and
	/// roll 3 the second. A single profile skips the roll, and an empty array throws.
	/// </summary>
	T GetRandomProfile<T>(T[] profiles) where T: AIProfile {
		if (profiles.Length > 1) {
			int totalWeight = 0;
			profiles.each(item => {
				totalWeight += item.weight;
			});
			int roll = UnityEngine.Random.Range(0, totalWeight);
			for(int i=0;i<profiles.Length;i++) {
				roll -= profiles[i].weight;
				if (roll < 0) {
					return profiles[i];
				}
			}
		}
		// Also reached when the roll never drops below zero, for example when all weights are zero.
		return profiles[0];
	}
	
	/// <summary>
	/// The delay profile contributes only its table, while the play profile is kept because its id
	/// labels the log lines.
	/// </summary>
	void LoadConfiguration(AIConfiguration config) {
		playProfile = GetRandomProfile(config.play);
		playTable = playProfile.GetTable();
		delayTable = GetRandomProfile(config.delay).GetTable();
		betProfile = GetRandomProfile(config.bet);
		
		moves = new Dictionary<string, AIMove>();
    // Every cell becomes one entry: the first cell of an indexed row is its label and each column
    // header is joined to it, so row "17" and column "10" give key "17,10"; a repeated label
    // overwrites the earlier entry.
    for (int row = 0; row < playTable.indexedRows.Count; row++) {
      string rowKey = playTable.indexedRows[row][0];
      
      for(int col = 0; col < playTable.cols.Count; col++) {
        string colKey = playTable.cols[col];
        
        string rawValue = playTable.GetValue<string>(colKey, rowKey);
        string key = string.Format("{0},{1}", rowKey, colKey);
        moves[key] = ConfigValueToAIMove(rawValue);
      }
    }
		
		DumpPlayProfile();
	}
	
	/// <summary>
	/// Snapshot of the current player's betting situation, built once per bet by FromGameBoard and
	/// only read by the GetBetAmount formulas; rival bankrolls are estimated from round-start
	/// figures.
	/// </summary>
	public struct BetMoveParameters {
		public int rank;
		public int currentRound;
		public int activePlayers;
		public int lowestBet;
		public int highestBet;
		public int minimumBet;
		public int maximumBet;
		public int playerMaximumPossibleBet;
		public int minBetToExceedNextLowestBankroll;
		public int bankroll;
		public int lowestBankroll;
		public int nextHighestBankroll;
		public int winningBankrollToBeat;
		public int winningNextLowestBankroll;
		public int highestBankroll;
		public bool isLastRank;
		public bool isEliminationRound;
		public bool isStartingPlayer;
		
		public static BetMoveParameters FromGameBoard(GameBoard board) {
			BetMoveParameters parameters = new BetMoveParameters {
				rank = board.currentPlayer.rank,
				lowestBet = board.currentMinimumBet,
				highestBet = board.currentMaximumBet,
				minimumBet = board.config.baseMinBet,
				maximumBet = board.config.baseMaxBet,
				currentRound = board.CurrentRound,
				activePlayers = board.ActivePlayerCount - 1, // subtract one because active player count includes dealer
				bankroll = board.currentPlayer.bankroll,
				isEliminationRound = board.IsEliminationRound,
				isStartingPlayer = board.startingPlayerId == board.currentPlayerId
			};
			
			RoundInfo round = board.currentRound;
			// The largest stake possible, limited by both the player's bankroll and the table
			// maximum.
			parameters.playerMaximumPossibleBet = Mathf.Min(parameters.bankroll, parameters.maximumBet);
			
			parameters.lowestBankroll = round.lowestStartingBankroll;
			parameters.highestBankroll = round.highestStartingBankroll;
			// activePlayers already excludes the dealer, so rank equal to it means last place, for
			// example rank 4 of 4 seated players.
			parameters.isLastRank = (parameters.rank == parameters.activePlayers);
			
			// Rank 1 has nobody above it, so nextHighestBankroll stays zero for the leader.
			if (parameters.rank > 1) {
				parameters.nextHighestBankroll = round.GetStartingBankrollForRank(parameters.rank - 1);
			}
			// -1 means there is no lower rank, and then winningNextLowestBankroll stays zero.
			int nextLowestRank = round.GetNextLowestRank(parameters.rank);

			// Iterate over all players except the current player
			for(int p=0; p < board.players.Length; p++) {
				Player player = board.players[p];
				if (player.isDealer) {
					continue;
				}
				if (player.hands == null || player.hands.Count == 0) {
					continue;
				}
				if (player.playerId == board.currentPlayerId) {
					continue;
				}
				
				// Only each rival's first hand is counted. A rival who has not bet yet is assumed
				// to bet the current minimum, and that bet is taken out of their bankroll.
				int bet = player.hands[0].currentBet;
				int roundStartingBankroll = player.bankroll;
				if (bet == 0) {
					bet = board.currentMinimumBet;
					roundStartingBankroll -= bet;
				}
				
				// We use the person's bankroll at the beginning of the round plus their blackjack bonus as our basis of comparison
				int blackjackBankroll = roundStartingBankroll + (2 * bet);
				
				// Starts at zero, so it ends as the largest figure among the other non-dealer
				// players who hold a hand.
				parameters.winningBankrollToBeat = Mathf.Max(parameters.winningBankrollToBeat, blackjackBankroll);
				
				// ranksAtRoundStart is indexed by seat, the same index p used for board.players.
				if (nextLowestRank != -1 && round.ranksAtRoundStart[p] == nextLowestRank) {
					parameters.winningNextLowestBankroll = Mathf.Max(parameters.winningNextLowestBankroll, blackjackBankroll);
				}
			}
			
			// The stake needed to pass the next lower player's best outcome, raised to at least
			// the minimum, rounded up to a multiple of it and capped by bankroll: gap 730-500=230
			// with minimum 25 becomes 250.
			if (!parameters.isLastRank) {
				int nextLowestBet = 0;
				nextLowestBet = parameters.winningNextLowestBankroll - parameters.bankroll;
				nextLowestBet = Mathf.Max(nextLowestBet, parameters.minimumBet);
				nextLowestBet = Mathf.CeilToInt((float)nextLowestBet / parameters.minimumBet) * parameters.minimumBet;
				nextLowestBet -= (nextLowestBet % parameters.minimumBet);
				
				parameters.minBetToExceedNextLowestBankroll = Mathf.Min(parameters.bankroll, nextLowestBet);
			}
			// Last-ranked players skip the block above, so they end with exactly the minimum here.
			parameters.minBetToExceedNextLowestBankroll = Mathf.Max(parameters.minBetToExceedNextLowestBankroll, parameters.minimumBet);
	
			return parameters;
		}
	}
	
	/// <summary>
	/// Deterministic formula for bet profile b1 and for any unknown profile id. Branches are tested
	/// in order: first round, leader, last place in an elimination round, last place, then second
	/// place with at least three players; anything else logs an error and bets the minimum. The
	/// tags BL1 to BL10 name the branch taken and mean the same in all three formulas.
	/// </summary>
	public static int GetBetAmount1(BetMoveParameters parameters) {		
		int total = 0;
		if (parameters.currentRound == 1) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL1");
				total = parameters.minimumBet;
			} else {
				UnityEngine.Debug.Log("BL2");
				// A quarter of bankroll rounded down to a multiple of the minimum, but never above
				// the lowest bet already placed: bankroll 1000 with minimum 25 gives 250 before
				// that cap.
				total = parameters.bankroll / 4;
				total -= total % parameters.minimumBet;
				total = Mathf.Min(parameters.lowestBet, total);
			}
		} else if (parameters.rank == 1) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL3");
				total = parameters.minimumBet;
			} else {
				UnityEngine.Debug.Log("BL4");
				
				// Half the gap to the best outcome of any rival, rounded down to a multiple of the
				// minimum: rival 1300 against bankroll 1000 with minimum 25 gives 150. A negative
				// gap falls back to the minimum.
				total = (parameters.winningBankrollToBeat - parameters.bankroll) / 2;
				total -= total % parameters.minimumBet;
				total = Mathf.Max(total, parameters.minimumBet);
			}
		} else if (parameters.isLastRank && parameters.isEliminationRound) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL5");
				
				// All-in: last place in an elimination round bets as much as bankroll and table
				// maximum allow, whether or not it started.
				total = parameters.playerMaximumPossibleBet;
			} else {
				UnityEngine.Debug.Log("BL6");
				
				total = parameters.playerMaximumPossibleBet;
			}
		} else if (parameters.isLastRank) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL7");
				
				// The gap to the next higher round-start bankroll, rounded down to a multiple of
				// the minimum, with the minimum as a floor.
				total = parameters.nextHighestBankroll - parameters.bankroll;
				total -= total % parameters.minimumBet;
				total = Mathf.Max(total, parameters.minimumBet);
			} else {
				UnityEngine.Debug.Log("BL8");
				
				total = parameters.minBetToExceedNextLowestBankroll;
			}
		} else if (parameters.rank == 2 && parameters.activePlayers >= 3) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL9");
				
				// Aims to reach 1.5 times the lowest round-start bankroll. With lowest 400,
				// bankroll 500, minimum 25 and maximum 1000, this gives 600-500=100, which no
				// clamp changes.
				total = ((parameters.lowestBankroll * 3) / 2);
				total -= parameters.bankroll;
				total = Mathf.Max(total, parameters.minimumBet);
				total = Mathf.Min(total, parameters.bankroll);
				total = Mathf.Min(total, parameters.maximumBet);
				total -= (total % parameters.minimumBet);
			} else {
				UnityEngine.Debug.Log("BL10");
				
				total = parameters.minBetToExceedNextLowestBankroll;
			}
		} else {
			UnityEngine.Debug.LogError("Assigning MinBet. THIS SHOULD NOT HAPPEN");
			total = parameters.minimumBet;
		}
		
		return total;
	}
	
	/// <summary>
	/// Formula for bet profile b2. It uses the same branch order as GetBetAmount1, but randomises
	/// round one and uses factors of 1.5 for the starting last-ranked player and 1.75 for second
	/// place.
	/// </summary>
	public static int GetBetAmount2(BetMoveParameters parameters) {
		int total = 0;
		if (parameters.currentRound == 1) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL1");
				
				// Random.Range on ints excludes its upper bound, so with bankroll 1000 and minimum
				// 25 the roll is 25 to 249, and for example 137 rounds down to 125.
				total = UnityEngine.Random.Range(parameters.minimumBet, parameters.bankroll / 4);
				total -= (total % parameters.minimumBet);
			} else {
				UnityEngine.Debug.Log("BL2");
				
				int possibleMax = parameters.bankroll / 4;
				int min = Mathf.Min(parameters.lowestBet, possibleMax);
				int max = Mathf.Min(parameters.lowestBet, possibleMax);
				
				total = UnityEngine.Random.Range(min, max);
				total -= (total % parameters.minimumBet);
			}
		} else if (parameters.rank == 1) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL3");
				
				total = parameters.minimumBet;
			} else {	
				UnityEngine.Debug.Log("BL4");
				
				total = (parameters.winningBankrollToBeat - parameters.bankroll) / 2;
				total -= (total % parameters.minimumBet);
				total = Mathf.Max(total, parameters.minimumBet);
			}
		} else if (parameters.isLastRank && parameters.isEliminationRound) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL5");
				
				total = parameters.playerMaximumPossibleBet;
			} else {
				UnityEngine.Debug.Log("BL6");
				
				total = parameters.playerMaximumPossibleBet;
			}
		} else if (parameters.isLastRank) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL7");
				
				// The gap to the next higher bankroll times 1.5, truncated and not rounded to the
				// minimum: a gap of 130 gives 195.
				total = parameters.nextHighestBankroll - parameters.bankroll;
				total = (int)(total * 1.5f);
			} else {
				UnityEngine.Debug.Log("BL8");
				
				total = parameters.minBetToExceedNextLowestBankroll;
			}
		} else if (parameters.rank == 2 && parameters.activePlayers >= 3) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL9");
				
				// Same steps as the GetBetAmount1 second-place case, but with lowest 400 the
				// target is 700 before bankroll is subtracted.
				total = (int)(parameters.lowestBankroll * 1.75f);
				total -= parameters.bankroll;
				total = Mathf.Max(total, parameters.minimumBet);
				total = Mathf.Min(total, parameters.bankroll);
				total = Mathf.Min(total, parameters.maximumBet);
				total -= (total % parameters.minimumBet);
			} else {
				UnityEngine.Debug.Log("BL10");
				
				total = parameters.minBetToExceedNextLowestBankroll;
			}
		} else {
			UnityEngine.Debug.LogError("Assigning MinBet. THIS SHOULD NOT HAPPEN");
			total = parameters.minimumBet;
		}

		return total;
	}
	
	/// <summary>
	/// Formula for bet profile b3. It places larger round-one bets, doubles the gap for the
	/// starting last-ranked player, and goes all-in for the non-starting last-ranked one.
	/// </summary>
	public static int GetBetAmount3(BetMoveParameters parameters) {
		int total = 0;
		if (parameters.currentRound == 1) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL1");
				
				// A random value from a quarter up to just under half of bankroll, so 250 to 499
				// for bankroll 1000, then rounded down with the minimum as a floor.
				total = UnityEngine.Random.Range(parameters.bankroll/4, parameters.bankroll/2);
				total -= (total % parameters.minimumBet);
				total = Mathf.Max(total, parameters.minimumBet);
			} else {
				UnityEngine.Debug.Log("BL2");
				
				// The highest bet so far plus a quarter, capped by bankroll: 200 becomes 250.
				total = parameters.highestBet;
				total += (total / 4);
				total = Mathf.Min(parameters.bankroll, total);
				total -= (total % parameters.minimumBet);
				total = Mathf.Max(total, parameters.minimumBet);
			}
		} else if (parameters.rank == 1) {	
			// This tag is logged for the non-starting leader too, so BL3 and BL4 then appear
			// together.
			UnityEngine.Debug.Log("BL3");
			
			if (parameters.isStartingPlayer) {
				total = parameters.minimumBet;
			} else {
				UnityEngine.Debug.Log("BL4");
				
				total = (parameters.winningBankrollToBeat - parameters.bankroll) / 2;
				total -= (total % parameters.minimumBet);
				total = Mathf.Max(total, parameters.minimumBet);
			}
		} else if (parameters.isLastRank && parameters.isEliminationRound) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL5");
				
				total = parameters.playerMaximumPossibleBet;
			} else {
				UnityEngine.Debug.Log("BL6");
				
				total = parameters.playerMaximumPossibleBet;
			}
		} else if (parameters.isLastRank) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL7");
				
				total = parameters.nextHighestBankroll - parameters.bankroll;
				// A gap of 130 doubles to 260 and, with minimum 25, rounds down to 250.
				total *= 2;
				total -= (total % parameters.minimumBet);
			} else {
				UnityEngine.Debug.Log("BL8");
				
				total = parameters.playerMaximumPossibleBet;
			}
		} else if (parameters.rank == 2 && parameters.activePlayers >= 3) {
			if (parameters.isStartingPlayer) {
				UnityEngine.Debug.Log("BL9");
				
				total = (int)(parameters.lowestBankroll * 1.75f);
				total -= parameters.bankroll;
				total = Mathf.Max(total, parameters.minimumBet);
				total = Mathf.Min(total, parameters.bankroll);
				total = Mathf.Min(total, parameters.maximumBet);
				total -= (total % parameters.minimumBet);
			} else {
				UnityEngine.Debug.Log("BL10");
				
				total = parameters.minBetToExceedNextLowestBankroll;
			}
		} else {
			UnityEngine.Debug.LogError("Assigning MinBet. THIS SHOULD NOT HAPPEN");
			total = parameters.minimumBet;
		}
		
		return total;
	}
	
	void DumpPlayProfile() {
		// StringEnumConverter writes AIMove names instead of their numbers.
		string json = JsonConvert.SerializeObject(moves, new StringEnumConverter());
		Debug.LogFormat("{0}: {1}", playProfile.id, json);
	}
	
	/// <summary>
	/// True only while the first hand is active and still holds at most two cards.
	/// </summary>
	bool GetIsFirstMove(GameBoard board) {
		if (board.currentHandIndex > 0) {
			return false;
		}
		if (board.GetCurrentHand().cards.Count > 2) {
			return false;
		}
		return true;
	}
	
	int GetCurrentHandScore(GameBoard board) {
		return board.GetCurrentHand().count;
	}
	
	/// <summary>
	/// Any value Enum.Parse rejects, null included, yields Initialized, because the exception is
	/// swallowed.
	/// </summary>
	GameBoardState SafeParseState(string value) {
		GameBoardState state = GameBoardState.Initialized;
		try {
			state = (GameBoardState)Enum.Parse(typeof(GameBoardState), value);
		} catch {}
		return state;
	}
	
	/// <summary>
	/// Terms are split on '&amp;' and all must hold: FirstMove, Stage:&lt;state name&gt;, or
	/// Hand:&lt;min&gt;-&lt;max&gt; with inclusive bounds, as in "FirstMove &amp; Hand:9-11". A
	/// malformed or unknown term logs an error and fails the whole condition.
	/// </summary>
	bool DoesBoardMeetConditions(GameBoard board, string conditions) {
		string[] parts = conditions.Split('&');
		for(int i=0;i<parts.Length;i++) {
			string part = parts[i].Trim();
			if (part == "FirstMove") {
				if (!GetIsFirstMove(board)) { 
					return false;
				}
			} else if (part.Contains(":")) {
				string[] predicate = part.Split(':');
				if (predicate.Length != 2) {
					Debug.LogErrorFormat("Impropertly formatted predicate: {0}", part);
					return false;
				}
				
				if (predicate[0] == "Stage") {
					GameBoardState value = SafeParseState(predicate[1]);
					if (board.state != value) {
						return false;
					}
				} else if (predicate[0] == "Hand") {
					string[] bounds = predicate[1].Split('-');
					if (bounds.Length != 2) {
						Debug.LogErrorFormat("Impropertly formatted range: {0}", predicate[1]);
						return false;
					}
					// Convert.ToInt32 throws on non-numeric bounds, and nothing here catches it.
					int min = Convert.ToInt32(bounds[0]);
					int max = Convert.ToInt32(bounds[1]);
					int handScore = GetCurrentHandScore(board);
					if (handScore < min || handScore > max) {
						return false;
					}
					
				} else {
					Debug.LogErrorFormat("Found unsupported term '{0}' in predicate '{1}'", predicate[0], part);
					return false;
				}
			} else {
				Debug.LogErrorFormat("Found unsupported predicate {0}", part);
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Rows are tried in order. With weights 1 and 3 under headers 0.5 and 1.0 and TotalWeight 4,
	/// roll 0 gives 0.5 and rolls 1 to 3 give 1.0. If a matching row's roll never drops below zero
	/// the search moves on to later rows, and with no result the delay is 0.
	/// </summary>
	float GetDelay(GameBoard board) {
		for(int i=0;i<delayTable.indexedRows.Count;i++) {
			string conditions = delayTable.GetValue<string>("Conditions", i);
			string[] row = delayTable.indexedRows[i];
			if (DoesBoardMeetConditions(board, conditions)) {
				int totalWeight = delayTable.GetValue<int>("TotalWeight", i);
				int roll = UnityEngine.Random.Range(0, totalWeight);
				for(int j=2;j<row.Length;j++) {
					string rawWeight = row[j];
					roll -= Convert.ToInt32(rawWeight);
					if (roll < 0) {
						return (float)Convert.ToDouble(delayTable.cols[j]);
					}
				}
			}
		}
    return 0;
	}
	
	public Move GetMove(GameBoard board) {
		Move move = null;
		// Any state other than Play, Bet and Insurance is logged and then throws.
		if (board.state == GameBoardState.Play) {
			move = GetPlayMove(board);
		} else if(board.state == GameBoardState.Bet) {
			move = GetBetMove(board);
		} else if(board.state == GameBoardState.Insurance) {
			move = board.GetInsuranceMove(0);
		} else {
			Debug.LogErrorFormat("{0}", board.state.ToString());
			throw new NotImplementedException();
		}
		
		// The delay is rolled after the move is built, against the same board state.
		move.delay = GetDelay(board);
		return move;
	}
	
	/// <summary>
	/// Any move type other than the four handled below, including None from an unknown table code,
	/// ends in NotImplementedException.
	/// </summary>
	protected virtual Move GetPlayMove(GameBoard board) {
	
		// Determine the current hand
		PlayerHand playerHand = board.GetCurrentHand();
		PlayerHand dealerHand = board.dealerHand;
		
		// Determine posistion of the current hand
		// This determines if we can split and/or double
		bool isSplitAllowed = board.CanSplit();
		bool isDoubleAllowed = board.CanDouble();
		
		// Determine move type
		MoveType action = GetMoveType(playerHand, dealerHand, isSplitAllowed, isDoubleAllowed);
		
		switch(action) {
			case MoveType.Double:
					return board.GetDoubleMove();
			case MoveType.Hit:
					return board.GetHitMove();
			case MoveType.Split:
					return board.GetSplitMove();
			case MoveType.Stand:
					return board.GetStandMove();
		}		
		throw new NotImplementedException();
	}
	
	/// <summary>
	/// Unknown bet profile ids use the b1 formula; a stake below the minimum is logged but still
	/// used.
	/// </summary>
	protected virtual BetMove GetBetMove(GameBoard board) {
    BetMoveParameters parameters = BetMoveParameters.FromGameBoard(board);

		int totalToBet = 0;
		switch(betProfile.id) {
			case ("b1"):
				totalToBet = GetBetAmount1(parameters);	
				break;
			case ("b2"):
				totalToBet = GetBetAmount2(parameters);	
				break;
			case ("b3"):
				totalToBet = GetBetAmount3(parameters);	
				break;
			default:
				totalToBet = GetBetAmount1(parameters);
				break;
		}
		if (totalToBet < parameters.minimumBet) {
			UnityEngine.Debug.LogErrorFormat("ERROR: Assigning bet value less than min bet ({0}) -- {1}", totalToBet, betProfile.id);
		}

    return board.GetBetMove(totalToBet);
	}
	
	/// <summary>
	/// Rank 1 is "A" and ranks 11 to 13 share "10", matching the labels the play table uses for
	/// pairs and dealer cards.
	/// </summary>
	string RankToString(int rank) {
		string value = null;
		switch(rank) {
			case 1:
				value = "A";
				break;
			case 11:
			case 12:
			case 13:
				value = "10";
				break;
			default:
				value = rank.ToString();
				break;
		}
		return value;
	}
	
	/// <summary>
	/// Soft hands are labelled by the ace plus the rest, so a soft 17 becomes "A6" and against a
	/// dealer 10 the key is "A6,10".
	/// </summary>
	string CreateKey(PlayerHand hand, Card dealerCard) {
		string handValue = null;
		string dealerValue = RankToString(dealerCard.rank);
		if(hand.isSoft) {
			handValue = string.Format("A{0}", hand.count-11);
		} else {
			handValue = hand.count.ToString();
		}
		return string.Format("{0},{1}", handValue, dealerValue);
	}
	
	/// <summary>
	/// Repeats the card label, so two eights against a dealer ace give "88,A"; either card being
	/// null yields an empty string.
	/// </summary>
	string CreatePairKey(Card card, Card dealerCard) {
		if (card == null || dealerCard == null) {
			return string.Empty;
		}
		string handValue = null;
		string dealerValue = null;
		
		handValue = RankToString(card.rank);
		dealerValue = RankToString(dealerCard.rank);
		
		return string.Format("{0}{0},{1}", handValue, dealerValue);
	}
	
	/// <summary>
	/// The pair entry is used only when the hand is a pair, splitting is allowed and the table has
	/// that key; otherwise the total entry is used, and a missing key logs an error and leaves
	/// Stand.
	/// </summary>
	public MoveType GetMoveType(PlayerHand playerHand, PlayerHand dealerHand, bool isSplitAllowed = true, bool isDoubleAllowed = true) {
		MoveType type = MoveType.Stand;
		string key = CreateKey(playerHand, dealerHand.cards[0]);
		string pairKey = CreatePairKey(playerHand.cards[0], dealerHand.cards[0]);
		if (playerHand.isPair && isSplitAllowed && moves.ContainsKey(pairKey)) {
			var move = moves[pairKey];
			type = ConvertToMoveType(move, isDoubleAllowed);
			Debug.LogFormat("Computer Player: {0}: {1}->{2} ({3})", key, move, type, playProfile.id);
		} else if (moves.ContainsKey(key)) {
			AIMove move = moves[key];
			type = ConvertToMoveType(move, isDoubleAllowed);
			Debug.LogFormat("Computer Player: {0}: {1}->{2} ({3})", key, move, type, playProfile.id);
		} else {
			Debug.LogErrorFormat("Falling through on computer player: {0} and {1} ({2})", key, pairKey, playProfile.id);
		}
		
		return type;
	}
	
	/// <summary>
	/// DoubleOrHit and DoubleOrStand fall back to Hit or Stand when doubling is not allowed.
	/// </summary>
	MoveType ConvertToMoveType(AIMove aiMove, bool isDoubleAllowed) {
		switch (aiMove) {
			case AIMove.Double:
				return MoveType.Double;
			case AIMove.DoubleOrHit:
				return  (isDoubleAllowed ? MoveType.Double : MoveType.Hit);
			case AIMove.DoubleOrStand:
				return  (isDoubleAllowed ? MoveType.Double : MoveType.Stand);
			case AIMove.Hit:
				return MoveType.Hit;
			case AIMove.Split:
				return MoveType.Split;
			case AIMove.Stand:
				return MoveType.Stand;
			default:
				return MoveType.None;
		}
	}
	
	public enum AIMove
	{
		None, Double, DoubleOrHit, DoubleOrStand, Hit, Split, Stand
	}
	
	/// <summary>
	/// A FirstGameBoard gets the scripted FtueComputerPlayer, and any other board gets the
	/// table-driven player.
	/// </summary>
	public static ComputerPlayer PlayerForBoard(GameBoard board) {
		if (board is FirstGameBoard) {
			return new FtueComputerPlayer();
		} else {
			return new ComputerPlayer();
		}
	}
}
