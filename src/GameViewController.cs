/*
 * Drives the table view of a card game from a GameBoard: Load binds the view to a board, builds
 * every seat's profile, cards, bets and round label from its state, then plays the opening
 * notifications. After that, each move the board applies arrives through ApplyMove, which starts a
 * matching coroutine that animates cards, labels and notifications. Every move coroutine ends in
 * SignalMoveComplete, which refreshes the current player, sets ReadyForMove back to true and hands
 * the move to the one stored completion handler. Player numbers from the board are mapped to
 * on-screen seats by indexForPlayer, so the local player sits in the middle seat.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using System;
using TMPro;

public class GameViewController : MonoBehaviour {

    [Header("References")]
    [SerializeField]private PlayerProfileController[] playerProfiles;
    [SerializeField]private ReferencePositions referencePositions;
    /// <summary>
    /// Hand views are indexed by seat, not by player number; always reach them through
    /// GetPlayerHands so the seat mapping is applied.
    /// </summary>
    [SerializeField]private PlayerHandsController[] playerHandControllers;
    /// <summary>
    /// Card views are reparented here before they are moved into a hand fan, so they share one
    /// parent while they animate from the deal location.
    /// </summary>
    [SerializeField]private Transform cardContainer;
    [SerializeField]private TMP_Text roundLabel;
    [SerializeField] private TMP_Text betLabel;
    
    [SerializeField] private GameObject SettingsObjects;
    
    /// <summary>
    /// False from Awake until Load finishes, and false again while a move animates;
    /// SignalMoveComplete sets it back to true.
    /// </summary>
    public bool ReadyForMove { get; private set; }

    private GameBoard gameBoard;

    private Move moveBeingApplied;
    /// <summary>
    /// Holds the handler for the move now animating; each ApplyMove call overwrites it, and the
    /// one-argument ApplyMove stores null.
    /// </summary>
    private System.Action<Move> moveCompletionHandler;

    void Awake () {
        ReadyForMove = false;
    }

    // Use this for initialization
    void Start() {
        // Every seat starts inactive with an empty money label until Load fills in the seats the
        // board has players for.
        playerProfiles.each((profile) =>
     {
         profile.isActive = false;
         profile.ClearMoneyLabel();
     });

    }

    void OnDestroy() {
        // Unsubscribes so a board that outlives this view no longer calls ApplyMove on it.
        if (gameBoard != null) gameBoard.OnMoveApplied -= ApplyMove;
    }
    
    /// <summary>
    /// Seat index where the local player is drawn; GetCenterPlayerProfile returns this seat.
    /// </summary>
    const int middleSeatIndex = 2;
    /// <summary>
    /// Player number of the local player, set by Load; indexForPlayer rotates the other players
    /// around it.
    /// </summary>
    private int middlePlayerNumber;
    /// <summary>
    /// Maps a board player number to a seat index in playerProfiles and playerHandControllers,
    /// putting middlePlayerNumber at middleSeatIndex.
    /// </summary>
    public int indexForPlayer(int playerNumber)
    {
        // Player 0 always keeps seat 0; it is the seat whose hand is checked and flipped as the
        // dealer's and the one the bet and insurance loops skip.
        if (playerNumber == 0) return 0;
        // With the default middlePlayerNumber of 2 this is the identity. With middlePlayerNumber
        // 3, player 3 gives 2, player 2 gives 1 and player 1 gives 0, which the next line turns
        // into 3.
        var result = playerNumber + middleSeatIndex - middlePlayerNumber;
        // Wraps seats that would land on or before the dealer seat forward by three.
        if (result <= 0) result += 3;
        // Wraps seats past the end back around while skipping seat 0; for example, with four
        // profiles a result of 4 becomes 4 - 3 = 1.
        if (result >= playerProfiles.Length) result -= playerProfiles.Length - 1;
        return result;
    }

    /// <summary>
    /// Scales a raw board amount by the current buy-in multiplier for display; with no buy-in the
    /// multiplier stays 1 and the value is returned unchanged.
    /// </summary>
    public static int GetMultipliedValue(int value)
    {
        float multiplier  = 1f;
        if (LeagueManager.currentBuyin != null)
        {
            multiplier = LeagueManager.currentBuyin.multiplier; 
        }
        // Rounds down, so 5 with a multiplier of 1.5 gives 7.5 and shows as 7.
        return Mathf.FloorToInt(value * multiplier);
    }
    /// <summary>
    /// Coroutine that binds the view to a board and plays the opening sequence; completionHandler
    /// runs only at the end, after ReadyForMove is true.
    /// </summary>
    public IEnumerator Load(GameBoard newGameBoard, System.Action completionHandler, int localPlayerNumber = middleSeatIndex)
    {
        // Waits one frame before doing any work.
        yield return null;
        Debug.Log("GameViewController.Load");
        middlePlayerNumber = localPlayerNumber;
        Debug.LogFormat("Player index is {0}", localPlayerNumber);
        // Detaches the old board first so it can no longer push moves into the view once the new
        // one is bound.
        if (gameBoard != null)
        {
            Debug.Log("GameViewController.Load: found previous gameBoard, removing");
            gameBoard.OnMoveApplied -= ApplyMove;
        }
        gameBoard = newGameBoard;
        gameBoard.OnMoveApplied += ApplyMove;
        
        // Fills seats by board player number; GetPlayerProfile maps each number to its seat, and a
        // null profile is skipped.
        for (int i = 0; i < gameBoard.players.Length; i++)
        {
            var profile = GetPlayerProfile(i);
            if (profile != null)
            {
                profile.UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[i].bankroll), false);
                profile.SetName(gameBoard.players[i].playerName);
                LoadPlayerInfo(i, profile);
            }
        }
        
        UpdateHands();
        
        UpdateBets();

        // The first-game board holds here until the tutorial posts its ready notification.
        if (gameBoard is FirstGameBoard)
        {
            yield return new WaitForNotification("FTUEController.ReadyToStartGameNotification");
        }
        yield return null;
        // Only a board that has not started shows the game start notification, pointed at the seat
        // of the current player, and the first-game board never shows it.
        if (!(gameBoard is FirstGameBoard) && !gameBoard.hasStarted)
        {
            yield return InGameVfxManager.ShowGameStartNotification(indexForPlayer(gameBoard.currentPlayerId));
        }
        
        // Highlights and round label are set only after the opening notifications, so the
        // spotlight appears once they are done.
        UpdateCurrentPlayer();
        
        UpdateCurrentRound();

        UpdateActiveHand();
        // A board that has already started resumes silently, without the round start notification.
        if (!gameBoard.hasStarted)
        {
            yield return InGameVfxManager.ShowRoundStartNotification(gameBoard.CurrentRound);
        }
        ReadyForMove = true;

        completionHandler();
    }

    /// <summary>
    /// Picks a ring for an AI seat by weighted random choice over the title data. With weights 2
    /// and 3, rolls 0 to 4 are possible: rolls 0 and 1 pick the first ring and rolls 2, 3 and 4
    /// pick the second.
    /// </summary>
    private void AssignAIMastery(PlayerProfileController profile)
    {
        var id = String.Empty;
        var rings = PlayFabManager.TitleData.aiRings;
        // With no AI rings in the title data the seat keeps whatever ring it already shows.
        if (rings == null || rings.Length == 0)
        {
            return;
        }
        var totalWeight = 0;
        rings.each(item => totalWeight += item.weight);
        // Random.Range with integers excludes the upper bound, so the roll is always below
        // totalWeight.
        int weight = UnityEngine.Random.Range(0, totalWeight);
        for (int i = 0; i < rings.Length; i++)
        {
            weight -= rings[i].weight;
            if (weight < 0)
            {
                id = rings[i].id;
                break;
            }
        }
        // If no ring's subtraction takes the roll below zero, id stays empty and the ring is left
        // unchanged.
        if (!String.IsNullOrEmpty(id))
        {
            profile.SetRing(LocationManager.GetRingSprite(id));
        }
    }
    
    /// <summary>
    /// Picks the ring for the furthest location, by position in the location name list, that the
    /// player has a positive MasteryLevel statistic for.
    /// </summary>
    private void SetMasteryInfo(List<StatisticValue> stats, PlayerProfileController profile)
    {
        var names = LocationManager.GetLocationNames();
        var highestMasteryRank = -1;
        foreach (StatisticValue stat in stats) {
            if (stat.Value > 0)
            {
                // Strips the statistic prefix to get the bare location name that is looked up in
                // the list.
                var locationName = stat.StatisticName.Replace("MasteryLevel.", string.Empty);
                // A name not found gives -1 and can never raise the highest rank. With positive
                // stats at list positions 0 and 2, the result is 2.
                var rank = names.IndexOf(locationName);
                if (rank > highestMasteryRank)
                {
                    highestMasteryRank = rank;
                }
            }
        }
        // Stays -1 when no statistic is positive or none matches a known location, and then the
        // ring is left as it is.
        if (highestMasteryRank != -1)
        {
            profile.SetRing(LocationManager.GetRingSprite(names[highestMasteryRank]));
        }
    }
        
    /// <summary>
    /// Fills one seat's avatar and ring: seats without a PlayFab id get an AI ring (except player
    /// 0), others load from PlayFab asynchronously.
    /// </summary>
    private void LoadPlayerInfo(int playerId, PlayerProfileController profile)
    {
        // Players without a PlayFab id are treated as AI; player 0 gets neither a picture nor a
        // ring.
        if (string.IsNullOrEmpty(gameBoard.players[playerId].playFabID))
        {
            if (playerId != 0)
            {
                AssignAIMastery(profile);
            }
            return;
        }
        Debug.LogFormat("loading sprite for player {0}", playerId);
        // The callback arrives later, possibly after the scene has changed, so everything inside
        // it rechecks this view.
        PlayFabManager.GetPlayerCombinedInfo(gameBoard.players[playerId].playFabID, (result, error) =>
        {
            // Unity's overloaded null comparison is true for a destroyed component, so a reply
            // arriving after the view is gone is dropped.
            if (this == null) return;

            if (error != null)
            {
                Debug.LogErrorFormat("Error getting account info for playfab user {0}: {1}",
                gameBoard.players[playerId].playFabID, error.ErrorMessage);
                return;    
            }

        
            // The avatar picture and the mastery ring are loaded independently; a missing URL
            // still lets the statistics be applied.
            if (result.InfoResultPayload.AccountInfo != null && result.InfoResultPayload.AccountInfo.TitleInfo.AvatarUrl != null)
            {

                LoadPicture(result.InfoResultPayload.AccountInfo.TitleInfo.AvatarUrl, sprite => 
                {
                    if (sprite != null)
                    {
                        Debug.LogFormat("got sprite for player {0}", playerId);
                        profile.SetPicture(sprite);
                    }
                });
            }
            else
            {
                Debug.LogFormat("Player {0} does not have an avatar url set", playerId);
            }
            // Only statistics whose names start with MasteryLevel. are passed on, matching the
            // prefix SetMasteryInfo strips.
            if (result.InfoResultPayload.PlayerStatistics != null)
            {
                var stats = result.InfoResultPayload.PlayerStatistics.FindAll((stat) => stat.StatisticName.StartsWith("MasteryLevel."));
                SetMasteryInfo(stats, profile);
            }
            else
            {
                Debug.LogFormat("Failed to get player statistics", playerId);
            }
        });
    }

    /// <summary>
    /// Starts the download coroutine only while this component still exists, since StartCoroutine
    /// needs a live MonoBehaviour.
    /// </summary>
    private void LoadPicture(string url, Action<Sprite> callback)
    {
        if (this == null) return;
        StartCoroutine(LoadPictureCoroutine(url, callback));
    }

    /// <summary>
    /// Downloads an image and wraps its texture in a sprite with a centred pivot, calling back once
    /// with the sprite or with null.
    /// </summary>
    private IEnumerator LoadPictureCoroutine(string url, Action<Sprite> callback)
    {
        // One retry: the URL is tried at most twice, with a one-second pause after the first
        // failure.
        int retryCount = 1;
        Sprite sprite = null;
        do {
            WWW www = new WWW(url);
            yield return www;
            if (!String.IsNullOrEmpty(www.error)) {
                Debug.LogErrorFormat("Failed to load picture from '{0}': {1}", url, www.error);
                if (retryCount > 0)
                {
                    retryCount--;
                    yield return new WaitForSeconds(1.0f);
                }
                else
                {
                    break;
                }
            } else {
                // A non-null sprite ends the loop; on failure, leaving the loop through break
                // keeps sprite null.
                sprite = Sprite.Create(www.texture, new Rect(0.0f, 0.0f, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
            }
        }
        while (sprite == null);
        // The callback always runs once; LoadPlayerInfo's callback ignores a null sprite, so a
        // failed download leaves the current picture.
        callback.Invoke(sprite);
    }
    
    
    /// <summary>
    /// Looks up by player number through indexForPlayer; the Move overload below does the same for
    /// move.playerId.
    /// </summary>
    public PlayerProfileController GetPlayerProfile(int playerId) {
        return playerProfiles[indexForPlayer(playerId)];
    }

    /// <summary>
    /// Returns the local player's seat directly, without going through a player number.
    /// </summary>
    public PlayerProfileController GetCenterPlayerProfile() {
        return playerProfiles[middleSeatIndex];
    }

    private PlayerProfileController GetPlayerProfile(Move move) {
        return playerProfiles[indexForPlayer(move.playerId)];
    }
    
    public PlayerHandsController GetPlayerHands(int playerId) {
        return playerHandControllers[indexForPlayer(playerId)];
    }

    void UpdateCurrentRound() {
        roundLabel.text = string.Format("Round {0}", gameBoard.CurrentRound);
    }

    /// <summary>
    /// Marks only the current player active and only the starting player as starter, then points
    /// the turn spotlight animator at the current player's seat.
    /// </summary>
    void UpdateCurrentPlayer () {
        for (int i = 0; i < gameBoard.players.Length; i++)
        {
            var profile = GetPlayerProfile(i);
            profile.isActive = gameBoard.currentPlayerId == i;
            profile.isStartingPlayer = gameBoard.startingPlayerId == i;
        }
        TurnSpotlight.sharedSpotlight.SetInteger("INT-Turn", indexForPlayer(gameBoard.currentPlayerId));
    }

    /// <summary>
    /// Starts at 1 so player 0 never gets a rank label.
    /// </summary>
    void UpdatePlayerRanks() {
        for (int i = 1; i < playerProfiles.Length; i++)
        {
            GetPlayerProfile(i).SetRank(gameBoard.players[i].rank);
        }
    }

    /// <summary>
    /// Rebuilds all card views from the board state without animation, used when loading a board
    /// that may be mid-round.
    /// </summary>
    void UpdateHands() {
        for(int playerIndex = 0; playerIndex < gameBoard.players.Length; playerIndex++) {
            if (gameBoard.players[playerIndex].playerState == PlayerState.Eliminated)
            {
                continue;
            }
            for (int handIndex = 0; handIndex < gameBoard.players[playerIndex].hands.Count; handIndex++) {
                for(int cardIndex = 0; cardIndex < gameBoard.players[playerIndex].hands[handIndex].cards.Count; cardIndex++) {
                    var card = gameBoard.players[playerIndex].hands[handIndex].cards[cardIndex];
                    var cc = CardFactory.controllerForCard(card);
                    cc.BringToFront();
                    // Every card first snaps to the deal location, then AddInPlace with a duration
                    // of 0 moves it into its fan at once.
                    cc.transform.parent = cardContainer;
                    cc.transform.position = referencePositions.dealLocation.position;
                    cc.transform.localRotation = referencePositions.dealLocation.localRotation;
                    cc.localScale = referencePositions.dealLocation.localScale;
                    var playerHands = GetPlayerHands(playerIndex);
                    // Creates fans on demand, so a player who has split gets as many fans as the
                    // board has hands.
                    while (playerHands.hands.Count <= handIndex){
                        playerHands.AddFan();
                    }
                    playerHands.hands[handIndex].AddInPlace(cc, 0f);
                }
                // The count label is set once per hand after all of its cards are placed; for an
                // empty hand only the label is updated.
                GetPlayerHands(playerIndex).hands[handIndex].UpdateCount(gameBoard.players[playerIndex].hands[handIndex].countDisplayString);
            }
        }
    }

    /// <summary>
    /// Restores bet and insurance displays from the board; in any other board state nothing is
    /// changed.
    /// </summary>
    void UpdateBets() {
        if (gameBoard.state == GameBoardState.Bet) {
            for (int i = 1; i < gameBoard.players.Length; i++) {
                // Players with no hands are skipped, because the bet shown is read from the first
                // hand.
                if (gameBoard.players[i].hands.Count == 0)
                {
                    continue;
                }
                GetPlayerProfile(i).UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[i].bankroll), true);
                GetPlayerHands(i).SetBet(GetMultipliedValue(gameBoard.players[i].hands[0].currentBet));
            }
        }else if (gameBoard.state == GameBoardState.Insurance) {
            // In the insurance state every non-dealer player's insurance and bankroll are shown,
            // with no hand check.
            for (int i = 1; i < gameBoard.players.Length; i++) {
                var profile = GetPlayerProfile(i);
                profile.SetInsurance(GetMultipliedValue(gameBoard.players[i].insurance));
                profile.UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[i].bankroll), true);
            }
        }
    }
    
    /// <summary>
    /// Loops over hand controllers by player number, so only the current player's seat gets the
    /// board's current hand index and all others get -1.
    /// </summary>
    void UpdateActiveHand() {
        for (int playerIndex = 0; playerIndex < playerHandControllers.Length; playerIndex++) {
            var playerController = GetPlayerHands(playerIndex);
            if (playerIndex != gameBoard.currentPlayerId) {
                playerController.activeHandId = -1;
            } else {
                playerController.activeHandId = gameBoard.currentHandIndex;
            }
        }
    }

    /// <summary>
    /// Builds the showdown shown when exactly three active players remain: the two at starting rank
    /// 1 if tied, otherwise the rank 1 and rank 2 players.
    /// </summary>
    private WaitForEffectCompletion ShowEliminationEffect () {
        if (gameBoard.ActivePlayerCount == 3) {
            var playerIds = gameBoard.currentRound.GetPlayersAtStartingRank(1);
            var player1 = gameBoard.players[playerIds[0]];
            Player player2 = null;
            // A tie at rank 1 gives two ids at once; otherwise the second player is the first one
            // found at rank 2.
            if (playerIds.Length > 1)
            {
                player2 = gameBoard.players[playerIds[1]];
            }
            else
            {
                playerIds = gameBoard.currentRound.GetPlayersAtStartingRank(2);
                player2 = gameBoard.players[playerIds[0]];
            }
            var profile1 = GetPlayerProfile(player1.playerId);
            var profile2 = GetPlayerProfile(player2.playerId);
            Debug.Log("Showing Elimination Showdown effect");
            return InGameVfxManager.ShowEliminationNotification(player1.playerName, player2.playerName, 
                                              GetMultipliedValue(player1.bankroll), GetMultipliedValue(player2.bankroll), 
                                              profile1.GetPicture(), profile2.GetPicture());
        }
        Debug.LogFormat("{0} active players", gameBoard.ActivePlayerCount);
        // Returning null makes the caller's yield wait one frame and move on.
        return null;
    }
    
    /// <summary>
    /// Handler subscribed to the board's OnMoveApplied; it carries no completion handler, so any
    /// handler stored by an earlier call is replaced with null.
    /// </summary>
    public void ApplyMove(Move move) {
        ApplyMove(move, null);
    }
    
    /// <summary>
    /// Starts the coroutine for the move type; each of them ends with SignalMoveComplete, which
    /// reactivates the view and calls completionHandler.
    /// </summary>
    public void ApplyMove(Move move, System.Action<Move> completionHandler) {
        ReadyForMove = false;

        var movingProfile = GetPlayerProfile(move);
        // Drops the mover's highlight straight away; SignalMoveComplete later recomputes who is
        // active.
        movingProfile.isActive = false;

        Debug.LogFormat("Game View Applying move: {0}", move);

        // Stored before the coroutine starts so SignalMoveComplete can find it, even if the
        // coroutine finishes in the same frame.
        moveCompletionHandler = completionHandler;

        switch (move.type) {
            case MoveType.Bet:
                StartCoroutine(ApplyBetMove(move as BetMove));
                break;
            case MoveType.Deal:
                StartCoroutine(ApplyDealMove(move as DealMove));
                break;
            case MoveType.Double:
                StartCoroutine(ApplyDoubleMove(move as DoubleMove));
                break;
            case MoveType.EndBets:
                StartCoroutine(ApplyEndBetsMove(move as EndBetsMove));
                break;
            case MoveType.EndInsurance:
                StartCoroutine(ApplyEndInsuranceMove(move as EndInsuranceMove));
                break;
            case MoveType.EndRound:
                StartCoroutine(ApplyEndRoundMove(move as EndRoundMove));
                break;
            case MoveType.FlipCard:
                StartCoroutine(ApplyFlipCardMove(move as FlipCardMove));
                break;
            case MoveType.GameOver:
                StartCoroutine(ApplyGameOverMove(move as GameOverMove));
                break;
            case MoveType.Insurance:
                StartCoroutine(ApplyInsuranceMove(move as InsuranceMove));
                break;
            case MoveType.Hit:
                StartCoroutine(ApplyHitMove(move as HitMove));
                break;
            case MoveType.Split:
                StartCoroutine(ApplySplitMove(move as SplitMove));
                break;
            case MoveType.Stand:
                StartCoroutine(ApplyStandMove(move as StandMove));
                break;
            // For an unknown type no coroutine runs, so ReadyForMove stays false and
            // completionHandler is not called.
            default:
                Debug.LogErrorFormat("Unknown move type: {0}", move.type);
                break;
        }
    }
    
    /// <summary>
    /// The board has already taken the bet, so the bankroll label shows the amount left and the
    /// hand shows the stake before a half-second pause.
    /// </summary>
    private IEnumerator ApplyBetMove (BetMove move) {
        var profile = GetPlayerProfile(move);
        profile.UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[move.playerId].bankroll), true);
        GetPlayerHands(move.playerId).SetBet(GetMultipliedValue(move.amount));
        yield return new WaitForSeconds(0.5f);
        SignalMoveComplete(move);
    }

    /// <summary>
    /// Shows the local player's hand totals after a deal, hit or split; other players' moves show
    /// nothing except on a deal.
    /// </summary>
    private IEnumerator ShowPlayerHandCounts(Move move)
    {
        // A negative myPlayerId means no local player at this table, and an eliminated local
        // player has no hands to show.
        if (gameBoard.myPlayerId < 0 || gameBoard.players[gameBoard.myPlayerId].isEliminated)
        {
            yield break;
        }
        // On a deal only the first hand exists; a blackjack is skipped here because
        // ApplyHandResults announces it.
        if (move.type == MoveType.Deal)
        {
            PlayerHand myHand = gameBoard.players[gameBoard.myPlayerId].hands[0];
            if (!myHand.isBlackjack)
            {
                PlayerHandsController playerHands = GetPlayerHands(gameBoard.myPlayerId);
                Vector3 position = playerHands.hands[0].transform.position;
                yield return InGameVfxManager.ShowPlayerHandCount(myHand.count, position);
            }
        }
        else if (move.type == MoveType.Hit && move.playerId == gameBoard.myPlayerId)
        {
            HitMove hitMove = move as HitMove;
            PlayerHand theHand = gameBoard.players[hitMove.playerId].hands[hitMove.handId];
            PlayerHandsController playerHands = GetPlayerHands(hitMove.playerId);
            Vector3 position = playerHands.hands[hitMove.handId].transform.position;
            yield return InGameVfxManager.ShowPlayerHandCount(theHand.count, position);
        }
        else if (move.type == MoveType.Split && move.playerId == gameBoard.myPlayerId) {
            SplitMove splitMove = move as SplitMove;
            // A split leaves the two hands at handId and handId + 1, and each is shown in turn
            // unless it is a blackjack.
            for (int i = 0; i < 2; i++) {
                int handId = splitMove.handId + i;
                PlayerHand theHand = gameBoard.players[splitMove.playerId].hands[handId];
                if (theHand.isBlackjack)
                {
                    continue;
                }
                PlayerHandsController playerHands = GetPlayerHands(splitMove.playerId);
                Vector3 position = playerHands.hands[handId].transform.position;
                yield return InGameVfxManager.ShowPlayerHandCount(theHand.count, position);
            }
        }
    }
    
    /// <summary>
    /// Deals two cards to every non-eliminated player in two passes, one card per player per pass,
    /// then shows counts and any immediate results.
    /// </summary>
    private IEnumerator ApplyDealMove(DealMove move) {
        float dealDuration = 0.5f;
        for (int cardIndex = 0; cardIndex < 2; cardIndex++) {
            FMODUnity.RuntimeManager.PlayOneShotAttached("event:/InGame/Game_Card_Deal", gameObject);
            for (int player = 0; player < gameBoard.players.Length; player++) {
                // Starts from player 1 and ends with player 0; with four players each pass goes 1,
                // 2, 3, 0, so seat 0 gets its card last.
                int playerIndex = (player + 1) % gameBoard.players.Length;
                if (gameBoard.players[playerIndex].playerState == PlayerState.Eliminated)
                {
                    continue;
                }
                var card = gameBoard.players[playerIndex].hands[0].cards[cardIndex];
                var cc = CardFactory.controllerForCard(card);
                cc.BringToFront();
                cc.transform.parent = cardContainer;
                cc.transform.position = referencePositions.dealLocation.position;
                cc.transform.localRotation = referencePositions.dealLocation.localRotation;
                cc.localScale = referencePositions.dealLocation.localScale;
                
                var dest = GetPlayerHands(playerIndex);
                dest.hands[0].AddInPlace(cc, dealDuration);
                yield return new WaitForSeconds(0.1f);
            }
        }
        // Each card takes 0.5 s to reach its fan while the next starts 0.1 s later, so the labels
        // are set once the loop ends and again after a short pause.
        for (int playerId = 0; playerId < gameBoard.players.Length; playerId++)
        {
            var player = gameBoard.players[playerId];
            if (player.playerState == PlayerState.Eliminated)
            {
                continue;
            }
            var hand = GetPlayerHands(playerId).hands[0];
            hand.UpdateCount(player.hands[0].countDisplayString);
            
        }
        yield return new WaitForSeconds(0.25f);

        for (int playerId = 0; playerId < gameBoard.players.Length; playerId++)
        {
            var player = gameBoard.players[playerId];
            if (player.playerState == PlayerState.Eliminated)
            {
                continue;
            }
            var hand = GetPlayerHands(playerId).hands[0];
            hand.UpdateCount(player.hands[0].countDisplayString);
        }
        // Local totals come before results so a hand total shows before any blackjack or win
        // notice.
        yield return ShowPlayerHandCounts(move);
        yield return ApplyHandResults(move, move.handResults);
        SignalMoveComplete(move);
    }

    /// <summary>
    /// Plays the outcome of each hand result grouped by player number, updating fans, bet chips and
    /// money labels; takes params so a single result can be passed directly.
    /// </summary>
    private IEnumerator ApplyHandResults(Move move, params HandResult[] results)
    {
        // A null array, as a move without results may give, plays nothing and adds no delay.
        if (results == null)
        {
            yield break;
        }
        // An empty array also skips the notification and the closing half-second pause.
        if (results.Length > 0)
        {
            HandOverNotification.Post(this, move, results, gameBoard);
            for (int playerId = 0; playerId < gameBoard.players.Length; playerId++)
            {
                var handResults = results.ResultsForPlayerId(playerId);
                if (handResults.Length > 0)
                {
                    for (int i = 0; i < handResults.Length; i++)
                    {
                        var result = handResults[i];
                        
                        // Each result targets its own player's controller and fan, and that fan is
                        // marked active so the player can see which hand is being settled.
                        var handsController = GetPlayerHands(result.playerId);
                        var fan = handsController.hands[result.handId];
                        var position = fan.transform.position;
                        handsController.activeHandId = result.handId;
                        bool clearBet = true;
                        // A doubled hand's extra card is revealed first, then the hand total,
                        // which gets its own notice only on a win.
                        if (result.isDouble)
                        {
                            var card = result.cardToFlip;
                            // Marks the card FaceDown just before Flip, the same pairing
                            // ApplyFlipCardMove uses to reveal a card.
                            card.state = CardState.FaceDown;
                            fan.ControllerForCard(card).Flip();
                            yield return new WaitForSeconds(0.5f);
                            fan.UpdateCount(result.finalHandCount.ToString());
                            if (result.isWin)
                            {
                                yield return InGameVfxManager.ShowPlayerHandCount(result.finalHandCount, position);
                            }
                            else
                            {
                                yield return new WaitForSeconds(0.25f);
                            }
                        }
                        float delay = 0;
                        var amount = GetMultipliedValue(result.amount).ToStringC();
                        // Only the first matching flag is shown, checked in the order win, loss,
                        // push, bust, blackjack, insurance, even money.
                        if (result.isWin)
                        {
							yield return InGameVfxManager.ShowHandWinNotification(amount, position);
                        }
                        else if (result.isLoss)
                        {
                            fan.ShowLoss();
							yield return InGameVfxManager.ShowHandLoseNotification(amount, position);
                        }
                        else if (result.isPush)
                        {
							yield return InGameVfxManager.ShowHandPushNotification(amount, position);
                        }
                        else if (result.isBust)
                        {
                            fan.ShowBust();
                            // A dealer bust gets the dealer notice and a notification; when the
                            // tutorial asks to stop here, the board timer is off until the
                            // tutorial says to go on.
                            if (result.playerId == gameBoard.dealer.playerId)
                            {
								yield return InGameVfxManager.ShowDealerBust(position);
                                NotificationManager.PostNotification("GameController.DealerBustNotification");
                                if (FTUEController.WaitToProceedAtDealerBust)
                                {
                                    gameBoard.timerEnabled = false;
                                    yield return new WaitForNotification("FTUEController.ReadyToProceedNotification");
                                    gameBoard.timerEnabled = true;
                                }
                            }
                            else
                            {
								yield return InGameVfxManager.ShowHandBustNotification(amount, position);
                            }
                        }
                        else if (result.isBlackjack)
                        {
                            fan.ShowBlackjack();
                            // A blackjack with a zero amount keeps its bet chips on the table
                            // instead of clearing them.
                            if (result.amount == 0)
                            {
                                clearBet = false;
                            }
                            if (result.playerId == gameBoard.myPlayerId)
                            {
								yield return InGameVfxManager.ShowPlayerBlackjack();
                            }
                            else
                            {
								yield return InGameVfxManager.ShowBlackjack(position);
                            }

                        }
                        else if (result.isInsurance)
                        {
							yield return InGameVfxManager.ShowInsurancePayoutNotification(amount, position);
                        }
                        else if (result.isEvenMoney)
                        {
							yield return InGameVfxManager.ShowEvenMoneyNotification(amount, position);
                        }
                        if (delay > 0)
                        {
							yield return new WaitForSeconds(delay);
                        }
                        if (clearBet)
                        {
                            fan.bet = 0;
                        }
                    }
                    // The bankroll label is updated once per player after all of that player's
                    // hands are shown.
                    GetPlayerProfile(playerId).UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[playerId].bankroll), true);       
                }
			}
            yield return new WaitForSeconds(0.5f);
            
        }
    }
    
    /// <summary>
    /// End of betting has no visuals; the short pause only spaces it from the next move.
    /// </summary>
    private IEnumerator ApplyEndBetsMove(EndBetsMove move) {
        yield return new WaitForSeconds(0.1f);
        SignalMoveComplete(move);
    }
    
    /// <summary>
    /// After the dealer's card check, marks eliminated players; if the round ended here it reveals
    /// the dealer, settles, clears the table and moves to the next round.
    /// </summary>
    private IEnumerator ApplyEndInsuranceMove(EndInsuranceMove move) {
        
        // Player 0's first fan is checked before any elimination or result is shown.
        yield return GetPlayerHands(0).ShowCardCheck(0);
        
        // Notifications for all eliminated players go out first, then each seat is marked
        // eliminated with a half-second pause between seats.
        if (move.eliminatedPlayerIds != null) {
            move.eliminatedPlayerIds.each(playerId => {
                PlayerEliminatedNotification.Post(this, playerId, gameBoard);
            });
        
            for (int i = 0; i < move.eliminatedPlayerIds.Length; i++) {
                int playerId = move.eliminatedPlayerIds[i];
                GetPlayerProfile(playerId).isEliminated = true;
                yield return new WaitForSeconds(0.5f);
            }
        }
        if (move.isRoundOver) {
            var dealerHand = GetPlayerHands(0).hands[0];
            // On a round that ends here, the dealer's second card is flipped and its count is set
            // to the fixed text 21 instead of the board's count string.
            dealerHand.cards[1].Flip();
            yield return new WaitForSeconds(0.5f);
            dealerHand.UpdateCount("21");
            yield return ApplyHandResults(move, move.handResults);
            
            // Clears every player's cards after the results, before any elimination dialog or
            // round start notice.
            for (int i = 0; i < gameBoard.players.Length; i++)
            {
                GetPlayerHands(i).Clear();
            }

            if (move.eliminatedPlayerIds != null && move.eliminatedPlayerIds.Length > 0)
            {
				bool interactivePlayerEliminated = false;
				for (int i = 0; i < move.eliminatedPlayerIds.Length; i++) 
				{
					int playerId = move.eliminatedPlayerIds [i];
					if (gameBoard.players [playerId].playerType == PlayerType.Interactive) 
					{
						interactivePlayerEliminated = true;
						break;
					}
				}               
                // A local player ranked below second whose interactive seat was eliminated gets
                // the level-up check and the elimination dialog; the view stops receiving moves
                // only when the player leaves for the lobby, so Watch follows the table.
                // SignalMoveComplete still runs afterwards.
                if (interactivePlayerEliminated && gameBoard.myPlayer.rank > 2)
                {
                    yield return StartCoroutine(AttemptLevelUp());
                    PlayerEliminatedDialog.Show(false, (result) => 
                    {
                        if (result == PlayerEliminatedDialog.Result.Lobby)
                        {
                            gameBoard.OnMoveApplied -= ApplyMove;
                            AppController.ExitGame();
                        }
                    });
					yield return new WaitForSeconds (0.5f);
                }
                else if (!move.isGameOver)
                {
                    yield return ShowEliminationEffect();
                }
            }
            // Runs on every round that ends here, even after the elimination dialog;
            // HandleEndRound itself stops early if the game is over or the local player is out.
            yield return StartCoroutine(HandleEndRound());
        }
        else {
            // Insurance ended without ending the round, so only insurance results are shown and
            // the cards stay.
            yield return ApplyHandResults(move, move.handResults);
            
        }
        // Insurance chips are cleared for every seat but player 0 in both branches, before the
        // closing one-second pause.
        for (int i = 1; i < playerProfiles.Length; i++) {
            GetPlayerProfile(i).ClearInsurance();
        }
        yield return new WaitForSeconds(1.0f);
        SignalMoveComplete(move);
    }
    
    /// <summary>
    /// Settles the finished round, marks eliminations and ranks, shows any elimination or shuffle
    /// notices, then runs the round start sequence.
    /// </summary>
    private IEnumerator ApplyEndRoundMove(EndRoundMove move) {
        FMODUnity.RuntimeManager.PlayOneShot("event:/Music/Music_Sting_Start_Hand");
        // Posts CurrentRound - 1 as the finished round; a board on round 4 posts 3.
        NotificationManager.PostNotification(null, "GameController.RoundCompletedNotification", gameBoard.CurrentRound - 1);
        yield return ApplyHandResults(move, move.handResults);
        // Cards are cleared right after the results, so the elimination effects play over an empty
        // table.
        for (int i = 0; i < playerHandControllers.Length; i++) {
            GetPlayerHands(i).Clear();
        }
        
        if (move.eliminatedPlayerIds != null) {
            move.eliminatedPlayerIds.each((playerId) => {
                PlayerEliminatedNotification.Post(this, playerId, gameBoard);
            });
            for (int i = 0; i < move.eliminatedPlayerIds.Length; i++) {
                int playerId = move.eliminatedPlayerIds[i];
                GetPlayerProfile(playerId).isEliminated = true;
                yield return new WaitForSeconds(0.5f);
            }
        }
        // Ranks are updated after eliminations are marked and before the elimination checks that
        // read the local player's rank.
        UpdatePlayerRanks();
        yield return new WaitForSeconds(0.25f);
        
        if (move.eliminatedPlayerIds != null && move.eliminatedPlayerIds.Length > 0)
        {
			bool interactivePlayerEliminated = false;
			for (int i = 0; i < move.eliminatedPlayerIds.Length; i++) 
			{
				int playerId = move.eliminatedPlayerIds [i];
				if (gameBoard.players [playerId].playerType == PlayerType.Interactive) 
				{
					interactivePlayerEliminated = true;
					break;
				}
			}
            // Same rule as in ApplyEndInsuranceMove, but the dialog is told whether this was an
            // elimination round.
            if (interactivePlayerEliminated && gameBoard.myPlayer.rank > 2)
            {
                yield return StartCoroutine(AttemptLevelUp());
                PlayerEliminatedDialog.Show(move.isEliminationRound, (result) => 
                {
                    if (result == PlayerEliminatedDialog.Result.Lobby)
                    {
                        gameBoard.OnMoveApplied -= ApplyMove;
                        AppController.ExitGame();
                    }
                });
				yield return new WaitForSeconds(0.5f);
            }
            else if (!move.isGameOver)
            {
                yield return ShowEliminationEffect();
            }            
        }
        // An elimination round where nobody went out says so, unless the game has ended.
        if (move.eliminatedPlayerIds == null || move.eliminatedPlayerIds.Length == 0) {
            if (move.isEliminationRound && !move.isGameOver) {
                yield return InGameVfxManager.ShowNoEliminationNotification();
            }
        }

        // The shuffle notice shows before the next round's start notice and is skipped when the
        // game has ended.
        if (move.shuffle && !move.isGameOver) {
            yield return InGameVfxManager.ShowShuffleNotification();
        }
        yield return (StartCoroutine(HandleEndRound()));
    
        // A second clear after HandleEndRound removes anything placed while the round start
        // notices played.
        for (int i = 0; i < gameBoard.players.Length; i++) {
            GetPlayerHands(i).Clear();
        }
        
        SignalMoveComplete(move);
    }

    /// <summary>
    /// Opens the next round's visuals: updates the round label and shows the final, elimination or
    /// normal round start notice.
    /// </summary>
    private IEnumerator HandleEndRound()
    {
        // Once the game is over, or the local player is out, the board timer is stopped and no
        // round start is shown.
        if (gameBoard.isGameOver || (gameBoard.myPlayerId >= 0 && gameBoard.myPlayer.isEliminated))
        {
            gameBoard.timerEnabled = false;
            yield break;
        }
        
        UpdateCurrentRound ();
        
        // An elimination round shows the final round notice if it is also the last round, else the
        // elimination notice; both then post the elimination notification.
        if (gameBoard.IsEliminationRound)
        {
            if (gameBoard.IsFinalRound)
            {
                yield return InGameVfxManager.ShowFinalRoundStartNotification(gameBoard.CurrentRound);
            }
            else
            {
                yield return InGameVfxManager.ShowEliminationRoundStartNotification(gameBoard.CurrentRound);
            }
            NotificationManager.PostNotification("GameController.EliminationRoundNotification");
            if (FTUEController.WaitToProceedAtEliminationRoundStart)
            {
                gameBoard.timerEnabled = false;
                yield return new WaitForNotification("FTUEController.ReadyToProceedNotification");
                gameBoard.timerEnabled = true;
            }
        }
        else if (!gameBoard.IsFinalRound)
        {
            // A final round that is not an elimination round shows no start notice.
            yield return InGameVfxManager.ShowRoundStartNotification(gameBoard.CurrentRound);
        }
    }
    
    /// <summary>
    /// Reveals one card already in a fan, copying the move's rank and suit onto the shown card
    /// before flipping it.
    /// </summary>
    private IEnumerator ApplyFlipCardMove(FlipCardMove move) {
        var hand = GetPlayerHands(move.playerId).hands[move.handId];
        var cc = hand.ControllerForCard(move.card);
        if (gameBoard.isDealerTurn)
        {
            FMODUnity.RuntimeManager.PlayOneShotAttached("event:/InGame/Game_Dealer_Hand_Reveal", cc.gameObject);
        }
        // The card is set FaceDown and given its real rank and suit, so Flip shows the move's
        // card.
        cc.Card.state = CardState.FaceDown;
        cc.Card.rank = move.card.rank;
        cc.Card.suit = move.card.suit;
        cc.BringToFront();
        cc.Flip();
        yield return new WaitForSeconds(0.5f);
        hand.UpdateCount(gameBoard.currentPlayer.hands[0].countDisplayString);
        // A dealer blackjack is always announced at seat 0's first fan, whichever hand was
        // flipped.
        if (move.isBlackjack) {
            var position = GetPlayerHands(0).hands[0].transform.position;
            yield return InGameVfxManager.ShowDealerBlackjack(position);
        }
        SignalMoveComplete(move);
    }

    /// <summary>
    /// Adds the hit card to the target hand, updates its count, then shows the local total and any
    /// result the hit produced.
    /// </summary>
    private IEnumerator ApplyHitMove(HitMove move) {
        var profile = GetPlayerProfile(move);
        // The hit notice is not awaited, so it plays alongside the card animation.
        if (move.playerId == gameBoard.dealer.playerId)
        {
            InGameVfxManager.ShowDealerHit(profile.transform.position);
        }
        else
        {
            InGameVfxManager.ShowHitNotification(profile.transform.position);
        }
        var dest = GetPlayerHands(move.playerId).hands[move.handId];
        var cc = CardFactory.controllerForCard(move.card);
        cc.transform.parent = cardContainer;
        cc.transform.position = referencePositions.dealLocation.position;
        cc.transform.localRotation = referencePositions.dealLocation.localRotation;
        cc.localScale = referencePositions.dealLocation.localScale;
        // The card slides from the deal location over 0.5 s; the count is updated after 0.25 s,
        // before it arrives.
        dest.AddInPlace(cc, 0.5f);
        yield return new WaitForSeconds(0.25f);
        dest.UpdateCount(gameBoard.players[move.playerId].hands[move.handId].countDisplayString);
        FMODUnity.RuntimeManager.PlayOneShotAttached("event:/InGame/Game_Card_Move", cc.gameObject);
        yield return new WaitForSeconds(1f);
        // ShowPlayerHandCounts only shows the total when the hit is the local player's.
        yield return ShowPlayerHandCounts(move);
        // handResult is set only when the hit settled the hand, for example a bust; it is passed
        // as a one-item params array.
        if (move.handResult != null)
        {
            yield return ApplyHandResults(move, move.handResult);
        }
        SignalMoveComplete(move);
    }
    
    /// <summary>
    /// Shows whether the player passed on insurance or bought it; the seat's insurance and bankroll
    /// labels change only for a positive amount.
    /// </summary>
    private IEnumerator ApplyInsuranceMove(InsuranceMove move) {
        var profile = GetPlayerProfile(move);
        if (move.amount == 0)
        {
            yield return InGameVfxManager.ShowInsurancePassNotification(profile.transform.position);
        }
        else
        {
            yield return InGameVfxManager.ShowInsurancePaidNotification(profile.transform.position, GetMultipliedValue(move.amount));
        }
        if (move.amount > 0)
        {
            profile.SetInsurance(GetMultipliedValue(move.amount));
            profile.UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[move.playerId].bankroll), true);
        }
        SignalMoveComplete(move);
    }
    
    /// <summary>
    /// Shows the doubled stake and new bankroll at once, then after half a second adds the single
    /// extra card and plays any result.
    /// </summary>
    private IEnumerator ApplyDoubleMove(DoubleMove move) {
        var profile = GetPlayerProfile (move);
        var dest = GetPlayerHands (move.playerId).hands [move.handId];
        InGameVfxManager.ShowDoubleNotification(profile.transform.position);
        // The bet shown is the board's current bet for that hand, which already includes the
        // double.
        dest.bet = GetMultipliedValue(gameBoard.players[move.playerId].hands[move.handId].currentBet);
        profile.UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[move.playerId].bankroll), true);

        yield return new WaitForSeconds (0.5f);
        var cc = CardFactory.controllerForCard (move.card);
        cc.transform.parent = cardContainer;
        cc.transform.position = referencePositions.dealLocation.position;
        cc.transform.localRotation = referencePositions.dealLocation.localRotation;
        
        cc.localScale = referencePositions.dealLocation.localScale;
        
        dest.AddInPlace (cc, 0.5f);
        FMODUnity.RuntimeManager.PlayOneShotAttached("event:/InGame/Game_Card_Move", cc.gameObject);
        yield return new WaitForSeconds (1.0f);
        if (move.handResult != null)
        {
            yield return ApplyHandResults(move, move.handResult);        
        }
        SignalMoveComplete(move);
    }

    /// <summary>
    /// Announces the stand, dealer or player, then shows the hand's numeric total.
    /// </summary>
    private IEnumerator ApplyStandMove(StandMove move) {
        var profile = GetPlayerProfile(move);
        var hand = gameBoard.players[move.playerId].hands[move.handId];
        var fan = GetPlayerHands(move.playerId).hands[move.handId];
        if (move.playerId == gameBoard.dealer.playerId)
        {
            yield return InGameVfxManager.ShowDealerStand(profile.transform.position);
        }
        else
        {
            yield return InGameVfxManager.ShowStandNotification(profile.transform.position);
        }
        
        // Uses the numeric count here, not the display string the other moves use.
        fan.UpdateCount(hand.count.ToString());
        yield return new WaitForSeconds(1f);
        SignalMoveComplete(move);
    }

    /// <summary>
    /// Splits one fan into two, deals one new card to each, then refreshes every count, shows the
    /// local totals and any results.
    /// </summary>
    private IEnumerator ApplySplitMove(SplitMove move) {
        var profile = GetPlayerProfile(move);
        InGameVfxManager.ShowSplitNotification(profile.transform.position);
        yield return new WaitForSeconds(0.3f);
        var controller = GetPlayerHands(move.playerId);
        var oldHand = controller.hands[move.handId];
        // Split returns the new fan; oldHand still refers to the original fan at move.handId.
        var newHand = controller.Split(move.handId);
        // No hand is highlighted while the new cards arrive; SignalMoveComplete restores the
        // active hand from the board.
        controller.activeHandId = -1;
        var cc = CardFactory.controllerForCard(move.oldHandCard);
        cc.transform.parent = cardContainer;
        cc.transform.position = referencePositions.dealLocation.position;
        cc.transform.localRotation = referencePositions.dealLocation.localRotation;
        
        cc.localScale = referencePositions.dealLocation.localScale;
        
        oldHand.AddInPlace(cc, 0.5f);
        yield return new WaitForSeconds(0.5f);
        cc = CardFactory.controllerForCard(move.newHandCard);
        cc.transform.parent = cardContainer;
        cc.transform.position = referencePositions.dealLocation.position;
        cc.transform.localRotation = referencePositions.dealLocation.localRotation;
        
        cc.localScale = referencePositions.dealLocation.localScale;
        
        newHand.AddInPlace(cc, 0.5f);
        yield return new WaitForSeconds(0.5f);
        // Counts for every non-eliminated player's hands are refreshed, since the split changes
        // how many hands this player has.
        for (int i = 0; i < gameBoard.players.Length; i++)
        {
            var player = gameBoard.players[i];
            if (player.playerState == PlayerState.Eliminated)
            {
                continue;
            }
            for (var j = 0; j < player.hands.Count; j++)
            {
                GetPlayerHands(i).hands[j].UpdateCount(player.hands[j].countDisplayString);
            }
        }
        yield return new WaitForSeconds(1f);
        yield return ShowPlayerHandCounts(move);
        yield return ApplyHandResults(move, move.handResults);
        profile.UpdateMoneyLabel(GetMultipliedValue(gameBoard.players[move.playerId].bankroll), true);
        SignalMoveComplete(move);
    }
    
    /// <summary>
    /// Hides the settings objects, runs the level-up check, then shows the game over dialog and
    /// waits until it reports done.
    /// </summary>
    private IEnumerator ApplyGameOverMove (GameOverMove move) {
        GameOverNotification.Post(this, gameBoard);
        SettingsObjects.SetActive(false);
        
        Debug.Log("Apply game over move: attempt level up");
        yield return StartCoroutine(AttemptLevelUp());

        // Set by the dialog callback; the loop below checks it once per frame.
        bool done = false;
        NotificationManager.PostNotification("GameController.GameOverNotification");
        GameOverDialog.Show(this, () => {
            done = true;
        });

        Debug.Log("Apply game over move: waut for game over dialog");
        while (!done)
        {
            yield return null;
        }

        SignalMoveComplete(move);
    }

    /// <summary>
    /// Gets the last reward's XP in remote games and shows the level-up dialog if that XP covers
    /// what the next level still needs.
    /// </summary>
    private IEnumerator AttemptLevelUp()
    {
        bool done = false;
        CatalogItem item = null;
        // Only remote games fetch a reward; the loop waits frame by frame until the catalog
        // callback sets done.
        if (GameBoardManager.activeGameType == GameType.PlayRemote)
        {
            ClientController.GetLastReward((id) => {
                PlayFabManager.GetCatalogItem("Buyins", id, (catalogItem) => {
                    done = true;
                    item = catalogItem;
                });
            });
            Debug.Log("AttemptLevelUp waiting for reward");
            while(!done)
            {
                yield return null;
            }
        }

        // Stays 0 when there is no item or the bundle has no XP currency, so the dialog then shows
        // only if no XP remains to the next level.
        int xp = 0;
        if (item != null && item.Bundle.BundledVirtualCurrencies.ContainsKey("XP"))
        {
            xp = (int)item.Bundle.BundledVirtualCurrencies["XP"];
        }
        
        // For example, 120 XP remaining and a reward of 150 XP shows the dialog; 200 XP remaining
        // does not.
        if (ProgressionManager.RemainingNextLevelXP <= xp)
        {
            Rewards rewards = ProgressionManager.LevelUpRewards;

            Debug.Log("AttemptLevelUp waiting for level up dialog");
            yield return LevelUpDialog.Show(ProgressionManager.Level, (int)rewards.SC);
        }
    }

    /// <summary>
    /// Ends every move coroutine: it restores the active hand and current player from the board,
    /// then marks the view ready and passes the move on.
    /// </summary>
    void SignalMoveComplete(Move move) {
        UpdateActiveHand();
        UpdateCurrentPlayer();
        // Only a hit by the local player posts this notification.
        if (move.type == MoveType.Hit && gameBoard.myPlayerId == move.playerId) {
            NotificationManager.PostNotification ("GameController.HitMoveApplied");
        }
        moveBeingApplied = null;
        // Set before the handler runs, so a handler that checks ReadyForMove sees it true.
        ReadyForMove = true;
        if (moveCompletionHandler != null) {
            // The handler is cleared before it is called, so a handler that calls ApplyMove again
            // with a new handler does not have it erased.
            var handler = moveCompletionHandler;
            moveCompletionHandler = null;
            handler(move);
        }
    }
}
