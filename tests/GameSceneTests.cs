using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// Whole games through GameScene (see GameScene.cs): the local player's taps go to the control
// handlers the scene's buttons call, the computer seats and the dealer play through AIController.
public class GameSceneTests : GameTest
{
    static void BootToMainMenu()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
    }

    internal static bool GameOver()
    {
        return Object.FindObjectOfType<GameOverDialog>() != null;
    }

    // The local player answers each control the game turns on, one tap every third of a second,
    // until done: it stakes a chip, then submits; takes insurance; watches after an elimination;
    // plays its hand with play. As a person, it taps a control that showed a frame before, not one
    // that turned on within the frame just run.
    internal static void Play(GameController game, int chip, Action<GameBoard> play, Func<bool> done)
    {
        var bar = (PlayerBar)GameScene.Get(game, "playerBar");
        for (int frame = 1; frame < 20000 && !done(); frame++)
        {
            PlayerBarState shown = bar.state;
            GameScene.Frame();
            if (frame % 10 != 0 || bar.state != shown) continue;
            InsuranceDialog insurance = Object.FindObjectOfType<InsuranceDialog>();
            PlayerEliminatedDialog eliminated = Object.FindObjectOfType<PlayerEliminatedDialog>();
            if (insurance != null) insurance.Accept();
            else if (eliminated != null) eliminated.Dismiss();
            else if (bar.state == PlayerBarState.Betting && !bar.enableSubmitBet) game.TryBet(chip);
            else if (bar.state == PlayerBarState.Betting) game.SubmitBet();
            else if (bar.state == PlayerBarState.Action) play(GameBoardManager.gameBoard);
        }
    }

    // Splits pairs, doubles 11, hits below 17.
    internal static void PlayBasic(GameController game, GameBoard board)
    {
        int count = board.myPlayer.hands[board.currentHandIndex].count;
        if (board.CanSplit()) game.Split();
        else if (count == 11 && board.CanDouble()) game.Double();
        else if (count < 17) game.Hit();
        else game.Stand();
    }

    // The game over dialog's continue button.
    internal static void ContinueToTheMainMenu()
    {
        GameOverDialog dialog = Object.FindObjectOfType<GameOverDialog>();
        Assert.NotNull(dialog);
        EngineLoop.Frame(1f / 30);   // a person taps the dialog once it shows
        dialog.ExitGame();
        GameScene.RunUntil(() => AppController.State == AppController.ApplicationState.MainMenu && SceneManager.GetActiveScene().name == "MainMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PracticeGameFromTheMenuPlaysToTheGameOverAndBack()
    {
        BootToMainMenu();
        // Title data's practice buy-in shows amounts five times over.
        PlayFabManager.TitleData.configuration.settings.practiceGame.buyin.multiplier = 5;
        AppController.StartPracticeGame();
        GameBoard board = GameBoardManager.gameBoard;
        // Round 1: dealer ace over 7, seat 1 20, the player 8/8, seat 3 19; then the split and hit cards.
        board.cardDeck = new DeckCollection("AS,10H,8C,10D,7C,QH,8D,9D,3H,2S,KD,9C");
        GameController game = GameScene.Load();
        var view = (GameViewController)GameScene.Get(game, "gameView");

        // Nothing staked yet: the bet is refused and the turn stays.
        GameScene.RunUntil(() => ((PlayerBar)GameScene.Get(game, "playerBar")).state == PlayerBarState.Betting);
        Assert.False(game.SubmitBet());
        Assert.Equal(GameBoardState.Bet, board.state);

        // A chip button whose label and controller the scene leaves unset: Start finds them.
        string exception = null;
        Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Exception) exception = message; };
        Application.logMessageReceived += onLog;
        var chip = new GameObject("Chip", typeof(Button), typeof(Image));
        new GameObject("Label", typeof(TextMeshProUGUI)).transform.SetParent(chip.transform);
        chip.AddComponent<BetButton>();
        GameScene.Frame();
        Application.logMessageReceived -= onLog;
        Assert.Null(exception);
        Assert.Equal("50", chip.GetComponentInChildren<TextMeshProUGUI>().text);

        // The stake, each seat's bet and the doubled split hand's 20 show multiplied, as bankrolls do.
        game.TryBet(10);
        Assert.Equal(50, view.GetPlayerHands(2).hands[0].bet);
        Play(game, 10, b => PlayBasic(game, b), () => board.state != GameBoardState.Bet);
        for (int seat = 1; seat < 4; seat++)
            Assert.Equal(5 * board.players[seat].hands[0].currentBet, view.GetPlayerHands(seat).hands[0].bet);

        Play(game, 10, b =>
        {
            if (b.currentHandIndex == 1) Assert.Equal(100, view.GetPlayerHands(2).hands[0].bet);
            PlayBasic(game, b);
        }, () => board.completedRounds.Count == 1);
        // Insurance 5 lost; the split 8s, one doubled to 21 (bet 20) and one hit to 19, beat 18.
        Assert.Equal(1025, board.myPlayer.bankroll);

        Play(game, 10, b => PlayBasic(game, b), GameOver);
        Assert.Equal(GameBoardState.Finished, board.state);
        ContinueToTheMainMenu();
        Assert.Null(GameBoardManager.gameBoard);
    }

    [Fact]
    public void TutorialRunsFromTheFirstStartToTheMainMenu()
    {
        Program.Boot();
        GameController game = GameScene.Load();
        FTUEController ftue = GameScene.Create<FTUEController>();
        // The tutorial's dialogs, tapped through: after the dealer busts and at the elimination round.
        ((FTUEController.FTUETriggerEvent)GameScene.Get(ftue, "onDealerBust")).AddListener(ftue.DealerBustFinished);
        ((FTUEController.FTUETriggerEvent)GameScene.Get(ftue, "onEliminationRound")).AddListener(ftue.EliminationRoundStarted);
        GameScene.RunUntil(() => false, 2);
        ftue.IntroComplete();

        // As the tutorial asks: hit once in the first round, otherwise stand.
        bool hit = false;
        Play(game, 100, board =>
        {
            if (hit) game.Stand();
            else { hit = true; game.Hit(); }
        }, GameOver);
        GameOverDialog dialog = Object.FindObjectOfType<GameOverDialog>();

        GameBoard board = GameBoardManager.gameBoard;
        Assert.IsType<FirstGameBoard>(board);
        Assert.Equal(3, board.completedRounds.Count);
        Assert.True(board.players.Single(p => p.playerId == 1).isEliminated);
        Assert.False(board.myPlayer.isEliminated);
        GameScene.RunUntil(() => (bool)GameScene.Get(dialog, "continueActive"));
        dialog.Dismiss();
        GameScene.RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        Assert.True(LocalUserSettings.HasRunFTUE);
        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
    }

    [Fact]
    public void DebugGameWithTheDealersBlackjackPaysEvenMoneyAndEndsOnTheLastRound()
    {
        BootToMainMenu();
        AppController.PlayGameType(GameType.InsuranceDealer21);
        GameBoard board = GameBoardManager.gameBoard;
        // The player's blackjack against the rigged ace over a king, then 16s.
        board.players[2].deck = new DeckCollection("AH,KC,9C,7D,9D,7H,9H,7C,9S,7S,6C,6D");
        GameController game = GameScene.Load();

        Play(game, 10, b => PlayBasic(game, b), () => board.completedRounds.Count == 1);
        // Bet 10 and even money 5: the hand pushes and the insurance pays 2:1, a net gain of the bet.
        Assert.Equal(1010, board.myPlayer.bankroll);
        Assert.Equal(0, board.myPlayer.insurance);

        // Every round ends on the dealer's blackjack; the last is round 6.
        Play(game, 10, b => PlayBasic(game, b), GameOver);
        Assert.Equal(6, board.completedRounds.Count);
        Assert.Equal(GameBoardState.Finished, board.state);
        ContinueToTheMainMenu();
    }

    [Fact]
    public void WatchAfterEliminationFollowsTheTableToTheGameOver()
    {
        BootToMainMenu();
        AppController.StartPracticeGame();
        GameBoard board = GameBoardManager.gameBoard;
        board.players[2].bankroll = 20;
        // Dealer 19, seat 1 20, the player 16, seat 3 18.
        board.cardDeck = new DeckCollection("10S,10H,10C,10D,9C,QH,6D,8D");
        GameController game = GameScene.Load();

        // The player stakes all on 16 and loses, is out below the minimum bet and chooses Watch.
        Play(game, 20, b => game.Stand(), GameOver);

        Assert.True(board.myPlayer.isEliminated);
        Assert.Equal(GameBoardState.Finished, board.state);
        ContinueToTheMainMenu();
    }

    [Fact]
    public void WatchGameHasNoSeatForThePlayerAndPlaysToTheGameOverAndBack()
    {
        BootToMainMenu();
        AppController.PlayGameType(GameType.Watch);
        GameScene.Load();
        GameScene.RunUntil(GameOver, 600);

        Assert.Equal(-1, GameBoardManager.gameBoard.myPlayerId);
        Assert.Equal(GameBoardState.Finished, GameBoardManager.gameBoard.state);
        ContinueToTheMainMenu();
    }
}
