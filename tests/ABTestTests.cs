/*
 * Exercises ABTestManager with A/B tests written into PlayFabManager.TitleData.abTests from JSON.
 * Before any are set it answers the title data defaults. Once they are set it draws a bucket,
 * keeps its index in PlayerPrefs under "abt:" plus the test name, and answers the same bucket
 * after a relaunch. A bucket in the player's PlayFab user data beats the device's, and clearing
 * that data falls back to the device's. The second test checks that a drip cohort naming no
 * existing drip still moves CurrencyDripManager from Available into Cooldown.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

public class ABTestTests : AppTest
{
    // Title data abTests as the server would send them (the shipped title data runs none).
    static void RunTests()
    {
        // The JSON uses single quotes, which Json.NET accepts. Each call replaces the whole
        // abTests array, so every call after a relaunch or reload sets the same two tests again.
        PlayFabManager.TitleData.abTests = JsonConvert.DeserializeObject<ABTest[]>(@"[
            { 'name': 'ftueAllowSkip', 'buckets': [ { 'name': 'hidden', 'value': false } ] },
            { 'name': 'ftueCharacter', 'newUsersOnly': true,
              'buckets': [ { 'name': 'a', 'value': 1 }, { 'name': 'b', 'value': 2 }, { 'name': 'c', 'value': 3 } ] } ]");
    }

    [Fact]
    public void ABucketIsDrawnOnceKeptAcrossLaunchesAndPlayFabsWins()
    {
        Launch();
        Assert.True(ABTestManager.FTUEAllowSkipButton());   // title data defaults
        Assert.Equal(0, ABTestManager.FTUEUseAlternateCharacter());
        Assert.Equal("levels", ABTestManager.GetUnlockTableIdentifier());

        RunTests();
        Assert.False(ABTestManager.FTUEAllowSkipButton());
        int character = ABTestManager.FTUEUseAlternateCharacter();
        // Bucket values run 1, 2, 3 in order, so a saved index of 0 answers 1 and a saved index of
        // 2 answers 3.
        Assert.Equal(PlayerPrefs.GetInt("abt:ftueCharacter") + 1, character);

        Relaunch();
        RunTests();
        Assert.Equal(character, ABTestManager.FTUEUseAlternateCharacter());
        // Once the saved bucket is deleted, the relaunched player is not new, so the newUsersOnly
        // test draws nothing and the default 0 comes back.
        PlayerPrefs.DeleteKey("abt:ftueCharacter");
        Assert.Equal(0, ABTestManager.FTUEUseAlternateCharacter());   // new users only

        // The server-side record names bucket 2 with the string value '3', and it is answered as
        // the int 3 whatever the device had saved.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> {
            { "abTests", "{ 'ftueCharacter': { 'bucket': 2, 'cohort': 'c', 'value': '3' } }" } } }, null, null);
        ReloadPlayer();
        RunTests();
        Assert.Equal(3, ABTestManager.FTUEUseAlternateCharacter());

        // Tests that PlayFab cleared leave only the device's bucket, here none.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = new Dictionary<string, string> { { "abTests", "null" } } }, null, null);
        ReloadPlayer();
        RunTests();
        Assert.Equal(0, ABTestManager.FTUEUseAlternateCharacter());
    }

    [Fact]
    public void ADripCohortWithNoDripItemStillUpdatesTheDripState()
    {
        Launch();
        RunUntil(() => CurrencyDripManager.CurrentState == CurrencyDripManager.State.Available);
        PlayFabManager.TitleData.abTests = JsonConvert.DeserializeObject<ABTest[]>(
            "[ { 'name': 'currencyDripTable', 'buckets': [ { 'name': 'none', 'value': 'no-such-cohort' } ] } ]");

        // The cohort matches no drip item and the callback ignores its rewards, so only the state
        // change is under test.
        CurrencyDripManager.Collect(rewards => { });
        RunUntil(() => CurrencyDripManager.CurrentState != CurrencyDripManager.State.Available, 5);
        Assert.Equal(CurrencyDripManager.State.Cooldown, CurrencyDripManager.CurrentState);
    }
}
