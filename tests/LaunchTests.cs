using UnityEngine.SceneManagement;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void FirstStartLogsInAndGoesIntoTheTutorial()
    {
        Program.Boot();
        RunUntil(() => AppController.State == AppController.ApplicationState.FTUE);

        Assert.Equal(AppController.ApplicationState.FTUE, AppController.State);
        Assert.IsType<FirstGameBoard>(GameBoardManager.gameBoard);
        Assert.False(string.IsNullOrEmpty(PlayFabManager.PlayFabId));
    }

    [Fact]
    public void StartAfterTheTutorialReachesTheMainMenu()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");

        Assert.Equal(AppController.ApplicationState.MainMenu, AppController.State);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));
    }
}
