/*
 * Client-side game board that does not change its model when a local player moves; it forwards the
 * move through ClientController.SendMove and applies moves only when they arrive back through
 * OnReceivedMove. Each received move updates the model, is added to the move history and resets
 * TimeSinceLastMove, and then the OnMoveApplied and OnReadyForMove events fire. SyncToRemoteBoard
 * replaces the whole state with a remote board's state and marks only this client's seat as
 * Interactive. Game over also clears the stored reconnect information.
 */
using System;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// With opt-in serialization, the members declared here carry no JsonProperty attribute and are
/// left out of JSON.
/// </summary>
[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
public class NetworkGameBoard : GameBoard
{
    public bool isReconnect;

    /// <summary>
    /// Json.NET calls this protected parameterless constructor when it rebuilds a board from JSON.
    /// </summary>
    [JsonConstructor]
    protected NetworkGameBoard() { }

    public NetworkGameBoard(GameModeConfig config) : base(config) { }

    /// Sent after a move is applied to the board.
    public override event Action<Move> OnMoveApplied;

    /// Sent when the game is ready for a player to make a move.
    public override event Action<Player> OnReadyForMove;

    //What we do differently at Begin
    public override void Begin()
    {
        // This client's seat is marked Interactive before the base Begin runs.
        players[ClientController.playerIndex].playerType = PlayerType.Interactive;
        base.Begin();
    }

    public void SyncToRemoteBoard(GameBoard remote)
    {
        Debug.Log("syncing to remote board");
        _config = remote.config;
        _state = remote.state;
        _currentPlayerId = remote.currentPlayerId;
        startingPlayerId = remote.startingPlayerId;
        _currentHand = remote.currentHandIndex;
        currentRound = remote.currentRound;
        completedRounds = remote.completedRounds;
        _previousMoves = remote.previousMoves;
        // The players array is assigned, not copied, so the playerType changes below also appear
        // in the remote board's array.
        _players = remote.players;

        // Any other seat that the remote board marked Interactive is set to None. For example,
        // with playerIndex 1 and seat 0 Interactive, seat 0 becomes None and seat 1 is then set
        // Interactive.
        for(int index = 0; index < _players.Length; index++)
        {
            if (_players[index].playerType == PlayerType.Interactive && index != ClientController.playerIndex)
            {
                _players[index].playerType = PlayerType.None;
            }
        }

        players[ClientController.playerIndex].playerType = PlayerType.Interactive;
    }

    /// Called from ClientController when a move is recieved
    public void OnReceivedMove(Move move)
    {
        Debug.LogFormat("NetworkBoard Applying move {0}: {1}", move.type, move);
        // The model is updated before either event fires, so handlers see the new state and
        // currentPlayer is the player due to act after this move.
        ApplyMoveToLocalModel(move);
        if (OnMoveApplied != null) OnMoveApplied(move);
        if (OnReadyForMove != null) OnReadyForMove(currentPlayer);
    }

    /// Called from ClientController on reconnect when we know we are up and need to refresh the UI.
    public void SendReadyForMove(int playerId)
    {
        // playerId is used directly as an index into players, so it must be between 0 and
        // players.Length - 1.
        if (OnReadyForMove != null)
            OnReadyForMove(players[playerId]);
    }

    /// <summary>
    /// Local moves are not applied here; they are sent out and only change the board when they come
    /// back through OnReceivedMove.
    /// </summary>
    public override void ApplyMove(Move move)
    {
        Debug.LogFormat("NetworkGameBoard Apply move '{0}'", move.type);
        ClientController.SendMove(move);
    }

    public void ApplyMoveToLocalModel(Move move)
    {
        switch (move.type)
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

        // Every received move is recorded here, including one whose type fell to the default case.
        _previousMoves.Add(move);
        TimeSinceLastMove = 0;
    }

    protected override void ApplyGameOverMove(GameOverMove move)
    {
        // Stored reconnect data is cleared before the base game-over handling runs.
        ClientController.reconnectInfo.Clear();
        base.ApplyGameOverMove(move);
    }
}
