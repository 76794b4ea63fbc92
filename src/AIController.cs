using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class AIController : MonoBehaviour
{
    [SerializeField] private GameViewController gameView;
    private Dictionary<int, ComputerPlayer> players = new Dictionary<int, ComputerPlayer>();
    private DealerPlayer dealerPlayer;
    public GameBoard gameBoard;
    private static AIController sharedController;

    private bool isRunning = false;

    public AIController()
    {
    }

    void Awake()
    {
        sharedController = this;
        gameBoard = GameBoardManager.gameBoard;
        dealerPlayer = DealerPlayer.PlayerForBoard(gameBoard);
    }

    void OnDestroy()
    {
        sharedController = null;
    }
    ComputerPlayer GetOrCreatePlayer(int playerId) 
    {
        // The local interactive seat must never be automated, so this throws.
        if (playerId == gameBoard.myPlayerId) 
            throw new ArgumentException("Cannot create AI player in place of interactive player");

        if (!players.ContainsKey(playerId)) 
        {
            // Each seat gets one ComputerPlayer, which is reused on its later turns.
            players[playerId] = ComputerPlayer.PlayerForBoard(gameBoard);
        }

        return players[playerId];
    }

    public static ComputerPlayer GetPlayer(int playerId) 
    {
        // Requires an active controller: sharedController is only set between Awake and OnDestroy.
        return sharedController.GetOrCreatePlayer(playerId);
    }

    // Use this for initialization
    void OnEnable()
    {
        gameBoard.OnReadyForMove += OnNextTurn;
        // The handler is subscribed first, so deactivating fires OnDisable, which removes it
        // again. Remote games end up with no handler.
        if (GameBoardManager.activeGameType == GameType.PlayRemote)
        {
            // remote games don't have automated moves...yet
            gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        gameBoard.OnReadyForMove -= OnNextTurn;
    }

    void OnNextTurn(Player nextPlayer)
    {
        // A finished board starts no move.
        if (gameBoard.state == GameBoardState.Finished)
            return;

        StartCoroutine(HandleNextMove(nextPlayer));
    }

    IEnumerator HandleNextMove(Player nextPlayer)
    {
        // Moves run one at a time. A turn signalled while a move is still in progress waits here
        // until that move finishes.
        while (isRunning)
        {
            yield return null;
        }
        isRunning = true;
        // A null player or any other player type applies no move, but still releases isRunning.
        if (nextPlayer != null && nextPlayer.playerType == PlayerType.Dealer)
        {
            yield return StartCoroutine(ApplyDealerMove());
        }
        else if (nextPlayer != null && nextPlayer.playerType == PlayerType.AI)
        {
            yield return StartCoroutine(ApplyPlayerMove());
        }
        // else, trying to do game board operations that AIController doesn't need to worry about
        isRunning = false;
    }

    IEnumerator ApplyDealerMove()
    {
        Debug.Log("dealer waiting for next move");
        yield return null; // yield a frame so that the animations have a chance to catch up

        // default dealer move is to get next card from the game board
        Move move = dealerPlayer.GetMove(gameBoard);
        Debug.LogFormat("AIController applying dealer move {0}", move.ToJson());

        // With no gameView, the move applies without waiting.
        while (gameView != null && !gameView.ReadyForMove)
        {
            yield return null; // skip a frame
        }
        gameBoard.ApplyMove(move);
    }

    IEnumerator ApplyPlayerMove()
    {
        yield return null; // yield a frame so that the animations have a chance to catch up

        Debug.Log("Ai waiting for next move");
        while (gameView != null && !gameView.ReadyForMove)
        {
            yield return null; // skip a frame
        }

        // create the computer player with current stocks
        ComputerPlayer player = GetOrCreatePlayer(gameBoard.currentPlayerId); 

        Move move = player.GetMove(gameBoard);

        // Have to make sure that server sees us my move at least few seconds after
        // we saw theirs. Makes the UI prettier and prevents us from getting illegal
        // move downstream.
        if (move.delay > 0) 
            yield return new WaitForSeconds(move.delay);

        Debug.LogFormat("AIController applying move {0}", move.ToJson());
        gameBoard.ApplyMove(move);
    }
}
