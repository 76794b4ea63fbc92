using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The game scenes are not written: their objects are created blank, as the start creates the boot
// scene's, and the test sets the seat arrays that the scene would fill. Without art no effect ever
// finishes (its animator enters no state), so the view stops at the first effect it awaits.
public class GameSceneTests : GameTest
{
    // The effect the view waits on: the only one in the scene, never finished.
    static VisualEffect AwaitedEffect()
    {
        VisualEffect effect = Assert.Single(Object.FindObjectsOfType<VisualEffect>());
        Assert.True(effect.wait.keepWaiting);
        return effect;
    }

    [Fact]
    public void PracticeGameFromTheMenuWaitsOnTheGameStartEffect()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
        AppController.StartPracticeGame();
        var view = (GameViewController)GameScene.Get(GameScene.Load(), "gameView");
        RunUntil(() => view.ReadyForMove, 10);

        // Load has laid out the table (one empty fan a seat) and shows the game start notice; the
        // board begins only after it.
        Assert.All(Enumerable.Range(0, 4), i => Assert.Single(view.GetPlayerHands(i).hands));
        Assert.Equal("gameStartEffectPrefab(Clone)", AwaitedEffect().gameObject.name);
        Assert.False(view.ReadyForMove);
        Assert.IsType<PracticeGameBoard>(GameBoardManager.gameBoard);
        Assert.Equal(GameBoardState.Initialized, GameBoardManager.gameBoard.state);
    }

    [Fact]
    public void TutorialWaitsForItsIntroThenOnTheRoundStartEffect()
    {
        Program.Boot();
        var view = (GameViewController)GameScene.Get(GameScene.Load(), "gameView");
        FTUEController ftue = GameScene.Create<FTUEController>();
        RunUntil(() => false, 2);
        Assert.Empty(Object.FindObjectsOfType<VisualEffect>());

        // The tutorial's intro ends; the first game skips the game start notice.
        ftue.IntroComplete();
        RunUntil(() => view.ReadyForMove, 10);

        var effect = Assert.IsType<RoundStartVisualEffect>(AwaitedEffect());
        Assert.Equal(1, effect.roundNumber);
        Assert.False(view.ReadyForMove);
        Assert.IsType<FirstGameBoard>(GameBoardManager.gameBoard);
        Assert.Equal(GameBoardState.Initialized, GameBoardManager.gameBoard.state);
    }
}
