/*
 * Checks level-ups paid for with XP, the leagues and buy-ins they unlock, and the mastery table,
 * after a boot to the main menu.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.SceneManagement;
using Xunit;

public class ProgressionTests : GameTest
{
    static void BootToMainMenu()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu");
    }

    // XP comes with a game's reward from the game server, which is not rebuilt: the title grants it here.
    static void EarnXP(int amount)
    {
        bool done = false;
        // After the grant the game's currency cache is synced, so ProgressionManager sees the XP;
        // an error also ends the wait.
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = "XP", Amount = amount },
            r => PlayFabManager.SyncCurrency(s => done = true), e => done = true);
        RunUntil(() => done);
    }

    static Rewards LevelUp(out string error)
    {
        bool done = false;
        Rewards rewards = null;
        string answer = null;
        // The callback answers a reward or an error message, which are copied out once done is
        // set.
        ProgressionManager.LevelUp((r, e) => { rewards = r; answer = e; done = true; });
        RunUntil(() => done);
        error = answer;
        return rewards;
    }

    static string[] UnlockedBuyinIds()
    {
        return Array.ConvertAll(ProgressionManager.UnlockedBuyins, b => b.id);
    }

    [Fact]
    public void XpBuysLevelsThatUnlockTheNextLeagueAndBuyin()
    {
        BootToMainMenu();
        string error;
        Assert.Equal(1, ProgressionManager.Level);
        Assert.Equal(new[] { "buyin-1-1" }, UnlockedBuyinIds());
        Assert.False(ProgressionManager.IsBuyinUnlocked(LeagueManager.GetBuyin("buyin-2-1")));
        // At level 1 with no XP, leveling up fails with "Not enough XP" and no reward.
        Assert.Null(LevelUp(out error));
        Assert.Equal("Not enough XP", error);

        EarnXP(400);
        Assert.True(ProgressionManager.IsReadyToLevelUp);
        // Of the 400 XP, level 2 takes 100 and leaves 300, and it pays 250 SC.
        Assert.Equal(250u, LevelUp(out error).SC);
        Assert.Null(error);
        Assert.Equal(2, ProgressionManager.Level);
        Assert.Equal(300, ProgressionManager.XP);
        Assert.Equal(new[] { "buyin-1-1" }, UnlockedBuyinIds());

        // The remaining 300 XP buy level 3 exactly, which pays 500 SC and unlocks buyin-2-1 in
        // league-2.
        Rewards rewards = LevelUp(out error);
        Assert.Null(error);
        Assert.Equal("buyin-2-1", rewards.buyin);
        Assert.Equal(3, ProgressionManager.Level);
        Assert.Equal(0, ProgressionManager.XP);
        // 2000 + 250 + 500 = 2750.
        Assert.Equal(2000 + 250 + 500, PlayFabManager.GetCurrencyBalance("SC"));
        Assert.Equal(new[] { "league-1", "league-2" }, ProgressionManager.UnlockedLeagues);
        Assert.Equal(new[] { "buyin-1-1", "buyin-2-1" }, UnlockedBuyinIds());
        Assert.Equal("buyin-2-1", ProgressionManager.HighestAffordableBuyin);
        Assert.False(ProgressionManager.IsReadyToLevelUp);
    }

    [Fact]
    public void MasteryRingTableLoadsAfterLogin()
    {
        BootToMainMenu();
        Assert.Equal(0, MasteryManager.GetMasteryPoints("AtlanticCity"));
        Assert.Equal(0, MasteryManager.GetMasteryLevel("AtlanticCity"));
        // A new player has no points in AtlanticCity; the next level needs 3 points and pays 1000
        // coins.
        Assert.Equal(3, MasteryManager.GetNextMasteryLevelPoints("AtlanticCity"));
        Assert.Equal(1000, MasteryManager.GetNextMasteryLevelCoinReward("AtlanticCity"));
    }
}
