/*
 * Holds the state of a multi-seat blackjack tournament and advances it one move at a time. Seat 0
 * is the dealer and seats 1 to maxPlayers are players. A Get…Move method reads the board, and
 * deals from a deck where needed, to build a move. ApplyMove then dispatches it to the matching
 * Apply…Move, which changes hands, bankrolls, the turn and state, then records the move, re-ranks
 * players and raises OnMoveApplied and OnReadyForMove. The state runs through betting, dealing, an
 * optional insurance phase, play and round end, then returns to betting or moves to game over.
 * Each round closes with payouts, possible eliminations and a fresh RoundInfo snapshot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;


/// <summary>
/// With OptIn, only members marked JsonProperty are read and written, so deckQueue, cardDeck, the
/// timer fields and timerEnabled are not part of the serialized board. After deserialization they
/// hold only what their initializers or later assignments give them.
/// </summary>
[JsonObjectAttribute(MemberSerialization.OptIn)]
public class GameBoard
{
	/// <summary>
	/// Each deal in GetDealMove takes the next deck from this queue, in queue order, and makes it
	/// the new cardDeck. When the queue is null or empty, the current cardDeck stays in use.
	/// </summary>
	public Queue<Deck> deckQueue;

	/// <summary>
	/// Shared shoe for seats without their own deck, and for every seat outside the Deal state. It
	/// is built from config.deckCount decks and shuffled in the constructor, and again when an
	/// applied end-round move has shuffle set.
	/// </summary>
	public Deck cardDeck;

	[JsonProperty]
	protected GameModeConfig _config;

	[JsonProperty]
	protected int _currentPlayerId;

	[JsonProperty]
	protected GameBoardState _state = GameBoardState.Initialized;

	[JsonProperty]
    public int startingPlayerId;

	[JsonProperty]
	protected int _currentHand;

	[JsonProperty]
	public RoundInfo currentRound;

	[JsonProperty]
	public List<RoundInfo> completedRounds = new List<RoundInfo>();

	/// <summary>
	/// Index 0 is the dealer, and index i holds the seat whose playerId is i. CapturePlayerRanks
	/// and the elimination code rely on that match when they index by playerId.
	/// </summary>
	[JsonProperty]
    protected Player[] _players;

	//Tracks what moves were sent.
	[JsonProperty]
    protected List<Move> _previousMoves = new List<Move>();

    /// <summary>
    /// Unscaled seconds since Begin or the last applied move. Tick adds to it only in timed states,
    /// and ApplyMove resets it to 0.
    /// </summary>
    protected float TimeSinceLastMove;

    /// <summary>
    /// When false, Tick stops adding time, and CurrentTurnTimeExpired keeps comparing against the
    /// frozen value.
    /// </summary>
    public bool timerEnabled = true;

    /// <summary>
    /// Stays -1 until Begin stores Time.unscaledTime in it.
    /// </summary>
    protected float _startTime = -1;

	/// <summary>
	/// When the shared deck holds this many cards or fewer at round end, the end-round move asks
	/// for a fresh shuffled shoe.
	/// </summary>
	protected const int minCards = 50;

	/// <summary>
	/// Used by the JSON deserializer. It skips all setup in the public constructor, so players,
	/// config and rounds come only from the serialized JsonProperty members.
	/// </summary>
	[JsonConstructorAttribute]
	protected GameBoard() {}


	/// <summary>
	/// Builds the seats, repairs invalid config values before storing config in _config, creates
	/// and shuffles the shared shoe, and opens round 1. State stays Initialized until Begin
	/// switches it to Bet.
	/// </summary>
	public GameBoard(GameModeConfig config)
	{
		Debug.LogFormat("Creating gameboard with config: {0} ", JsonConvert.SerializeObject(config));

		//setup players
		Player dealerPlayer = new Player(Move.DealerPlayerId, PlayerType.Dealer);
		// One extra slot keeps seat numbers equal to playerIds: maxPlayers 4 gives 5 entries, with
		// the dealer at 0 and players 1 to 4.
		players = new Player[config.maxPlayers+1];
		players[0] = dealerPlayer;
		for(int i=0; i<config.maxPlayers; i++)
		{
			players[i+1] = new Player(i+1, config.baseBankRoll);
		}

		//setup validation
		if(config.deckCount <= 0)
		{
			Debug.LogErrorFormat("Error: game mode '{0}' has no decks, using 4 as a default", config.id);
			config.deckCount = 4;
		}

		// Max must be strictly above min. For example, min 10 and max 10 is repaired to max 11.
		if (config.baseMaxBet <= config.baseMinBet) {
			Debug.LogErrorFormat("Error: game mode '{0}' invalid min and max bets {1} and {2}, setting max to min+1", config.id, config.baseMinBet, config.baseMaxBet);
			//using int arithm.
			config.baseMaxBet = config.baseMinBet + 1;
		}

		if(config.baseChips==null || config.baseChips.Length == 0)
		{
			Debug.LogErrorFormat("Error: game mode '{0}' has no bets, using defaults based on min and max", config.id);
			//using int arithm.
			int betStep = (config.baseMaxBet - config.baseMinBet) / 3;
			config.baseChips = new int[4];
			config.baseChips[0] = config.baseMinBet;
			config.baseChips[1] = config.baseMinBet + betStep;
			config.baseChips[2] = config.baseMinBet + (2*betStep);
			config.baseChips[3] = config.baseMaxBet;
		}

		// Runs after the deckCount repair, so the shoe is never built from zero or negative decks.
		cardDeck = new DeckCollection(config.deckCount);
		cardDeck.Shuffle ();

		//setup starting state
		currentPlayerId = 1;
		startingPlayerId = 1;
		currentRound = new RoundInfo();
		currentRound.roundId = 1;
		currentRound.ranksAtRoundStart = CapturePlayerRanks();
		currentRound.bankRollAtRoundStart = CapturePlayerBankrolls();
		_config = config;
	}

	#region EVENTS
	/// <summary>
	/// Raised after each applied move, once the state, the turn and the forced game-over check have
	/// been updated.
	/// </summary>
	public virtual event System.Action<Move> OnMoveApplied;

	/// <summary>
	/// Raised from Begin and after every applied move unless the board is Finished, with the seat
	/// whose turn it now is.
	/// </summary>
	public virtual event System.Action<Player> OnReadyForMove;

    #endregion

	#region DYNAMIC_TIME_PROPERTIES

	/// <summary>
	/// Time at which Begin ran, on Unity's unscaled clock; -1 before that.
	/// </summary>
	public float startTime{
		get{
			return _startTime;
		}
		private set{
			_startTime = value;
		}
	}

    /// <summary>
    /// The comparison is strict: with a timeout of 10, it becomes true only once more than 10
    /// seconds have built up in a Bet, Insurance or Play state.
    /// </summary>
    public bool CurrentTurnTimeExpired
    {
        get { return IsTimedState && TimeSinceLastMove > playerMoveTimeout; }
    }

    public float CurrentTimeSinceLastMove
    {
        get { return TimeSinceLastMove; }
    }

    protected bool IsTimedState
    {
        get
        {
            // GameBoardState is combined as bit flags here, so any non-zero overlap with these
            // three states counts as timed.
            GameBoardState timedStates = GameBoardState.Bet | GameBoardState.Insurance | GameBoardState.Play;
            return (state & timedStates) > 0;
        }
    }

	/// <summary>
	/// Only allowed from Initialized; a second call logs an error and changes nothing. Sets Bet,
	/// starts the clock and announces the first seat to bet, which is seat 1 after construction.
	/// </summary>
	public virtual void Begin()
	{
		Debug.Log("GameBoard Begin!");
        if (state != GameBoardState.Initialized)
        {
            Debug.LogError("Attempted to start Gameboard after it was already started");
            return;
        }

        state = GameBoardState.Bet;
		startTime = Time.unscaledTime;
		TimeSinceLastMove = 0;

		if(OnReadyForMove != null) OnReadyForMove(this.currentPlayer);
	}

	/// <summary>
	/// Read from config.timeout on every access, and compared with seconds in
	/// CurrentTurnTimeExpired.
	/// </summary>
	public virtual int playerMoveTimeout{
		get{
			return config.timeout;
		}
	}

    /// <summary>
    /// Must be called each frame for the turn clock to advance. It uses unscaledDeltaTime, so
    /// changes to Time.timeScale do not slow or pause it.
    /// </summary>
    public virtual void Tick()
    {
        if (timerEnabled && IsTimedState)
        {
            TimeSinceLastMove += Time.unscaledDeltaTime;
        }

    }
    #endregion

    #region PROERTIES

    public Player[] players
	{
		get{
			return _players;
		}
		protected set{
			_players = value;
		}
	}

	public int currentHandIndex
	{
		get{
			return _currentHand;
		}
		set{
			_currentHand = value;
		}
	}

	public List<Move> previousMoves{
		get{
			return _previousMoves;
		}
	}

	public int currentPlayerId{
		get
		{
			return _currentPlayerId;
		}
		set
		{
			_currentPlayerId = value;
		}
	}

	public GameBoardState state
	{
		get{
			return _state;
		}
		// Logs only on a real change, but always assigns the value.
		protected set{
			if(value != _state)
			{
				Debug.LogFormat("Set Gameboard state to {0}", value);
			}
			_state = value;
		}
	}

	public GameModeConfig config
	{
		get{
			return _config;
		}
	}
	#endregion

	#region PLAYERS

	public Player currentPlayer
	{
		get{
			// Selects the dealer by its move id; for any other id, the id is used directly as the
			// index into players.
			if(currentPlayerId == Move.DealerPlayerId)
			{
				return dealer;
			}
			return players[currentPlayerId];
		}
	}

	/// <summary>
	/// True only for Interactive seats, so it is false on the dealer's turn and for any other
	/// non-dealer player type.
	/// </summary>
	public bool isPlayerTurn
	{
		get{ 
			return currentPlayer.playerType == PlayerType.Interactive;
		}
	}

	public bool isDealerTurn
	{
		get{ 
			return currentPlayer.playerType == PlayerType.Dealer;
		}
	}

	public Player dealer
	{
		get{
			return players[0];
		}
	}

	/// <summary>
	/// Exists only after ApplyEndBetsMove has added the dealer's hand. ClearAllCards removes it at
	/// round end, and it is absent again until the next EndBets.
	/// </summary>
	public PlayerHand dealerHand
	{
		get{
			return dealer.hands[0]; //there can only be 1 dealer hand.
		}
	}
	#endregion

	#region ROUNDS

    //server sets these up in shared config 
    //client only uses the config data

    public int CurrentRound
	{
		get{
			// Counts the round in progress as one more than those completed, unless the game is
			// over. With 2 rounds completed it returns 3 during play, and 2 once the state is
			// GameOver or Finished.
			int result = completedRounds.Count; 
			if (!isGameOver) result++;
			return result;
		}
	}

	public bool IsEliminationRound
	{
		get{
			// config.rounds lists the round numbers at which a single last-ranked player is
			// dropped. With {3, 6, 9}, rounds 3, 6 and 9 are elimination rounds.
			return config.rounds.Contains(CurrentRound);
		}
	}

	public bool IsFinalRound
	{
		get{
			// The last entry of config.rounds marks the final round, so the array must have at
			// least one entry. With {3, 6, 9}, any round 9 or later is final.
			return CurrentRound >= config.rounds[config.rounds.Length-1];
		}
	}

	public Player[] PlayersWithZeroBankroll()
	{
		List<Player> result = new List<Player>();
		for (int i=0; i < players.Length; i++)
		{
			// Skips the dealer and eliminated seats, and only an exact bankroll of 0 is counted.
			if(players[i].isDealer) continue;
			if (players[i].playerState == PlayerState.Eliminated) continue;
			if(players[i].bankroll == 0) result.Add(players[i]);
		}
		return result.ToArray();
	}
	#endregion

	#region COMPUTED_VALUES

	public int insuranceCost
	{
		get{
			// Cost for whoever holds the turn; it is 0 when that seat cannot take insurance.
			return insuranceCostForPlayer(currentPlayer);
		}
	}

	public bool isEvenMoneyInsurance
	{
		get{
			// Insurance on a blackjack is offered as even money: the seat can afford insurance and
			// its current hand is already a blackjack.
			return (insuranceCost > 0) && currentPlayer.hands[currentHandIndex].isBlackjack;
		}
	}

	public int previousMovePlayerId
	{
		get{
			// -1 when no move has been applied yet.
			int result = -1;
			if(_previousMoves.Count>0)
			{
				result = _previousMoves[_previousMoves.Count-1].playerId;
			}
			return result;
		}
	}

	private bool hasPlayerWithInsurance
	{
		get{
			for(int i=1; i<players.Length; i++)
			{
				if(players[i].insurance>0){
					return true;
				}
			}
			return false;
		}
	}

	public int currentMinimumBet
	{
		get{
			// Starts from the largest bet and lowers it to the smallest positive one. Bets 20, 0
			// and 50 give 20. With no positive bet it equals the maximum, and outside the listed
			// states both are 0.
			int result = currentMaximumBet;
			if((state & (GameBoardState.Bet | GameBoardState.EndBets | GameBoardState.Deal | GameBoardState.EndRound | GameBoardState.Insurance)) > 0) {
				for (int i = 1; i < players.Length; i++) {
					Player player = players [i];
					for (int j = 0; j < player.hands.Count; j++) {
						PlayerHand hand = player.hands [j];
						if (hand.currentBet > 0) {
							result = Mathf.Min (result, hand.currentBet);
						}
					}
				}
			}
			return result;
		}
	}

	public int currentMaximumBet
	{
		get{
			int result = 0;
			if((state & (GameBoardState.Bet | GameBoardState.EndBets | GameBoardState.Deal | GameBoardState.EndRound | GameBoardState.Insurance)) > 0) {
				for (int i = 1; i < players.Length; i++) {
					Player player = players [i];
					for (int j = 0; j < player.hands.Count; j++) {
						PlayerHand hand = player.hands [j];
						// Scans every hand of every player seat, ignoring the dealer at index 0.
						result = Mathf.Max (result, hand.currentBet);
					}
				}
			}
			return result;
		}
	}

	public int currentMaxPossibleWin
	{
		get{
			int result = 0;
			if((state & (GameBoardState.Bet | GameBoardState.EndBets | GameBoardState.Deal | GameBoardState.EndRound | GameBoardState.Insurance)) > 0) {
				for (int i = 1; i < players.Length; i++) {
					Player player = players [i];
					if(player.isEliminated)
						continue;
					//regular blackjack payout 2:1
					int playerTotal = player.bankroll;
					for (int j = 0; j < player.hands.Count; j++) {
						PlayerHand hand = player.hands [j];
						playerTotal = playerTotal + (hand.currentBet * 2);
					}
					result = Mathf.Max (result, playerTotal);
				}
			}
			return result;
		}
	}
		
	public bool isGameOver
	{
		get{
			// GameOver is set by round logic; GetGameOverMove builds only from it, and applying
			// that move sets Finished.
			return state == GameBoardState.Finished || state == GameBoardState.GameOver;
		}
	}

	public int myPlayerId
	{
		get{
			// For the Uber game type the local seat is fixed at 2. Otherwise it is the first
			// Interactive seat, or -1 when none exists, which myPlayer and myRank then use as an
			// index.
			if (GameBoardManager.activeGameType == GameType.Uber) {
				return 2;
			}
			for(int i=1; i<players.Length; i++)
			{
				if(players[i].playerType == PlayerType.Interactive){
					return i;
				}
			}
			return -1;
		}
	}

	public Player myPlayer
	{
		get{ 
			return players [myPlayerId];
		}
	}

	public int myRank
	{
		get{
			return players [myPlayerId].rank;
		}
	}

	public bool iWon
	{
		get{
			// Ranks are shared on ties, so every player tied for the top bankroll at game end gets
			// true here.
			return isGameOver && myRank==1;
		}
	}

	public int ActivePlayerCount
	{
		get{
			// Counts index 0 as well, whenever the dealer's state is Active. ApplyDealMove uses
			// this count as the offset between a seat's first and second dealt card.
			int result = 0;
			for(int i=0; i<players.Length; i++)
			{
				if (players [i].playerState == PlayerState.Active)
				{
					result++;
				}
			}
			return result;
		}
	}

	public bool hasStarted{
		get{
			// Based on recorded moves, not on state, so it stays false after Begin until the first
			// move is applied.
			return _previousMoves.Count > 0;
		}
	}

	int CountOfPlayersNotEliminated
	{
		get{
			// Counts only seats 1 and up in the Active state. The game is forced to end when this
			// falls to 1 or below.
			int result = 0;
			for(int i=1; i<players.Length; i++)
			{
				if (players [i].playerState == PlayerState.Active)
				{
					result++;
				}
			}
			return result;
		}
	}

	Card[] GetAllPlayedCards()
	{
		// Collects the cards of every hand, the dealer's included. They are copied to an array
		// before Release, so the returned cards stay valid after the collection is released.
		var cards = CardCollection.Get();
		for(int i=0; i<players.Length; i++)
		{
			Player player = players[i];
			for(int j=0; j<player.hands.Count; j++)
			{
				PlayerHand hand = player.hands[j];
				cards.Add(hand.cards);
			}
		}
		var currentPlayedCards = cards.ToArray();
		cards.Release();
		return currentPlayedCards;
	}

	void ClearAllCards()
	{
		// Empties the hands of every seat, the dealer's included, and resets insurance stakes,
		// ready for the next round's bets.
		for(int i=0; i<players.Length; i++)
		{
			Player player = players[i];
			player.ClearHands();
			player.insurance = 0;
		}
	}

	Player[] GetPlayersWithRank(int rank)
	{
		List<Player> result = new List<Player>();
		for (int i = 1; i < players.Length; i++) {
			if (players [i].rank == rank) {
				result.Add (players [i]);
			}
		}
		return result.ToArray ();
	}

	Player[] GetPlayersBelowMinimumBalance()
	{
		List<Player> result = new List<Player>();
		for (int i = 1; i < players.Length; i++) {
			if (players [i].playerState == PlayerState.Eliminated) {
				continue;
			}
			if (players [i].bankroll < config.baseMinBet) {
				result.Add (players [i]);
			}
		}
		return result.ToArray ();
	}

	protected int[] CapturePlayerBankrolls()
	{
		// Indexed by seat; the dealer's and eliminated seats' entries stay 0.
		int[] result = new int[players.Length];
		for (int i = 0; i < players.Length; i++) {
			Player player = players [i];
			if (player.isDealer) continue;
			if (player.isEliminated) continue;
			result [i] = players [i].bankroll;
		}
		return result;
	}

	protected int[] CapturePlayerRanks()
	{
		// Indexed by playerId, with 0 for the dealer and eliminated seats. It also rewrites each
		// active player's rank as a side effect.
		int[] result = new int[players.Length];
		Player[] rankedPlayers = DeterminePlayerRanks ();
		for(int i=0; i<rankedPlayers.Length; i++)
		{
			Player player = rankedPlayers [i];
			result [player.playerId] = player.rank;
		}
		return result;
	}

	protected Player[] DeterminePlayerRanks()
	{
		// Ranks active players by bankroll, highest first, and writes the rank onto each player.
		// Equal bankrolls share the rank of the first in their group, so bankrolls 300, 200, 200
		// and 100 give ranks 1, 2, 2 and 4. Eliminated players keep whatever rank they last had.
		var tempPlayers = new List<Player>();
		for(int i=1; i<players.Length; i++)
		{
			if (players[i].playerState == PlayerState.Eliminated)
			{
				continue;
			}
			tempPlayers.Add(players[i]);
		}

		tempPlayers.Sort(delegate(Player a , Player b)
			{
				return b.bankroll.CompareTo(a.bankroll);
			});

		for (int i=0; i<tempPlayers.Count; i++)
		{
			tempPlayers[i].rank = (i+1);
		}

		for(int i=1; i<tempPlayers.Count; i++)
		{
			if(tempPlayers[i-1].bankroll == tempPlayers[i].bankroll)
			{
				tempPlayers[i].rank = tempPlayers[i-1].rank;
			}
		}
		return tempPlayers.ToArray();
	}
	#endregion

	#region PLAYER_TURN_MOVEMENT

	void MoveToFirstPlayer()
	{
		// Chooses who opens a round's betting according to the game-wide turn order setting.
		switch(GameBoardManager.activeTurnOrderType)
		{
		case TurnOrderType.SeatOrder:
                currentPlayerId = Move.DealerPlayerId; //dealer
                do
				{
					// Steps forward from the dealer, skipping eliminated seats, so seat 1 opens
					// unless it is out. startingPlayerId is left unchanged in this order.
					currentPlayerId = (currentPlayerId + 1) % players.Length;
				}while(players[currentPlayerId].playerState == PlayerState.Eliminated);
				break;
		case TurnOrderType.Rotating:
                currentPlayerId = startingPlayerId;
                do
				{
					// Starts one seat after the previous opener, skipping the dealer and
					// eliminated seats. With 5 entries and a previous opener of 4, it goes 4 to 0
					// (the dealer, skipped) to 1.
					currentPlayerId = (currentPlayerId + 1) % players.Length;
				}while(players[currentPlayerId].playerState == PlayerState.Eliminated || players[currentPlayerId].isDealer);
				startingPlayerId = currentPlayerId;
				break;
		case TurnOrderType.LowestBalanceFirst:
			int lowestWallet = int.MaxValue;
            currentPlayerId = 1;

            for (int i = 0; i < players.Length; i++)
			{
				// The strict comparison leaves ties with the lowest seat index. If no seat
				// qualifies, the opener stays at seat 1.
				if (players[i].playerState != PlayerState.Eliminated && players[i].isDealer != true && players[i].bankroll < lowestWallet)
				{
					 currentPlayerId = i;
					lowestWallet = players[i].bankroll;
				}
			}
			startingPlayerId = currentPlayerId;
			break;
		}
		Debug.LogFormat("Starting at player turn {0}", currentPlayerId);
	}

	void MoveToNextPlayer()
	{
		// With one or no active player left, the turn stays where it is.
		if (CountOfPlayersNotEliminated <= 1) {
			return;
		}
		if (currentPlayer.isDealer) {
			// After the dealer's turn, the rotation restarts at the seat that opened it.
			currentPlayerId = startingPlayerId;
			Debug.LogFormat ("Moved to player turn {0}", currentPlayerId);
			return;
		}

		do
		{
			currentPlayerId = (currentPlayerId + 1) % players.Length;
			// Reaching the opener again means every seat has acted, so the turn goes to the
			// dealer. With 5 entries and opener 3, the order is 3, 4, 1, 2, then the dealer, since
			// index 0 is skipped as the dealer.
			if (currentPlayerId == startingPlayerId) {
				currentPlayerId = Move.DealerPlayerId;
				Debug.LogFormat ("Moved to player turn {0}", currentPlayerId);
				return;
			}
		}while(players[currentPlayerId].playerState == PlayerState.Eliminated || players[currentPlayerId].isDealer);
		Debug.LogFormat("Moved to player turn {0}", currentPlayerId);
	}

	void MoveToNextActiveHand()
	{
		if (CountOfPlayersNotEliminated <= 1) {
			return;
		}
		// Keeps passing the turn, through the dealer if needed, until some seat has at least one
		// open hand. It then selects that seat's first open hand.
		while (currentPlayer.hands.OpenCount == 0) {
			MoveToNextPlayer ();
		}
		currentHandIndex = currentPlayer.hands.FirstOpenHandId;
	}

	void MoveToNextInsurancePlayer()
	{
		//loop through all players until hit a player with insurance cost.
		do
		{
			// Stops at the first seat that can afford insurance. If none can, it stops when the
			// turn reaches the dealer, which ApplyInsuranceMove treats as the end of insurance.
			MoveToNextPlayer();
			if(insuranceCost > 0) break;
		}while(!currentPlayer.isDealer);
	}
	#endregion

	#region GETTING MOVES
	//dealer
	public virtual DealMove GetDealMove()
	{
		Debug.Log("GetDealMove");
		DealMove move = null;

		// Only valid in Deal. Applying the move then splits its cards between the seats.
		if (state == GameBoardState.Deal) {
			//consume next queued deck
			if(deckQueue != null && deckQueue.Count > 0){
				cardDeck = deckQueue.Dequeue();
			}

			// Deals for players.Length seats and looks up each seat's deck through
			// GetDeckForPlayerId, so eliminated seats get a null deck. The first card is the
			// dealer's, because ApplyDealMove hands out cards in seat order starting at index 0.
			move = new DealMove (players.Length, GetDeckForPlayerId);
			//if the first card is an ace we offer insurance.
			if (move.cards [0].rank == 1) {
				move.insuranceAvailable = true;
			}
		} else {
			Debug.LogErrorFormat ("Invalid DealMove state: {0}", state);
		}
		return move;
	}

	Deck GetDeckForPlayerId(int playerId)
	{
        // Eliminated seats get no deck. FirstGameBoard boards always use the seat's own deck.
        // Other boards use a seat's own deck only while dealing, and fall back to the shared shoe
        // for later hits, doubles and splits.
        Player player = players[playerId];

        //eliminated players don't get cards!
        if(player.isEliminated)
            return null;
		//first game board always uses card decks per-player.
		if (this is FirstGameBoard) {
			return player.deck;
		}
			
		//private deck - let them go nuts and select many of the same card per deck
		if (player.deck != null && state == GameBoardState.Deal)
		{
			return player.deck;
		}
		return cardDeck;
	}

	//INTERNAL event
	public EndBetsMove GetEndBetsMove()
	{
		Debug.Log("GetEndBetsMove");
		EndBetsMove move = null;
		// Valid once ApplyBetMove has set EndBets after the last bet. The move carries no data;
		// applying it creates the dealer's hand and opens Deal.
		if (state == GameBoardState.EndBets) {
			move = new EndBetsMove ();
		} else {
			Debug.LogErrorFormat ("Invalid EndBetsMove state: {0}", state);
		}
		return move;
	}


	//INTERNAL event
	public EndInsuranceMove GetEndInsuranceMove()
	{
		Debug.Log("GetEndInsuranceMove");
		EndInsuranceMove move = null;
		// Settles the insurance phase from each seat's first hand. A dealer blackjack ends the
		// round here; otherwise only player blackjacks are paid, and play continues.
		if (state == GameBoardState.EndInsurance) {
			move = new EndInsuranceMove(currentPlayerId);
			List<HandResult> results = new List<HandResult>();
			if(dealerHand.isBlackjack)
			{
				Debug.Log("Dealer has blackjack!");
				move.isRoundOver = true;
				move.removedCards = GetAllPlayedCards ();
				for(int i=1; i<players.Length; i++)
				{
					Player player = players [i];
					if (player.hands.Count == 0) {
						continue;
					}
					PlayerHand hand = player.hands [0];
					if (hand.isBlackjack) {
						if(player.insurance == 0){
							results.Add(new HandResult{ playerId = i, handId = 0, amount = hand.currentBet, type = HandResultType.Push});
						} else {
							// A blackjack with insurance against a dealer blackjack pushes and the
							// insurance pays 2:1, so even money returns the bet plus three times
							// the insurance.
							results.Add(new HandResult{ playerId = i, handId = 0, amount = hand.currentBet + (player.insurance * 3), type = HandResultType.EvenMoney});
						}
					}else{
						if(player.insurance == 0){
							results.Add(new HandResult{ playerId = i, handId = 0, amount = 0, type = HandResultType.Loss});
						} else {
							// A lost hand with insurance gets back the insurance stake plus 2:1
							// winnings: insurance 5 returns 15, while the bet of that hand is
							// lost.
							results.Add(new HandResult{ playerId = i, handId = 0, amount = player.insurance * 3, type = HandResultType.Insurance});
						}
					}
				}
			}else{
				for(int i=1; i<players.Length; i++)
				{
					Player player = players [i];
					if (player.hands.Count == 0) {
						continue;
					}
					PlayerHand hand = player.hands [0];
					if (hand.isBlackjack) {
						// Without a dealer blackjack, stakes placed on insurance stay lost, since
						// ApplyInsuranceMove already took them from the bankroll.
						results.Add (new HandResult { playerId = i, handId = 0, amount = MathUtils.BetToBlackjackReward (hand.currentBet), type = HandResultType.Win });
					}
				}
			}
			move.handResults = results.ToArray ();
		} else {
			Debug.LogErrorFormat ("Invalid EndInsuranceMove state: {0}", state);
		}
		return move;
	}

	//INTERNAL event
	public EndRoundMove GetEndRoundMove()
	{
		Debug.Log("GetEndRoundMove");
		EndRoundMove move = null;

		// Settles every hand still in play against the dealer's final count. It also reports
		// whether the shoe should be rebuilt before the next round.
		if (state == GameBoardState.EndRound) {
			
			bool doesDealerBust = dealerHand.isBust;
			move = new EndRoundMove(Move.DealerPlayerId);
			move.didDealerBlackjack = dealerHand.isBlackjack;
			move.didDealerBust = dealerHand.isBust;
			move.isEliminationRound = IsEliminationRound;
			move.removedCards = GetAllPlayedCards();
			List<HandResult> results = new List<HandResult> ();

			for(int i=1; i<players.Length; i++)
			{
				Player player = players [i];
				//skip dealer
				for(int j=0; j<player.hands.Count; j++)
				{
					PlayerHand hand = player.hands [j];
					//skip blackjack hands
					if (hand.isBust || hand.isBlackjack) {
						continue;
					}

					HandResult result = new HandResult{ playerId = i, handId = j };

					if(hand.state == PlayerHandState.Double)
					{
						result.isDouble = true;
						result.cardToFlip = hand.cards.LastCard;
						// Turns the doubled hand's face-down card face up on the live hand while
						// the move is built, and reports it with the final count for display.
						result.cardToFlip.state = CardState.FaceUp;
						result.finalHandCount = hand.count;
					}

					if(hand.isBust)
					{
						result.type = HandResultType.Bust;
						result.amount = 0;
					}else if(doesDealerBust)
					{
						result.type = HandResultType.Win;
						// Stakes were deducted at bet time, so a win returns stake plus equal
						// winnings: a bet of 10 pays 20, a push returns 10 and a loss returns 0.
						result.amount = hand.currentBet + (int)Mathf.Ceil(hand.currentBet);
					}else if(hand.count > dealerHand.count)
					{
						result.type = HandResultType.Win;
						result.amount = hand.currentBet + (int)Mathf.Ceil(hand.currentBet);
					}else if(hand.count == dealerHand.count)
					{
						result.type = HandResultType.Push;
						result.amount = hand.currentBet;
					}else
					{
						result.type = HandResultType.Loss;
						result.amount = 0;
					}
					results.Add (result);
				}
			}
			move.handResults = results.ToArray();
			// Uses the shared shoe only; seat-owned decks do not affect the reshuffle.
			move.shuffle = cardDeck.Count<=minCards;
		} else {
			Debug.LogErrorFormat ("Invalid EndRoundMove state: {0}", state);
		}
		return move;
	}

	//INTERNAL event
	public FlipCardMove GetFlipCardMove()
	{
		Debug.Log("GetFlipCardMove");
		FlipCardMove move = null;
		// Only on the dealer's turn. It reveals the dealer's second card, cards[1].
		if (state == GameBoardState.Play && currentPlayer.isDealer) {
			move = new FlipCardMove (currentPlayerId, 0, currentPlayer.hands [0].cards [1]);
		} else {
			Debug.LogErrorFormat ("Invalid FlipCardMove state: {0}", state);
		}
		return move;
	}

	//player
	public virtual HitMove GetHitMove()
	{
		Debug.Log("GetHitMove");
		HitMove move = null;

		if(state == GameBoardState.Play)
		{
			// The card is dealt when the move is built, from the deck that GetDeckForPlayerId
			// picks in the Play state.
			move = new HitMove(currentPlayerId, currentHandIndex);
            move.card = GetDeckForPlayerId(currentPlayerId).DealCard();
		}else{
			Debug.LogErrorFormat("Invalid HitMove state: {0}", state);
		}
			return move;
	}

	public bool CanDouble()
	{
		// Needs exactly two cards, and enough bankroll to stake the hand's bet again. The board
		// state is not checked here.
		return currentPlayer.hands [currentHandIndex].cards.Count == 2 && currentPlayer.bankroll >= currentPlayer.hands [currentHandIndex].currentBet;
	}

	//player
	public virtual DoubleMove GetDoubleMove()
	{
		Debug.Log("GetDoubleMove");
		DoubleMove move = null;

		// The extra stake equals the hand's current bet, so applying the move doubles it.
		if(CanDouble())
		{
			move = new DoubleMove(currentPlayerId, currentHandIndex);
            move.card = GetDeckForPlayerId(currentPlayerId).DealCard();
            move.betAmount = GetCurrentHand().currentBet;

		}else{
			Debug.LogErrorFormat("Invalid GetDoubleMove state: {0}", state);
		}
			return move;
	}

	public bool CanSplit()
	{
		if(state != GameBoardState.Play)
		{
			return false;
		}
		if (currentPlayer.isDealer) {
			return false;
		}
		// Two caps apply, a fixed limit of 4 hands and config.maxHands, so the lower one wins.
		// With maxHands 3, a seat holds at most 3 hands.
		if(currentPlayer.hands.Count>=4)
		{
			return false;
		}
		if (currentPlayer.hands[currentHandIndex].cards.Count != 2) {
			return false;
		}
		// Compares card value rather than rank, so any two cards of equal value can be split.
		if (currentPlayer.hands [currentHandIndex].cards [0].value != currentPlayer.hands [currentHandIndex].cards [1].value) {
			return false;
		}
		if (currentPlayer.hands[currentHandIndex].currentBet > currentPlayer.bankroll) {
			return false;
		}
		if(currentPlayer.hands.Count >= config.maxHands)
		{
			return false;
		}
		return true;
	}

	//player
	public SplitMove GetSplitMove()
	{
		Debug.Log("GetSplitMove");
		SplitMove move = null;

		if(CanSplit())
		{
			move = new SplitMove(currentPlayerId, currentHandIndex);
            // Both cards come from the same deck in this order: the first goes to the original
            // hand, the second to the new hand.
            move.oldHandCard = GetDeckForPlayerId(currentPlayerId).DealCard();
            move.newHandCard = GetDeckForPlayerId(currentPlayerId).DealCard();
		}else{
			Debug.LogErrorFormat("Invalid GetSplitMove state: {0}", state);
		}
			return move;
	}

	//player
	public StandMove GetStandMove()
	{
		Debug.Log("GetStandMove");
		StandMove move = null;

		if(state == GameBoardState.Play)
		{
			PlayerHand hand = GetCurrentHand();
			// Uses the hand's id, which ApplySplitMove keeps equal to its position in the seat's
			// hand list.
			move = new StandMove(currentPlayerId, hand.id);
		}else{
			Debug.LogErrorFormat("Invalid StandMove state: {0}", state);
		}
		return move;
	}

    public bool CanBetAmount(int amount)
    {
        // Needs both enough bankroll and at least the table minimum.
        return currentPlayer.bankroll >= amount && amount >= config.baseMinBet;
    }

    public BetMove GetMinimumBetMove()
	{
		return GetBetMove(config.baseMinBet);
	}

	public BetMove GetMaximumBetMove()
	{
		int amount = Mathf.Min(currentPlayer.bankroll, config.baseMaxBet);
		return GetBetMove(amount);
	}

	//player 
	public virtual BetMove GetBetMove(int amount)
	{
		Debug.Log("GetBetMove");
		BetMove move = null;

		if(state == GameBoardState.Bet)
		{
			move = new BetMove(currentPlayerId);
			// Clamps to the bankroll and the table maximum, but not up to the minimum. A request
			// of 100 with bankroll 30 and maximum 50 bets 30; a minimum bet with bankroll 5 and
			// minimum 10 bets 5.
			move.amount = Mathf.Min(amount, currentPlayer.bankroll, config.baseMaxBet);
		}else{
			Debug.LogErrorFormat("Invalid BetMove state: {0}", state);
		}
		return move;
	}

	//player 
	public GameOverMove GetGameOverMove()
	{
		Debug.Log("GameOverMove");
		GameOverMove move = null;

		// Only valid after round logic has set GameOver; applying it moves the board to Finished.
		if (state == GameBoardState.GameOver) {
			move = new GameOverMove (currentPlayerId);
		} else {
			Debug.LogErrorFormat ("Invalid GameOverMove state: {0}", state);
		}
		return move;
	}

	public virtual InsuranceMove GetInsuranceMove(int amount)
	{
		Debug.Log("GetInsuranceMove");
		InsuranceMove move = null;
		if(state == GameBoardState.Insurance)
		{
			move = new InsuranceMove(currentPlayerId);
			// The amount is used as given; 0 declines insurance, which is what ApplyDefaultMove
			// sends.
			move.amount = amount;
		}else{
			Debug.LogErrorFormat("Invalid InsuranceMove state: {0}", state);
		}
		return move;
	}
	#endregion

	#region APPLYING_MOVES

	protected void ApplyBetMove(BetMove move)
	{
		Debug.Log("apply bet move");
		// Opens a new hand with the stake and takes the stake from the bankroll at once, which is
		// why every later payout includes the stake.
		players [move.playerId].hands.Add ().currentBet = move.amount;
		players [move.playerId].bankroll -= move.amount;

		//increment next player bet.
		MoveToNextPlayer();

		// Once the rotation reaches the dealer, every seat has bet, and the board waits for the
		// end-bets move.
		if(isDealerTurn)
			state = GameBoardState.EndBets;
	}

	int insuranceCostForPlayer(Player player)
	{
		int insuranceCost = 0;
		if (player.hands.Count > 0) {
			int amount = player.hands [0].currentBet; //insurance always uses first hand.
			int balance = player.bankroll;
			// Half the first hand's bet, truncated: a bet of 15 costs 7, and a bet of 1 costs 0. A
			// cost the seat cannot afford is also reported as 0, meaning insurance is not offered
			// to it.
			insuranceCost = (int)(amount / 2.0f); 
			if (insuranceCost > balance) {
				insuranceCost = 0;
			}
		}
		return insuranceCost;
	}

	bool canMakeInsuranceAvailable
	{
		get{
			// Insurance is offered only if at least one seat can afford it.
			return firstInsurancePlayerId != -1;
		}
	}

	int firstInsurancePlayerId
	{
		get{ 
			int playerId = -1;
			for (int i = 0; i < players.Length; i++) {
				// Scans seats in turn order starting at the opener and wrapping around. With 5
				// entries and opener 3, the order is 3, 4, 1, 2, with the dealer skipped.
				int index = ((i + startingPlayerId) % players.Length);
				if (index == Move.DealerPlayerId) { continue; /*skip the dealer*/ }
				int cost = insuranceCostForPlayer(players[index]);
				if (cost > 0) {
					playerId = index;
					break;
				}
			}
			return playerId;
		}
	}
		
	bool allPlayerHandsBlackjack
	{
		get{
			// Starts true, so a table with no player hands also counts as all blackjack.
			bool result = true;
			for(int i=0; i<players.Length; i++)
			{
				Player player = players [i];
				if (player.isDealer)
				{
					continue;
				}
				if (player.isEliminated) 
				{
					continue; 
				}
				for (int j = 0; j < player.hands.Count; j++) {
					result = result && player.hands [j].isBlackjack;
				}
			}
			return result;
		}
	}

	protected void ApplyDealMove(DealMove move)
	{
		int index = 0;
		//dealer always has 1 hand
		for(int i=0; i<players.Length; i++)
		{
			if (players [i].playerState == PlayerState.Eliminated) {
				continue;
			}
			// Each seat's first card is cards[index], and its second is cards[index +
			// ActivePlayerCount]. With the dealer and three seats active (count 4), the dealer
			// gets cards 0 and 4 and the next seat gets cards 1 and 5.
			players[i].hands[0].cards.Add(new Card[]{ move.cards[index], move.cards[index+ActivePlayerCount]});
			index++;
		}
		// An ace shown by the dealer opens insurance with the first affordable seat. Player
		// blackjacks are only marked here, with amount 0; their stakes stay on the hand until
		// EndInsurance settles them.
		if (move.insuranceAvailable && canMakeInsuranceAvailable) {
			int playerId = firstInsurancePlayerId;
			move.handResults = AssignBlackjackResults (0, AssignBlackjackResultType.Insurance);
			state = GameBoardState.Insurance;
			currentPlayerId = playerId;
		} else if (allPlayerHandsBlackjack) {
			// When every player hand is a blackjack, they are all paid at once and the round goes
			// straight to EndRound.
			move.handResults = AssignBlackjackResults (0, AssignBlackjackResultType.Regular);
			for (int i = 0; i < move.handResults.Length; i++) {
				HandResult result = move.handResults [i];
				players [result.playerId].hands [result.handId].state = PlayerHandState.Blackjack;
				players [result.playerId].bankroll += result.amount;
			}

			state = GameBoardState.EndRound;
			currentPlayerId = Move.DealerPlayerId;
		}else if(dealerHand.isBlackjack) {
			// Against a dealer blackjack, player blackjacks get their stake back as a push. Play
			// then starts from the dealer position, so MoveToNextActiveHand passes the turn to the
			// opening seat.
			move.handResults = AssignBlackjackResults (0, AssignBlackjackResultType.DealerBlackjack);
			for (int i = 0; i < move.handResults.Length; i++) {
				HandResult result = move.handResults [i];
				players [result.playerId].hands [result.handId].state = PlayerHandState.Blackjack;
				players [result.playerId].bankroll += result.amount;
			}
			state = GameBoardState.Play;
			currentPlayerId = Move.DealerPlayerId;
			MoveToNextActiveHand ();
		}else{
			// Player blackjacks are paid immediately and their bets cleared. After betting the
			// turn sits with the dealer, so MoveToNextPlayer returns it to the opener.
			move.handResults = AssignBlackjackResults (0, AssignBlackjackResultType.Regular);
			for (int i = 0; i < move.handResults.Length; i++) {
				HandResult result = move.handResults [i];
				players [result.playerId].hands [result.handId].state = PlayerHandState.Blackjack;
				players [result.playerId].bankroll += result.amount;
			}

			state = GameBoardState.Play;
			MoveToNextPlayer();
			MoveToNextActiveHand();
		}
	}

	/// <summary>
	/// Chooses how AssignBlackjackResults pays a blackjack: Regular pays the blackjack reward,
	/// DealerBlackjack returns the stake, and Insurance pays nothing yet.
	/// </summary>
	enum AssignBlackjackResultType
	{
		Regular,
		DealerBlackjack,
		Insurance
	}

	/// <summary>
	/// A playerIndex of 0 checks every player seat; any other value checks only that seat. Every
	/// blackjack found is marked, counted in statistics and reported. The result amounts are not
	/// added to bankrolls here, so callers must do that themselves.
	/// </summary>
	HandResult[] AssignBlackjackResults(int playerIndex = 0, AssignBlackjackResultType type = AssignBlackjackResultType.Regular)
	{
		List<HandResult> result = new List<HandResult> ();

		for(int i=1; i<players.Length; i++)
		{
			if (playerIndex > 0 && i != playerIndex) {
				continue;
			}
			Player player = players [i];

			for(int j=0; j<player.hands.Count; j++)
			{
				PlayerHand hand = player.hands[j];
				if (hand.isBlackjack ) {
					HandResult blackjackResult = new HandResult ();
					blackjackResult.playerId = i;
					blackjackResult.handId = j;
					blackjackResult.type = HandResultType.Blackjack;
					result.Add (blackjackResult);
					hand.state = PlayerHandState.Blackjack;

					if (type == AssignBlackjackResultType.Insurance) {
						blackjackResult.amount = 0;
					} else if (type == AssignBlackjackResultType.DealerBlackjack) {
						blackjackResult.amount = hand.currentBet;
						// Zeroing the bet leaves nothing on the hand to pay again later.
						hand.currentBet = 0;
					} else {
						blackjackResult.amount = MathUtils.BetToBlackjackReward (hand.currentBet);
						hand.currentBet = 0;
					}

					player.statistics.blackjacksTotal++;
				}
			}
		}
		return result.ToArray ();
	}
		
	protected void ApplyFlipCardMove(FlipCardMove move)
	{
		// If the revealed hand is a blackjack, the dealer does not draw, and the round goes
		// straight to EndRound.
		move.card.state = CardState.FaceUp;
		if(dealerHand.isBlackjack)
		{
			dealerHand.state =PlayerHandState.Blackjack;
			move.isBlackjack = true;
			state = GameBoardState.EndRound;
		}
	}

	protected void ApplyEndBetsMove(EndBetsMove move)
	{
		//setup dealers first hand.
		players [0].hands.Add ();
		state = GameBoardState.Deal;
	}

	protected virtual void ApplyEndInsuranceMove(EndInsuranceMove move)
	{
		// When the dealer had blackjack, the round is settled here with the same elimination and
		// round-closing steps as ApplyEndRoundMove.
		if(move.isRoundOver){
			ApplyRewards (move.handResults);
			Player[] currentPlayerRanks = DeterminePlayerRanks ();
			// Ranks are computed after payouts. The last entry of the sorted ranking holds the
			// lowest rank, so all players sharing it are collected.
			Player[] rankedLosingPlayers = GetPlayersWithRank (currentPlayerRanks [currentPlayerRanks.Length - 1].rank);
			Player[] playersBelowMinimum = GetPlayersBelowMinimumBalance ();
			// Balances below the minimum eliminate every such seat and take priority over the
			// ranking rule. Otherwise one player is dropped only if alone at the bottom in an
			// elimination round: ranks 1, 2, 3, 3 drop no one.
			if (playersBelowMinimum.Length > 0) {
				move.eliminatedPlayerIds = new int[playersBelowMinimum.Length];
				for (int i = 0; i < playersBelowMinimum.Length; i++) {
					Player player = playersBelowMinimum [i];
					int playerId = player.playerId;
					Debug.LogFormat("Eliminating player {0} for low balance", playerId);
					move.eliminatedPlayerIds [i] = playerId;
					players [playerId].playerState = PlayerState.Eliminated;
				}
			} else if (rankedLosingPlayers.Length == 1 && IsEliminationRound) {
				int playerId = rankedLosingPlayers [0].playerId;
				move.eliminatedPlayerIds = new int[]{ rankedLosingPlayers [0].playerId };
				players [playerId].playerState = PlayerState.Eliminated;
				Debug.LogFormat("Eliminating player {0} round balance", playerId);
			} else {
				Debug.Log("No elimination");
				move.eliminatedPlayerIds = new int[0];
			}

			ClearAllCards ();
			// As in ApplyEndRoundMove, the final round ends the game; it is read before the finished
			// round is recorded, which makes CurrentRound count the next one.
			bool isFinalRound = IsFinalRound;
			completedRounds.Add (currentRound);
			// The game also ends when one or no active players remain after eliminations.
			if (isFinalRound || CountOfPlayersNotEliminated <= 1) {
				state = GameBoardState.GameOver;
				move.isGameOver = true;
				return;
			}

			// Created after completedRounds has grown, so roundId is the new round's number. Its
			// snapshots record ranks and bankrolls as the next round's betting opens.
			currentRound = new RoundInfo ();
			currentRound.roundId = CurrentRound;
			currentRound.ranksAtRoundStart = CapturePlayerRanks ();
			currentRound.bankRollAtRoundStart = CapturePlayerBankrolls();
			state = GameBoardState.Bet;
			MoveToFirstPlayer ();
		}else{
			// Play resumes only after the paid blackjack hands are settled and the turn moves on
			// to the next open hand.
			state = GameBoardState.Play;
			ApplyRewards (move.handResults);
			MoveToNextPlayer();
			MoveToNextActiveHand();
		}
	}

	protected void ApplyRewards(HandResult[] handResults)
	{
		// A null result list means nothing to pay.
		if (handResults == null) 
		{
			return;
		}
		for(int i=0; i<handResults.Length; i++)
		{
			HandResult result = handResults [i];
			Player player = players[result.playerId];

			if(result.type == HandResultType.Blackjack)
			{
				player.statistics.handsWonTotal += 1;
			}else if(result.type == HandResultType.Win)
			{
				player.statistics.handsWonTotal += 1;
			}
			// Amounts include returned stakes, so a push of 10 can set the biggest hand win to 10.
			player.statistics.biggestHandWin = Mathf.Max (result.amount, player.statistics.biggestHandWin);

			player.bankroll += result.amount;
			// Stores the post-award balance on the result itself, so the move carries each seat's
			// new bankroll.
			result.bankroll = player.bankroll;

			Debug.LogFormat("Player: {0} Award: {1} Bankroll: {2}", result.playerId, result.amount, players[result.playerId].bankroll);
		}
	}

	/// <summary>
	/// Ends a normal round. The steps run in this order: payouts, ranking, eliminations, clearing
	/// cards, the game-over check or the next opener, a reshuffle if requested, recording the
	/// round, and opening the next round.
	/// </summary>
	protected virtual void ApplyEndRoundMove(EndRoundMove move)
	{
		Debug.Log("Gameboard apply end round move");
		currentHandIndex = 0;

		ApplyRewards (move.handResults);
		Player[] currentPlayerRanks = DeterminePlayerRanks ();
		Player[] rankedLosingPlayers = GetPlayersWithRank (currentPlayerRanks [currentPlayerRanks.Length - 1].rank);
		Player[] playersBelowMinimum = GetPlayersBelowMinimumBalance ();

		// Counts a played hand for every player seat still active before this round's eliminations
		// are applied.
		players.each (delegate(Player player) {
			if (player.isDealer == false && player.isEliminated == false) {
				player.statistics.handsPlayedTotal += 1;
			}
		});

		// Same elimination rule as ApplyEndInsuranceMove: low balances first, otherwise a single
		// last-ranked player in an elimination round.
		if (playersBelowMinimum.Length > 0) {
			move.eliminatedPlayerIds = new int[playersBelowMinimum.Length];
			for (int i = 0; i < playersBelowMinimum.Length; i++) {
				Player player = playersBelowMinimum [i];
				int playerId = player.playerId;
				move.eliminatedPlayerIds [i] = playerId;
				players [playerId].playerState = PlayerState.Eliminated;
			}
		} else if (rankedLosingPlayers.Length == 1 && IsEliminationRound) {
			int playerId = rankedLosingPlayers [0].playerId;
			move.eliminatedPlayerIds = new int[]{ rankedLosingPlayers [0].playerId };
			players [playerId].playerState = PlayerState.Eliminated;
		} else {
			move.eliminatedPlayerIds = new int[0];
		}

		ClearAllCards ();
		// Read before the round is recorded, so CurrentRound still names the round just finished.
		// With rounds {3, 6, 9}, finishing round 9 gives 8 completed + 1 = 9 and ends the game.
		if (IsFinalRound) {
			state = GameBoardState.GameOver;
			move.isGameOver = true;
		} else if (CountOfPlayersNotEliminated <= 1) {
			state = GameBoardState.GameOver;
			move.isGameOver = true;
		} else {
			MoveToFirstPlayer ();
			state = GameBoardState.Bet;
		}

		// Rebuilt with a fresh shoe of config.deckCount decks; queued decks in deckQueue are
		// untouched.
		if (move.shuffle) {
			cardDeck = new DeckCollection (config.deckCount);
			cardDeck.Shuffle ();
		}
		// Recording the round here makes the new round's id one more than the completed count.
		completedRounds.Add (currentRound);
		if (!move.isGameOver) {
			currentRound = new RoundInfo ();
			currentRound.roundId = CurrentRound;
			currentRound.ranksAtRoundStart = CapturePlayerRanks ();
			currentRound.bankRollAtRoundStart = CapturePlayerBankrolls();
		}
	}

	protected void ApplyHitMove(HitMove move)
	{
		// Unlike the other apply methods, invalid input throws instead of logging, so the caller
		// sees the failure.
		if (state != GameBoardState.Play) {
			throw new System.Exception(string.Format("ApplyHitMove: Invalid game state: {0}", state));
		}
		if (move == null) {
			throw new System.Exception(string.Format("ApplyHitMove: Received Null Move"));
		}
		Player player = currentPlayer;
		PlayerHand hand = GetCurrentHand();

		if (player == null) {
			throw new System.Exception(string.Format("ApplyHitMove: current player is null"));
		}

		if (hand == null) {
			throw new System.Exception(string.Format("ApplyHitMove: current hand is null"));
		}

		// Hit cards are always face up, unlike the card added by a double.
		move.card.state = CardState.FaceUp;
		hand.cards.Add(move.card);

		bool isDone = true;

		if (hand.isBust)
		{
			move.handResult = new HandResult{ playerId = move.playerId, handId = move.handId, type = HandResultType.Bust, amount = 0 };
			hand.state = PlayerHandState.Bust;
		}
		else if (hand.isBlackjack)
		{
			hand.state = PlayerHandState.Blackjack;
		}
		else if (hand.count == 21)
		{
			// Reaching 21 without a natural blackjack ends the hand, marked as Win; the payout is
			// still decided at round end.
			hand.state = PlayerHandState.Win;
		}
		else
		{
			isDone = false;
		}

		// A hand that is bust, blackjack or 21 is finished. Any other hand keeps the turn so the
		// same seat can hit or stand again.
		if (isDone) {
			//if current player is dealer we are at the end of the round
			if(currentPlayerId == Move.DealerPlayerId)
			{
				// The dealer plays last, so the dealer's hand finishing ends the round.
				state = GameBoardState.EndRound;
			}else{
				MoveToNextActiveHand ();
			}
		}
	}

	protected void ApplyInsuranceMove(InsuranceMove move)
	{
		Player player = players [move.playerId];
		// The amount is stored and deducted as given, so 0 declines at no cost.
		player.insurance = move.amount;
		player.bankroll -= move.amount;
		MoveToNextInsurancePlayer ();
		if (currentPlayer.isDealer) {
			// Once the turn reaches the dealer, every affordable seat has been asked, and the
			// board waits for the end-insurance move.
			state = GameBoardState.EndInsurance;
		}
	}
	protected void ApplyDoubleMove(DoubleMove move)
	{
		PlayerHand hand = currentPlayer.hands [currentHandIndex];
		// The stake grows by betAmount, which equals the bet when the move was built: a bet of 10
		// becomes 20 and the bankroll drops by 10.
		currentPlayer.hands[currentHandIndex].currentBet += move.betAmount; //double the bet;
		currentPlayer.bankroll -= move.betAmount;
		// The doubled card stays hidden until GetEndRoundMove flips it.
		move.card.state = CardState.FaceDown;
		currentPlayer.hands[currentHandIndex].cards.Add(move.card);
		currentPlayer.hands [currentHandIndex].state = PlayerHandState.Double;
		MoveToNextActiveHand ();
	}

	protected void ApplyStandMove(StandMove move)
	{
		// A stand always finishes the current hand; the next open hand, possibly of the same seat,
		// takes the turn.
		PlayerHand hand = GetCurrentHand();
		hand.state = PlayerHandState.Stand;

		//last player to stand
		if (currentPlayer.isDealer) {
			state = GameBoardState.EndRound;
		} else {
			MoveToNextActiveHand ();
		}
	}

	protected void ApplySplitMove(SplitMove move)
	{
		PlayerHand hand = players [move.playerId].hands [move.handId];
        PlayerHand newHand = players[move.playerId].hands.Insert(move.handId + 1); //insert new hand after old hand.
        // The second card of the pair moves to the new hand, and each hand then gets one fresh
        // card.
        newHand.cards.Add(hand.cards.RemoveAt(1));
		newHand.currentBet = hand.currentBet;
		move.oldHandCard.state = CardState.FaceUp;
		move.newHandCard.state = CardState.FaceUp;
		hand.cards.Add (move.oldHandCard);
		newHand.cards.Add (move.newHandCard);

		// Renumbering keeps every hand's id equal to its position after the insert. For example,
		// splitting hand 0 while hand 1 exists makes the old hand 1 into hand 2.
		for (int i = 0; i < players[move.playerId].hands.Count; i++) {
			players[move.playerId].hands[i].id = i;
		}

		// The new hand's stake equals the original bet and is taken from the bankroll now.
		currentPlayer.bankroll -= hand.currentBet;

		// Only the splitting seat is checked, so a fresh two-card 21 on either hand is paid at
		// once.
		move.handResults = AssignBlackjackResults (move.playerId, AssignBlackjackResultType.Regular);
		for (int i = 0; i < move.handResults.Length; i++) {
			HandResult result = move.handResults [i];
			players [result.playerId].hands [result.handId].state = PlayerHandState.Blackjack;
			players [result.playerId].bankroll += result.amount;
		}


		MoveToNextActiveHand ();
	}

	protected virtual void ApplyGameOverMove(GameOverMove move)
	{
		// Finished is the terminal state; ApplyMove stops announcing turns once it is reached.
		state = GameBoardState.Finished;
	}
	#endregion

	#region GENERIC_MOVE_STATE
	/// <summary>
	/// Every move, including one of unknown type, is recorded and resets the turn clock. The forced
	/// game-over check runs before the events, so listeners see the final state and turn.
	/// </summary>
	public virtual void ApplyMove(Move move)
	{
		if(move == null)
		{
			Debug.LogError("Cannot apply null move");
			return;
		}

		switch(move.type)
		{
		case MoveType.Bet:
			ApplyBetMove(move as BetMove);
			break;
		case MoveType.Deal:
			ApplyDealMove(move as DealMove);
			break;
		case MoveType.Double:
			ApplyDoubleMove(move as DoubleMove);
			break;
		case MoveType.EndBets:
			ApplyEndBetsMove(move as EndBetsMove);
			break;
		case MoveType.EndRound:
			ApplyEndRoundMove(move as EndRoundMove);
			break;
		case MoveType.FlipCard:
			ApplyFlipCardMove(move as FlipCardMove);
			break;
		case MoveType.GameOver:
			ApplyGameOverMove(move as GameOverMove);
			break;
		case MoveType.Hit:
			ApplyHitMove(move as HitMove);
			break;
		case MoveType.Insurance:
			ApplyInsuranceMove(move as InsuranceMove);
			break;
		case MoveType.EndInsurance:
			ApplyEndInsuranceMove(move as EndInsuranceMove);
			break;
		case MoveType.Split:
			ApplySplitMove(move as SplitMove);
			break;
		case MoveType.Stand:
			ApplyStandMove(move as StandMove);
			break;
		default:
			Debug.LogErrorFormat("Unknown move type: {0}", move.type);
			break;
		}

		_previousMoves.Add(move);
		// Refreshes every active player's rank after every move, since the rank getters read
		// stored ranks.
		DeterminePlayerRanks ();

		TimeSinceLastMove = 0;

		// If one or no active players remain, the game ends at once, and the turn is parked with
		// the dealer.
		if (CountOfPlayersNotEliminated <= 1 && state != GameBoardState.Finished) {
			state = GameBoardState.GameOver;
			currentPlayerId = Move.DealerPlayerId;
		}
		if (OnMoveApplied != null)
			OnMoveApplied (move);

		if(state != GameBoardState.Finished && OnReadyForMove != null) 
			OnReadyForMove(this.currentPlayer);
	}



	/// <summary>
	/// Generally invoked when the player runs out of time to move
	/// </summary>
	public virtual void ApplyDefaultMove()
	{
		// The fallback depends on the state: declining insurance, betting the minimum, or standing
		// the current hand. Any other state applies nothing.
		Debug.LogFormat("No move recieved for player {0}, applying default", currentPlayerId);
		Move defaultMove = null;

		if(state == GameBoardState.Insurance)
		{
			defaultMove = GetInsuranceMove(0);
		}else if(state == GameBoardState.Bet)
		{
			defaultMove = GetMinimumBetMove();
		}else if(state == GameBoardState.Play)
		{
			defaultMove = GetStandMove();
		}else{
			Debug.LogErrorFormat("ApplyDefaultMove: Unsupported board state: {0}", state);
		}

		if (defaultMove != null)
		{
			defaultMove.isDefaultMove = true;
			ApplyMove(defaultMove);
		}
	}

	public PlayerHand GetCurrentHand()
	{
		// Requires the current seat to have a hand at currentHandIndex; after ClearAllCards, seats
		// have none until they bet.
		return currentPlayer.hands[currentHandIndex];
	}

	public PlayerHand GetHandToBeat()
	{
		PlayerHand bestHand = null;

		// Includes the dealer. It takes each seat's best hand and keeps the highest count; ties
		// keep the earlier seat, and it returns null when no seat has a hand.
		foreach(Player player in players)
		{
			PlayerHand hand = player.hands.GetBestHand();
			if (hand == null)
				continue;

			if(bestHand == null || hand.count>bestHand.count ) 
				bestHand = hand;

		}

		return bestHand;
	}

	#endregion
}
