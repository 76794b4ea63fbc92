/*
 * Runs the player's side of a card-game table in a Unity scene: it gets the shared GameBoard,
 * loads the view, and turns board turn events into player-bar states, bet handling and music
 * stings. Each time the board raises OnReadyForMove, OnNextTurn posts NextMoveNotification and,
 * for an interactive player, starts HandleNextMove, which waits for the view and then opens
 * betting, actions or the insurance dialog. Bar buttons call the public move methods, which all go
 * through ApplyMove to the board. Update ticks the board and sends one default move per turn when
 * the player's turn time runs out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using TMPro;
using UnityEngine;

public class GameController : MonoBehaviour {
    public const string BetEnabledNotification = "GameController.BetEnabledNotification";
    public const string PlayEnabledNotification = "GameController.PlayEnabledNotification";
    public const string DealerBustNotification = "GameController.DealerBustNotification";
    public const string EliminationRoundNotification = "GameController.EliminationRoundNotification";
    public const string HitButtonTapped = "GameController.HitButtonTapped";
    public const string HitMoveApplied = "GameController.HitMoveApplied";
    public const string StandButtonTappedNotification = "GameController.StandButtonTappedNotification";
    public const string NextMoveNotification = "GameController.NextMoveNotificaiton";
    public const string RoundCompletedNotification = "GameController.RoundCompletedNotification";
    public const string GameOverNotification = "GameController.GameOverNotification";
    public const string PlayerBetAmountChangedNotification = "PlayerBetAmountChangedNotification";
    public const string PlayerSubmittedBetNotification = "PlayerSubmittedBetNotification";
    
    [SerializeField] GameViewController gameView;
    [SerializeField] PlayerBar playerBar;
    [SerializeField] TMP_Text betLabel;
    [SerializeField] AIController aIController;

    GameBoard gameBoard;
    /// <summary>
    /// Set when a default move is sent and cleared by HandleNextMove when a new player turn opens,
    /// so a timed-out turn sends at most one default move.
    /// </summary>
    bool hasMadeDefaultMove;

    /// <summary>
    /// Bet being built in the bar, in unscaled units; GameViewController.GetMultipliedValue is
    /// applied only for display.
    /// </summary>
    int currentBet;
    /// <summary>
    /// Both flags start true, so the first Bet or Play phase of a game plays no sting; only a
    /// return to that phase does.
    /// </summary>
    bool wasBet = true;
    bool wasPlay = true;

    void Awake() {
        // Awake runs before OnEnable, which subscribes to this board, so the field must be set
        // here.
        gameBoard = GameBoardManager.gameBoard;
        CardFactory.ResetOrdering();
        LocalUserSettings.lastCompletedGameRank = 0;
    }

    IEnumerator Start() {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        playerBar.state = PlayerBarState.Idle;
        DisableBet();
         
        // Server and PlayRemote games wait for an outside call to StartGame; other types start
        // after one frame.
        if (GameBoardManager.activeGameType != GameType.Server && GameBoardManager.activeGameType != GameType.PlayRemote) {
            yield return null;
            StartGame();
        }
    }

    void Update() {
        if (gameView.ReadyForMove) {
            // The board is ticked only while the view is ready for a move.
            gameBoard.Tick();
            // Default Move
            if (gameBoard.isPlayerTurn && gameBoard.CurrentTurnTimeExpired && !hasMadeDefaultMove) {
                hasMadeDefaultMove = true;
                Debug.Log("Sending default move");
                HapticEngine.StopHeartBeat();
                DisableBet();
                playerBar.state = PlayerBarState.Idle;

                switch (gameBoard.state) {
                    case GameBoardState.Bet:
                        // A timed-out bet first tries the amount built so far; if the board
                        // rejects it, the board's own default move is used.
                        if (SubmitBet(true)) {
                            Debug.Log("Default Bet move");                    
                        } else {
                            gameBoard.ApplyDefaultMove();
                        }
                        break;
                    
                    default:
                        gameBoard.ApplyDefaultMove();
                        break;
                }
            }
        }
    }

    void OnEnable() {
        Debug.Log("GameController OnEnable");
        gameBoard.OnReadyForMove += OnNextTurn;
    }

    void OnDisable() {        
        gameBoard.OnReadyForMove -= OnNextTurn;
    }

    /// <summary>
    /// A null nextPlayer is not logged; it idles the bar as any other player does.
    /// </summary>
    void OnNextTurn(Player nextPlayer) {      
        if (nextPlayer != null) Debug.LogFormat("Next Turn player {0} type is {1}", nextPlayer.playerId, nextPlayer.playerType);
        NotificationManager.PostNotification(NextMoveNotification);

        if (nextPlayer != null && nextPlayer.playerType == PlayerType.Interactive) {
            Debug.LogFormat("queue player turn {0}", nextPlayer.playerId);
            // The controls open later in HandleNextMove, once the view is ready, and not in this
            // call.
            StartCoroutine(HandleNextMove());
        } else {
            playerBar.state = PlayerBarState.Idle;
            DisableBet();
        }        
        // Runs for every player, interactive or not, so phase stings also play on other players'
        // turns.
        StartCoroutine(PlayTransitionSounds(nextPlayer));
    }

    public void StartGame() {
        if (GameBoardManager.activeGameType == GameType.PlayRemote) {
            // The two branches differ only in the third argument passed to Load; both run
            // Initialize and then treat the board's current player as the next turn.
            StartCoroutine(gameView.Load(gameBoard, () => {
                Initialize();
                OnNextTurn(gameBoard.currentPlayer);
            }, ClientController.playerIndex));
        }
        else {
            StartCoroutine(gameView.Load(gameBoard, () => {
                Initialize();
                OnNextTurn(gameBoard.currentPlayer);
            }, 2));
        }
    }
    
    void Initialize() {
        Debug.Log("GameController Initialize");
        // Begin runs only from the Initialized state, so a board that has already started is not
        // restarted.
        if (gameBoard.state == GameBoardState.Initialized) {
            gameBoard.Begin();
        }
    }

    void OnDestroy() {
        NotificationManager.RemoveObserver(this);
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
    }

    void ApplyMove(Move move) {
        HapticEngine.StopHeartBeat();
        DisableBet();
        playerBar.state = PlayerBarState.Idle;
        gameBoard.ApplyMove(move);
    }

    /// <summary>
    /// Plays a sting only on entering a phase: Play then Bet plays the bet sting, Bet then Bet
    /// plays nothing.
    /// </summary>
    IEnumerator PlayTransitionSounds(Player nextPlayer) {
        yield return null;
        // A finished board leaves both flags unchanged.
        if (gameBoard.state != GameBoardState.Finished) {
            while (!gameView.ReadyForMove) {
                yield return null;
            }

            if (gameBoard.state == GameBoardState.Bet) {
                if (!wasBet) {
                    RuntimeManager.PlayOneShot("event:/Music/Music_Sting_Bet_Phase", default(Vector3));
                }
                wasBet = true;
            }
            else {
                wasBet = false;
            }

            if (gameBoard.state == GameBoardState.Play) {
                if (!wasPlay) {
                    RuntimeManager.PlayOneShot("event:/Music/Music_Sting_Play_Phase", default(Vector3));
                }
                wasPlay = true;
            }
            else {
                wasPlay = false;
            }
        }
    } 

    IEnumerator HandleNextMove() {
        // The one-frame wait lets the board settle before its state is read.
        yield return null;
        if (gameBoard.state != GameBoardState.Finished) {
            while (!gameView.ReadyForMove) {
                yield return null;
            }

            // Turn checks happen after the wait, so a turn that passed in the meantime opens no
            // controls.
            if (gameBoard.isPlayerTurn) {
                hasMadeDefaultMove = false;
                switch (gameBoard.state) {
                    case GameBoardState.Bet:
                        EnableBet();
                        break;
                    
                    case GameBoardState.Play: 
                        EnableAction();
                        break;

                    case GameBoardState.Insurance:
                        var cost = gameBoard.insuranceCost;
                        InsuranceDialog.Show(gameBoard.isEvenMoneyInsurance, GameViewController.GetMultipliedValue(cost), (accepted) => {
                            if (!accepted) {
                                // Declining still applies an insurance move, with a cost of 0.
                                cost = 0; // no insurance taken
                            }
                            AnalyticsManager.Log_Gameplay_InsuranceResult(accepted);
                            ApplyMove(gameBoard.GetInsuranceMove(cost));
                        });
                        break;
                }
            }
        }
    }

    void EnableAction() {
        playerBar.state = PlayerBarState.Action;
        // Double needs both the board rule and the FTUEController flag.
        playerBar.EnableDouble(gameBoard.CanDouble(), FTUEController.CanEnableDoubleButton);
        playerBar.enableSplit = gameBoard.CanSplit();

        NotificationManager.PostNotification(PlayEnabledNotification);
    }

    void UpdateBet(int amount) {
        currentBet = amount;

        // update hand bet amount
        var hands = gameView.GetPlayerHands(gameBoard.currentPlayerId);
        hands.SetBet(GameViewController.GetMultipliedValue(currentBet));
        
        playerBar.enableResetBet = currentBet > 0;
        // Submit opens once the bet reaches baseMinBet; with baseMinBet 25, a bet of 20 enables
        // reset but not submit.
        playerBar.enableSubmitBet = currentBet >= gameBoard.config.baseMinBet;

        NotificationManager.PostNotification(PlayerBetAmountChangedNotification);
    }

    public void Reset() {
        UpdateBet(0);
        playerBar.ClearBetTokens();
    }

    void EnableBet() {
        playerBar.state = PlayerBarState.Betting;

        // Reset below recomputes both buttons from a bet of 0, so reset ends up off and submit is
        // on only if baseMinBet is 0 or less.
        playerBar.enableResetBet = false;
        playerBar.enableSubmitBet = false;

        Reset();

        NotificationManager.PostNotification(BetEnabledNotification);
    }

    void DisableBet() {
        betLabel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns the room left in the current bet: with bankroll 500, baseMaxBet 200 and currentBet
    /// 150, min(500, 200) - 150 = 50. Returns 0 when there is no board or player, or the bet
    /// already fills the limit.
    /// </summary>
    public int GetCurrentPlayerBettableAmount() {
        if (gameBoard == null || gameBoard.currentPlayer == null) {
            return 0;
        }
        return Mathf.Max(0, Mathf.Min(gameBoard.currentPlayer.bankroll, gameBoard.config.baseMaxBet) - currentBet);
    }

    public void TryBet(int amount) {
        if (amount < 0) {
            return;
        }

        // The added amount is clamped to the room left; with 50 left, asking for 100 raises the
        // bet from 150 to 200.
        var max = GetCurrentPlayerBettableAmount();
        if (amount > max) {
            amount = max;
        }

        int newBetAmount = currentBet + amount;
        newBetAmount = Mathf.Min(newBetAmount, gameBoard.config.baseMaxBet);
        UpdateBet(newBetAmount);
    }

    public void BetMax() {
        // Passes the whole bankroll and lets TryBet clamp it, so the bet becomes min(bankroll,
        // baseMaxBet) whenever there is room left.
        TryBet(gameBoard.currentPlayer.bankroll);
    }

    /// <summary>
    /// When the board rejects currentBet, nothing is applied and false is returned; Update relies
    /// on that result to fall back to the board's default move.
    /// </summary>
    public bool SubmitBet(bool defaultMove = false) {
        if (gameBoard.CanBetAmount(currentBet)) {
            var move = gameBoard.GetBetMove(currentBet);
            move.isDefaultMove = defaultMove;
            ApplyMove(move);

            NotificationManager.PostNotification(PlayerSubmittedBetNotification);

            return true;
        }
        else {
            return false;
        }
    }

    public void Double() {
        if (gameBoard.CanDouble()) {
            ApplyMove(gameBoard.GetDoubleMove());
        }
    }

    /// <summary>
    /// Unlike Double and Split, Hit and Stand are not checked first; Hit posts its notification
    /// before the move and Stand after it.
    /// </summary>
    public void Hit() {
        NotificationManager.PostNotification(HitButtonTapped);
        ApplyMove(gameBoard.GetHitMove());
    }

    public void Split() {
        if (gameBoard.CanSplit()) {
            ApplyMove(gameBoard.GetSplitMove());
        }
    }

    public void Stand() {
        ApplyMove(gameBoard.GetStandMove());
        NotificationManager.PostNotification(StandButtonTappedNotification);
    }
}
