using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialBoardTests : GameTest
{
    [Fact]
    public void TutorialDealerBustsFirstAndThePlayerSurvivesTheLastRound()
    {
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "GameScene");
        GameBoard board = GameBoardManager.gameBoard;
        Assert.IsType<FirstGameBoard>(board);
        var ends = new List<EndRoundMove>();
        board.OnMoveApplied += move => { if (move is EndRoundMove) ends.Add((EndRoundMove)move); };

        // The scene's AIController plays the dealer and seats 1 and 3; the player follows
        // FTUEController's script: bet, hit once in round 1, otherwise stand.
        new GameObject("AI").AddComponent<AIController>();
        board.Begin();
        bool hit = false;
        for (int frame = 0; frame < 2000 && board.state != GameBoardState.Finished; frame++)
        {
            if (board.isPlayerturn && board.state == GameBoardState.Bet)
                board.ApplyMove(board.GetBetMove(100));
            else if (board.isPlayerturn && !hit)
            {
                hit = true;
                board.ApplyMove(board.GetHitMove());
                Assert.Equal(18, board.players[2].hands[0].count);
            }
            else if (board.isPlayerturn)
                board.ApplyMove(board.GetStandMove());
            EngineLoop.Frame(0.5f);
        }

        Assert.Equal(GameBoardState.Finished, board.state);
        Assert.Equal(3, ends.Count);
        Assert.True(ends[0].didDealerBust);
        Assert.True(ends[0].handResults.Single(r => r.playerId == 2).isWin);
        Assert.Equal(new[] { 1 }, ends[2].eliminatedPlayerIds);
        Assert.True(ends[2].isGameOver);
        Assert.False(board.myPlayer.isEliminated);
    }
}
