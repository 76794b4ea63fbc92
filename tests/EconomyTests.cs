/*
 * Drives the game's economy end to end after a boot to the main menu, where the player starts with
 * 2000 SC: buy-ins, the currency drip, the first-time reward, real-money purchases, the soft store
 * and special offers. Each test subscribes to PlayFab's global error event for its lifetime and
 * may turn on UnityPurchasing's static test flags, which Dispose turns off again, so every test
 * starts with unpaid purchases and a store that starts. Calls that answer through a callback go
 * through Wait, which runs engine frames until the answer lands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Events;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class EconomyTests : GameTest, IDisposable
{
    /// <summary>
    /// Holds one "request type: message" entry for each PlayFab error seen while this test ran; the
    /// bought-offer test asserts it stays empty.
    /// </summary>
    readonly List<string> playFabErrors = new List<string>();

    public EconomyTests()
    {
        PlayFabEvents.Init().OnGlobalErrorEvent += OnPlayFabError;
    }

    public void Dispose()
    {
        PlayFabEvents.Init().OnGlobalErrorEvent -= OnPlayFabError;
        // Both flags are static, so leaving them set would change every test that runs afterwards.
        UnityPurchasing.TestPurchasesSucceed = false;
        UnityPurchasing.TestInitializeFails = false;
    }

    void OnPlayFabError(PlayFab.SharedModels.PlayFabRequestCommon request, PlayFabError error)
    {
        playFabErrors.Add(request.GetType().Name + ": " + error.ErrorMessage);
    }

    static void BootToMainMenu()
    {
        LocalUserSettings.HasRunFTUE = true;
        Program.Boot();
        // Waits for StoreManager.IsReady as well, so store tests begin with a store that has
        // finished starting, whether or not it succeeded.
        RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu" && StoreManager.IsReady);
    }

    /// <summary>
    /// Hands call a callback that stores its answer, then runs frames until the answer is set or
    /// the seconds run out. A null return means either no answer in time or a null answer; the two
    /// can't be told apart, which is why the reward test keeps a separate flag.
    /// </summary>
    static T Wait<T>(Action<Action<T>> call, float seconds = 30f) where T : class
    {
        T answer = null;
        call(a => answer = a);
        RunUntil(() => answer != null, seconds);
        return answer;
    }

    /// <summary>
    /// Looks up private instance fields only; answers null when the type has no such field.
    /// </summary>
    static FieldInfo Field(object owner, string name)
    {
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
    }

    // The balance the next start finds in what PlayFabDataStore saved.
    static int BalanceAfterRestart(string currency)
    {
        // One frame gives the data store its turn to save before ForgetProcess clears the game's
        // static caches, so the balance comes back from what was saved.
        EngineLoop.Frame(1f / 30);
        ForgetProcess();
        return PlayFabManager.GetCurrencyBalance(currency);
    }

    [Fact]
    public void BuyinIsBoughtWithSoftCurrencyAndRefusedWhenShort()
    {
        BootToMainMenu();
        Assert.Null(LeagueManager.GetBuyin("no-such-buyin"));
        Assert.False(LeagueManager.CanAffordBuyin("no-such-buyin"));
        // buyin-1-1 costs 500 of the starting 2000 SC, as the balance below shows.
        Assert.True(LeagueManager.CanAffordBuyin("buyin-1-1"));

        PurchaseResult bought = Wait<PurchaseResult>(h => PurchaseManager.Purchase("Buyins", "default", "buyin-1-1", "MainMenu", "Panel", h));
        Assert.True(bought.isSuccess);
        // 2000 - 500 = 1500.
        Assert.Equal(1500, PlayFabManager.GetCurrencyBalance("SC"));
        Assert.True(PlayFabManager.IsPurchased("buyin-1-1"));

        // With 1500 left, buyin-2-1 is out of reach, and the purchase is refused with
        // InsuffientFunds rather than charged.
        Assert.False(LeagueManager.CanAffordBuyin("buyin-2-1"));
        PurchaseResult refused = Wait<PurchaseResult>(h => PurchaseManager.Purchase("Buyins", "default", "buyin-2-1", "MainMenu", "Panel", h));
        Assert.True(refused.isError);
        Assert.Equal(PurchaseResult.Error.InsuffientFunds, refused.ErrorType);
        Assert.Equal(1500, PlayFabManager.GetCurrencyBalance("SC"));
        Assert.Equal(1500, BalanceAfterRestart("SC"));
    }

    [Fact]
    public void CurrencyDripPaysOnceThenWaitsForItsCooldown()
    {
        BootToMainMenu();
        // The drip reports Unknown until its state has loaded, so the test waits for a real state
        // before reading it.
        RunUntil(() => CurrencyDripManager.CurrentState != CurrencyDripManager.State.Unknown);
        Assert.Equal(CurrencyDripManager.State.Available, CurrencyDripManager.CurrentState);

        Assert.Equal(100u, Wait<Rewards>(CurrencyDripManager.Collect).SC);
        // Collect answers before the balance is synced, so the test waits for 2000 + 100 = 2100.
        RunUntil(() => PlayFabManager.GetCurrencyBalance("SC") == 2100);
        Assert.Equal(2100, PlayFabManager.GetCurrencyBalance("SC"));
        Assert.NotEqual(CurrencyDripManager.State.Available, CurrencyDripManager.CurrentState);
        // After a collect the drip stays on cooldown for more than three hours.
        Assert.True(CurrencyDripManager.TimeToAvailable > TimeSpan.FromHours(3));

        // A second collect during the cooldown yields no reward; two seconds are enough to wait
        // for it.
        Assert.Null(Wait<Rewards>(CurrencyDripManager.Collect, 2));
        Assert.Equal(2100, PlayFabManager.GetCurrencyBalance("SC"));
    }

    [Fact]
    public void RewardContainerIsOpenedOnce()
    {
        BootToMainMenu();
        // A new player has exactly one FTUE reward, the first-time gift.
        CollectableReward gift = Assert.Single(RewardManager.FtueRewards);
        // GetRewards only previews the container: the balance stays 2000 until Collect.
        Assert.Equal(1000u, Wait<Rewards>(gift.GetRewards).SC);

        Assert.Equal(1000u, Wait<Rewards>(gift.Collect).SC);
        // 2000 + 1000 = 3000, and the collected gift leaves the FTUE list.
        Assert.Equal(3000, PlayFabManager.GetCurrencyBalance("SC"));
        Assert.Empty(RewardManager.FtueRewards);

        bool answered = false;
        Rewards again = null;
        // The flag is kept apart from the answer, because Wait could not tell a null answer from
        // no answer.
        gift.Collect(r => { again = r; answered = true; });
        RunUntil(() => answered);
        Assert.True(answered);
        Assert.Null(again);
        // The single grant survives a restart.
        Assert.Equal(3000, BalanceAfterRestart("SC"));
    }

    [Fact]
    public void RealMoneyPurchaseAnswersUnpaidUnlessPaid()
    {
        BootToMainMenu();
        var chips = new StoreItem { ItemId = "sc.small" };

        // With TestPurchasesSucceed off, the purchase is answered as cancelled, not as a failure,
        // and no chips are granted.
        PurchaseResult unpaid = Wait<PurchaseResult>(h => PurchaseManager.MakeRealMoneyPurchase("default", chips, "Store", "Debug", h));
        Assert.False(unpaid.isSuccess);
        Assert.True(unpaid.isCancelled);
        Assert.Equal(2000, PlayFabManager.GetCurrencyBalance("SC"));

        UnityPurchasing.TestPurchasesSucceed = true;
        PurchaseResult paid = Wait<PurchaseResult>(h => PurchaseManager.MakeRealMoneyPurchase("default", chips, "Store", "Debug", h));
        Assert.True(paid.isSuccess);
        // sc.small bundles 5000 SC; the balance follows after the sync: 2000 + 5000 = 7000.
        Assert.Equal(5000u, paid.bundleInfo.BundledVirtualCurrencies["SC"]);
        RunUntil(() => PlayFabManager.GetCurrencyBalance("SC") == 7000);
        Assert.Equal(7000, PlayFabManager.GetCurrencyBalance("SC"));

        // Google Play gives back its purchases by itself: a restore asked for is answered as failed.
        Assert.True(Wait<StorePurchaseResult>(StoreManager.sharedManager.restoreCompletedTransactions, 2).isError);
    }

    [Fact]
    public void AStoreThatFailsToStartIsReadyAndASecondSigninNeedsNoHandler()
    {
        // Store start-up is made to fail before boot, so IsReady must still turn true or
        // BootToMainMenu would wait for it in vain.
        UnityPurchasing.TestInitializeFails = true;
        BootToMainMenu();
        Assert.True(StoreManager.IsReady);
        Assert.False(StoreManager.IsStoreAvailable);

        var exceptions = new List<string>();
        // Collects only exceptions logged while the second sign-in runs; a second of frames gives
        // its callbacks time to arrive.
        Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += onLog;
        // Boot has already signed in once; this second Signin is the one the test watches.
        PlayFabManager.Signin();
        RunUntil(() => false, 1);
        Application.logMessageReceived -= onLog;
        Assert.Empty(exceptions);
    }

    [Fact]
    public void SoftStoreListsTheChipPacksAndAPaidClickAddsTheChips()
    {
        BootToMainMenu();
        // The dialog's prefab (not written) holds the soft store's page, which names its store, and
        // the item button's blank flag art.
        var prefab = Resources.Load<GameObject>("Prefabs/Dialogs/StoreDialog").GetComponent<StoreDialog>();
        // The page component is added to the prefab's soft-store object and pointed at the
        // softCurrency store through reflection, since these fields are private.
        var page = ((GameObject)Field(prefab, "softCurrencyStore").GetValue(prefab)).AddComponent<StorePage>();
        Field(page, "storeId").SetValue(page, "softCurrency");
        object button = Field(page, "itemButtonPrefab").GetValue(page);
        ((Stores.StoreItemButtonConfig)Field(button, "config").GetValue(button)).flagPrefabs = new[] { Resources.Load<StoreItemButtonFlag>("flag") };

        StoreDialog.Show(StoreType.Soft, StoreTrigger.Skyscraper);
        // Buttons appear only after the store's items load, hence a wait of up to five seconds.
        RunUntil(() => Object.FindObjectsOfType<StoreItemButton>().Length > 0, 5);
        StoreItemButton[] buttons = Object.FindObjectsOfType<StoreItemButton>();
        Assert.Equal(new[] { "sc.small", "sc.medium", "sc.large" }, buttons.Select(b => b.storeItem.ItemId));

        UnityPurchasing.TestPurchasesSucceed = true;
        // Clicking the first button, sc.small, buys it with real money: 2000 + 5000 = 7000.
        buttons[0].GetComponent<Button>().onClick.Invoke();
        RunUntil(() => PlayFabManager.GetCurrencyBalance("SC") == 7000, 5);
        Assert.Equal(7000, PlayFabManager.GetCurrencyBalance("SC"));
    }

    [Fact]
    public void GrantedOfferIsAnnouncedOnceShownAndExpires()
    {
        BootToMainMenu();
        var notifications = new List<object>();
        NotificationManager.AddObserver(SpecialOfferManager.OfferCreatedNotification, n => notifications.Add(n.data));
        NotificationManager.AddObserver(SpecialOfferManager.OfferExpiredNotification, n => notifications.Add("expired"));
        // GrantOffer answers an error string, null on success; null is mapped to "ok" because Wait
        // waits for a non-null answer.
        Assert.Equal("ok", Wait<string>(h => PlayFabManager.GrantOffer("offer.starter", e => h(e ?? "ok"))));
        // Three seconds of frames let SpecialOfferManager pick up the granted offer and announce
        // it.
        RunUntil(() => false, 3);

        ItemInstance offer = SpecialOfferManager.GetActiveOffer();
        Assert.Equal("offer.starter", offer.ItemId);
        // Exactly one creation notification came, and it carries the offer instance itself.
        Assert.Equal(new object[] { offer }, notifications.ToArray());
        // The offer's instance id is recorded among the known offers, so it is announced only
        // once.
        Assert.Contains(offer.ItemInstanceId, LocalUserSettings.knownOffers);

        SpecialOfferManager.Show(SpecialOfferTrigger.Debug);
        RunUntil(() => Object.FindObjectOfType<SpecialOfferDialog>() != null);
        Assert.NotNull(Object.FindObjectOfType<SpecialOfferDialog>());

        // Backdating the expiration makes the manager expire the offer on a later frame, which
        // posts the expired notification.
        offer.Expiration = DateTime.UtcNow.AddSeconds(-1);
        RunUntil(() => notifications.Count > 1);
        Assert.Equal("expired", notifications[1]);
        Assert.Null(SpecialOfferManager.GetActiveOffer());
    }

    [Fact]
    public void BoughtOfferGrantsItsProductAndIsUsedUpOnce()
    {
        BootToMainMenu();
        Wait<string>(h => PlayFabManager.GrantOffer("offer.starter", e => h(e ?? "ok")));
        RunUntil(() => SpecialOfferManager.GetActiveOffer() != null);
        ItemInstance offer = SpecialOfferManager.GetActiveOffer();
        // The offer's custom data goes into the purchase together with the offer.
        OfferCustomData data = PlayFabManager.GetOfferCustomData(offer);
        int expired = 0;
        var exceptions = new List<string>();
        NotificationManager.AddObserver(SpecialOfferManager.OfferExpiredNotification, n => expired++);
        Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += onLog;

        UnityPurchasing.TestPurchasesSucceed = true;
        PurchaseResult result = Wait<PurchaseResult>(h => PurchaseManager.MakeSpecialOfferPurchase("Debug", offer, data, h));
        Assert.True(result.isSuccess);
        // The offer's product adds 20000 SC to the 2000, and buying uses the offer up, so the
        // offers list empties; both happen asynchronously.
        RunUntil(() => PlayFabManager.GetCurrencyBalance("SC") == 22000 && PlayFabManager.Offers.Count == 0, 5);

        Assert.Equal(22000, PlayFabManager.GetCurrencyBalance("SC"));
        Assert.Empty(PlayFabManager.Offers);
        Assert.Null(SpecialOfferManager.GetActiveOffer());
        Assert.Empty(playFabErrors);
        Application.logMessageReceived -= onLog;
        Assert.Empty(exceptions);
        // A bought offer leaves without firing the expired notification.
        Assert.Equal(0, expired);
    }

    [Fact]
    public void OfferOfAnItemThatIsNoBundleOpensAndIsBought()
    {
        BootToMainMenu();
        Wait<string>(h => PlayFabManager.GrantOffer("offer.starter", e => h(e ?? "ok")));
        RunUntil(() => SpecialOfferManager.GetActiveOffer() != null);
        // Clearing Bundle makes the offer's product a plain item, the case this test covers.
        StoreManager.GetStoreProduct("sc.starter").catalogItem.Bundle = null;
        var exceptions = new List<string>();
        Application.LogCallback onLog = (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        Application.logMessageReceived += onLog;

        SpecialOfferManager.Show(SpecialOfferTrigger.Debug);
        RunUntil(() => Object.FindObjectOfType<SpecialOfferDialog>() != null);
        SpecialOfferDialog dialog = Object.FindObjectOfType<SpecialOfferDialog>();
        // One frame lets the dialog finish its setup before Purchase is called.
        EngineLoop.Frame(1f / 30);
        UnityPurchasing.TestPurchasesSucceed = true;
        dialog.Purchase();
        // A destroyed Unity object compares equal to null, so the dialog closing ends the wait.
        RunUntil(() => dialog == null, 5);

        Application.logMessageReceived -= onLog;
        Assert.Empty(exceptions);
        Assert.True(dialog == null);
    }
}
