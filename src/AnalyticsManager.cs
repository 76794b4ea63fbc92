/*
 * Collects gameplay, purchase, launch, matchmaking, tutorial and health events and forwards them
 * to Facebook app events, PlayFab event logging and, for level-ups, AppsFlyerManager. Start
 * subscribes to NotificationManager notifications, so level changes, offer expiry, purchases,
 * eliminations, game-overs and finished hands are logged without callers invoking this class.
 * Every other event goes through a static entry point called from elsewhere. Nearly every method
 * builds its payload with Parameters and runs its body through SafeInvoke, which logs exceptions
 * and swallows them. One-time events are gated by PlayFabManager flags, and launch metrics come
 * from static counters that accumulate until Log_Launch_Info sends them once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// All logging entry points are static and can be called whether or not an instance exists. The
/// notification-driven events are logged only after an instance has run Start and registered its
/// observers.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Health_LaunchFailure sends these values through ToString as the ErrorType parameter, so
    /// renaming a member changes the reported string.
    /// </summary>
    public enum LaunchErrorType
    {
        ErrorDownloadingFiles,
        CannotConnectPlayFab,
        CannotConnectFacebook,
        PlayFabSignin,
        PlayFabSigninWithFacebook,
        FacebookSigninError,
        FacebookLoginUI,
        PlayerBanned,
        UpdateRequired,
        TitleNewsFailed,
        TitleNewsBlocked,
        ProgressionManagerLoad,
        LeagueManagerLoad,
    }

    /// <summary>
    /// Counts every Health_LaunchFailure call in this process. It is static, so it survives scene
    /// loads and is never reset. Log_Launch_Info reads it to decide whether to send
    /// Log_Launch_Time.
    /// </summary>
    private static int launchErrorCount = 0;
    /// <summary>
    /// Grows only until the launch has been logged, because Log_Launch_Background stops counting
    /// once hasLoggedLaunch is true.
    /// </summary>
    private static int launchBackgroundCount = 0;
    /// <summary>
    /// Set once by Log_Launch_Info. After that, launch info is not sent again for the life of the
    /// process and the background counter is frozen.
    /// </summary>
    private static bool hasLoggedLaunch = false;

    void Awake()
    {
        // Keeps this object across scene loads, so the observers registered in Start stay attached
        // to a living instance.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The user setting enables logging on every build. When the setting is off, logging is
    /// disabled only in debug builds, so a release build still logs with the setting false.
    /// Example: setting false and IsDebug false, so the result is false and events are sent.
    /// </summary>
    public static bool IsDisabled
    {
        get
        {
            if (LocalUserSettings.isAnalyticsLoggingEnabled)
                return false;
            // Runs on every check made while disabled, so the message appears once per attempted
            // Facebook event, not once per session.
            if (AppController.IsDebug)
                Debug.Log("Analytics is disabled in debug");
            return AppController.IsDebug;
        }
    }

    private void Start()
    {
        // A level-up sends the same level to three backends. AppsFlyerManager takes string
        // parameters, hence ToString. PlayFab also gets lifetime dollars spent, read at the moment
        // the notification arrives.
        NotificationManager.AddObserver("ProgressionManager.LevelUpdatedNotification", delegate(Notification n)
        {
            // If any backend call throws, SafeInvoke logs the exception and the remaining calls in
            // this block are skipped.
            SafeInvoke(delegate
            {
                int level = ProgressionManager.Level;
                int dollarsSpent = StatisticsManager.TotalDollarsSpent;

                LogFacebookEvent("fb_mobile_level_achieved", null, Parameters(
                                     "fb_level", level));
                AppsFlyerManager.TrackRichEvent("af_level_achieved",
                                                StringParameters("af_level", level.ToString()));
                PlayFabManager.LogEvent("Player_LevelAchieved", PlayFabManager.Parameters(
                                            "Level", level, "TotalDollarsSpent", dollarsSpent));
            });
        });

        NotificationManager.AddObserver("SpecialOfferExpired", delegate(Notification n)
        {
            // The `as` cast yields null when the notification carries something other than an
            // ItemInstance. The custom-data lookup happens here, before Log_Offer_Expired's own
            // exception guard.
            ItemInstance offerItem = n.data as ItemInstance;
            Log_Offer_Expired(offerItem, PlayFabManager.GetOfferCustomData(offerItem));
        });


        // Each completed purchase is passed to both loggers. LogPurchaseCompleted keeps only
        // real-money purchases, and LogSpentCredits keeps only items priced in HC, so one purchase
        // can produce both events, one of them or neither.
        NotificationManager.AddObserver("purchaseCompleted", delegate(Notification n)
        {
            PurchaseCompletedNotification purchaseCompleted = n.data as PurchaseCompletedNotification;
            LogPurchaseCompleted(purchaseCompleted);
            LogSpentCredits(purchaseCompleted);
        });

        NotificationManager.AddObserver("PlayerEliminatedNotification", delegate(Notification n)
        {
            PlayerEliminatedNotification data = n.data as PlayerEliminatedNotification;
            // Only networked games are reported. Local boards are ignored, as they are in the
            // game-over handler.
            if (!(data.GameBoard is NetworkGameBoard))
                return;

            // Only the local player's own elimination ends their game for logging purposes. Other
            // players being knocked out is ignored.
            if (data.GameBoard.myPlayerId == data.PlayerId)
                Log_Gameplay_GameOver(data.GameBoard);
        });

        NotificationManager.AddObserver("GameOverNotification", delegate(Notification n)
        {
            GameOverNotification data = n.data as GameOverNotification;
            GameBoard board = data.GameBoard;
            // Boards whose myPlayerId is -1 are skipped before the type check, so no game-over is
            // logged for them.
            if (board.myPlayerId == -1)
                return;

            if (!(board is NetworkGameBoard))
                return;

            Log_Gameplay_GameOver(board);
        });

        NotificationManager.AddObserver("HandOverNotification", delegate(Notification n)
        {
            HandOverNotification data = n.data as HandOverNotification;
            GameBoard board = data.GameBoard;
            HandResult[] results = data.HandResults;

            // Practice and first-game boards are excluded from hand-result statistics.
            if (board is PracticeGameBoard || board is FirstGameBoard)
                return;

            string handResult = string.Empty;
            // Narrows the round's results to the local player. When there are none, nothing is
            // logged for this hand end.
            HandResult[] forPlayer = results.ResultsForPlayerId(board.myPlayerId);
            if (forPlayer == null || forPlayer.Length == 0)
                return;

            // When a round ends normally, each of the player's hands (more than one after a split)
            // gets its own label and its own Gameplay_HandResult event.
            if (data.Move.type == MoveType.EndRound)
            {
                var endRoundMove = data.Move as EndRoundMove;
                for (int i=0; i<forPlayer.Length; ++i)
                {
                    HandResult handResultInfo = forPlayer[i];

                    switch (handResultInfo.type)
                    {
                        case HandResultType.Push:
                            handResult = "Push";
                            break;

                        case HandResultType.Win:
                            // A win is labelled by cause: "Dealer Bust" when the end-round move
                            // records a dealer bust, otherwise the higher score.
                            handResult = "Player High Score";
                            if (endRoundMove.didDealerBust)
                                handResult = "Dealer Bust";
                            break;

                        case HandResultType.Blackjack:
                            handResult = "Player Blackjack";
                            break;

                        case HandResultType.Loss:
                            // A loss is labelled "Dealer 21 without Insurance" when the dealer had
                            // blackjack, otherwise the higher score.
                            handResult = "Dealer High Score";
                            if (endRoundMove.didDealerBlackjack)
                                handResult = "Dealer 21 without Insurance";
                            break;

                        case HandResultType.Bust:
                            handResult = "Player Bust";
                            break;

                        default:
                            // Any other result type only logs an error. handResult keeps the label
                            // of the previous hand in this loop, or stays empty for the first
                            // hand, and that value is still sent below.
                            Debug.LogErrorFormat("Hand result was uknown state {0}", handResultInfo.type);
                            break;
                    }

                    Debug.LogFormat("Hand result {0} is {1}", i, handResult);
                    Log_Gameplay_HandResult(handResult, handResultInfo.finalHandCount);
                }
            }
            else if (data.Move.type == MoveType.Deal || data.Move.type == MoveType.Split)
            {
                handResult = "Player Blackjack";
                for (int i=0; i<forPlayer.Length; ++i)
                {
                    HandResult handResultInfo = forPlayer[i];
                    Debug.LogFormat("Hand result {0} is {1}", i, handResult);
                    Log_Gameplay_HandResult(handResult, handResultInfo.finalHandCount);
                }
            }
            else if (data.Move.type == MoveType.Hit)
            {
                handResult = "Player Bust";
                Debug.LogFormat("Hand result is {0}", handResult);
                Log_Gameplay_HandResult(handResult, forPlayer[0].finalHandCount);
            }
            else if (data.Move.type == MoveType.EndInsurance)
            {
                handResult = "Dealer 21 without Insurance";
                // Array.Find returns the default value when nothing matches, so the null
                // comparison tests whether any insurance or even-money result exists.
                if (Array.Find(forPlayer, delegate (HandResult hr)
                {
                    return hr.type == HandResultType.Insurance || hr.type == HandResultType.EvenMoney;
                }) != null)
                {
                    handResult = "Dealer 21 with Insurance";
                }

                Debug.LogFormat("Hand result is {0}", handResult);
                Log_Gameplay_HandResult(handResult, forPlayer[0].finalHandCount);
            }
            else
            {
                // Other move types reaching a hand end only produce an error log, and no analytics
                // event is sent.
                Debug.LogErrorFormat("Round ended with invalid move type {0}", data.Move.type);
            }
        });
    }

    public static void LogCompletedRegistration(string source, bool success)
    {
        // The registration method is always reported as "Facebook" and success as 1 or 0.
        // AppsFlyerManager receives the Facebook event name as its registration method value.
        SafeInvoke(delegate
        {
            Dictionary<string, object> param = Parameters(
                                                   "fb_registration_method", "Facebook",
                                                   "fb_success", success ? 1 : 0,
                                                   "source", source);
            LogFacebookEvent("fb_mobile_complete_registration", null, param);
            AppsFlyerManager.TrackRichEvent("af_complete_registration",
                                            StringParameters("af_registration_method", "fb_mobile_complete_registration"));
        });
    }

    /// <summary>
    /// Builds a dictionary from alternating key/value arguments. Example: Parameters("Level", 5,
    /// "Rank", 2) gives {Level: 5, Rank: 2}. No arguments give an empty dictionary. An odd count
    /// logs an error and returns null instead of a partial dictionary. A non-string key throws
    /// InvalidCastException, and a repeated key throws ArgumentException from Dictionary.Add.
    /// </summary>
    public static Dictionary<string, object> Parameters(params object[] args)
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        if ((args.Length % 2) != 0)
        {
            Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments!");
            return null;
        }

        // Steps by two, reading args[i] as the key and args[i + 1] as its value. The even-length
        // check above guarantees i + 1 is in range.
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            result.Add((string)args[i], args[i + 1]);
        }

        return result;
    }

    /// <summary>
    /// String-only twin of Parameters, used for AppsFlyerManager payloads, with the same pairing,
    /// odd-count and duplicate-key behaviour.
    /// </summary>
    public static Dictionary<string, string> StringParameters(params string[] args)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        if ((args.Length % 2) != 0)
        {
            Debug.LogError("AnalyticsManager Error: Parameters requires an even number of arguments!");
            return null;
        }

        for (int i = 0; i < args.Length - 1; i += 2)
        {
            result.Add(args[i], args[i + 1]);
        }

        return result;
    }

    /// <summary>
    /// Every Facebook app event goes through here, and this IsDisabled check gates only the
    /// Facebook call. PlayFab and AppsFlyerManager calls made next to it in the same method are not
    /// checked here.
    /// </summary>
    private static void LogFacebookEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
    {
        if (IsDisabled)
            return;
        FacebookManager.LogAppEvent(eventName, value, parameters);
    }

    private static void SafeInvokeOnce(string name, Action log)
    {
        string flag = "log_" + name;
        if (PlayFabManager.GetFlag(flag))
            return;

        PlayFabManager.SetFlag(flag);
        SafeInvoke(log);
    }

    /// <summary>
    /// Runs the action and passes any exception to Debug.LogException, so callers never see a
    /// failure. Calls completed before the throw have already been sent and are not undone.
    /// </summary>
    private static void SafeInvoke(Action method)
    {
        try
        {
            method();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }


    #region AB Test Analytics

    /// <summary>
    /// Sends an AB Test Start Event.
    /// </summary>
    public static void Log_ABTestStart(string testName, string cohort)
    {
        SafeInvoke(delegate
        {
            // The event name is built per test. Example: testName "Color" is sent as
            // "AB_Test_Color". The IsNew value comes from whether this is the first session.
            string eventName = "AB_Test_" + testName;
            Dictionary<string, object> param = Parameters(
                                                   "cohort", cohort,
                                                   "IsNew", SessionManager.IsFirstSession ? "NewPlayer" : "ReturnPlayer");
            LogFacebookEvent(eventName, 1f, param);
            PlayFabManager.LogEvent(eventName, param);
        });
    }

    #endregion

    #region Ad Analytics

    public static void Log_Ads_RequestAd(bool filled)
    {
    }

    public static void Log_Ads_DisplayAttempt(bool success)
    {
    }

    #endregion

    #region Health

    public static void Health_FB_Login_Attempt(string result)
    {
        SafeInvoke(delegate
        {
            // The health login events go only to Facebook, with value 1 and the caller's result
            // string.
            LogFacebookEvent("Health_FB_Login_Attempt", 1f, Parameters("Result", result));
        });
    }

    public static void Health_PF_Login_Attempt(string result)
    {
        SafeInvoke(delegate
        {
            LogFacebookEvent("Health_PF_Login_Attempt", 1f, Parameters("Result", result));
        });
    }

    public static void Health_FB_Login_InvalidTokenDialog(string result)
    {
        SafeInvoke(delegate
        {
            LogFacebookEvent("Health_FB_Login_InvalidTokenDialog", 1f, Parameters("Result", result));
        });
    }

    public static void Health_FB_Login_InvalidTokenDialog_Retry(string result)
    {
        SafeInvoke(delegate
        {
            LogFacebookEvent("Health_FB_Login_InvalidTokenDialog_Retry", 1f, Parameters("Result", result));
        });
    }

    /// <summary>
    /// Logs a Health event to Facebook, which is the primary source of analytic events.
    /// </summary>
    public static void LogHealthEvent(string eventName, params object[] parameters)
    {
        // The extra arguments are forwarded to Parameters as alternating key/value pairs. Example:
        // LogHealthEvent("Foo", "Result", "ok") sends "Health_Foo" with {Result: "ok"}.
        SafeInvoke(delegate
        {
            LogFacebookEvent("Health_" + eventName, 1, Parameters(parameters));
        });
    }

    public static void Health_LaunchFailure(LaunchErrorType type, string code = null)
    {
        SafeInvoke(delegate
        {
            // The counter is incremented before LogFacebookEvent checks IsDisabled, so failures
            // are counted even when analytics is off. The count later decides whether
            // Log_Launch_Time is sent.
            launchErrorCount++;
            var param = Parameters("ErrorType", type.ToString());
            // ErrorCode is added only when the caller supplied one, so the two backends get either
            // one or two parameters.
            if (code != null)
                param["ErrorCode"] = code;
            LogFacebookEvent("Launch_Error", null, param);
            PlayFabManager.LogEvent("Launch_Error", param);
        });
    }

    #endregion

    #region Gameplay 

    /// <summary>
    /// Navs to store.
    /// </summary>
    public static void LogNav_Store(string trigger)
    {
        SafeInvoke(delegate
        {
            string eventName = "Nav_Store";
            // Sent without a numeric value. The same dictionary instance goes to both backends.
            Dictionary<string, object> param = Parameters("Trigger", trigger);
            LogFacebookEvent(eventName, null, param);
            PlayFabManager.LogEvent(eventName, param);
        });
    }

    public static void LogPurchase(StoreProduct sp, string source, string trigger)
    {
        // This method calls the Facebook SDK directly instead of going through LogFacebookEvent,
        // so it has to make its own IsDisabled check.
        if (IsDisabled)
            return;

        Dictionary<string, object> parameters = Parameters("PurchaseName", sp.storeId, "Location", source, "Trigger", trigger);
        SafeInvoke(delegate
        {
            // The store product's price and currency code become Facebook's purchase amount. The
            // SKU, location and trigger travel as parameters.
            Facebook.Unity.FB.LogPurchase(sp.price, sp.currencyCode, parameters);
        });
    }

    private static void Log_Purchases_FirstIAP_SKU(string sku)
    {
        SafeInvoke(delegate
        {
            // Called only from LogPurchaseCompleted, on the first real-money purchase that is
            // logged.
            string eventName = "Purchases_FirstIAP_SKU";
            Dictionary<string, object> param = Parameters("SKU", sku);
            LogFacebookEvent(eventName, 1, param);
            PlayFabManager.LogEvent(eventName, param);
        });
    }

    private static void Log_Purchases_FirstIAP_Level()
    {
        SafeInvoke(delegate
        {
            string eventName = "Purchases_FirstIAP_Level";
            // Records the player's level at the time of the first logged purchase.
            Dictionary<string, object> param = Parameters("Level", ProgressionManager.Level);
            LogFacebookEvent(eventName, 1, param);
            PlayFabManager.LogEvent(eventName, param);
        });
    }

    private static void LogPurchaseCompleted(PurchaseCompletedNotification purchaseCompleted)
    {
        // Only real-money purchases are counted. Currency spends are handled by LogSpentCredits.
        if (purchaseCompleted.IsRealMoneyPurchase)
        {
            SafeInvoke(delegate
            {
                string eventName = "Purchases";
                Dictionary<string, object> param = Parameters("SKU", purchaseCompleted.CatalogItem.ItemId);
                LogFacebookEvent(eventName, 1, param);
                PlayFabManager.LogEvent(eventName, param);
                // NOTE: First IAP logging includes "offers" such as 90-min tourney, first session produce,
                // and so on. Doing it this way simplifies logic. This could change if we require finite
                // safety or high disk access.
                if (!PlayFabManager.GetFlag("hasLoggedFirstPurchase"))
                {
                    // The SKU and level events are sent before the flag is set. If either throws,
                    // the flag stays unset and the first-purchase events are tried again on the
                    // next purchase. The same flag also stops CheckFirstLowCurrency for paying
                    // players.
                    Log_Purchases_FirstIAP_SKU(purchaseCompleted.CatalogItem.ItemId);
                    Log_Purchases_FirstIAP_Level();
                    PlayFabManager.SetFlag("hasLoggedFirstPurchase");
                }
            });
        }
    }

    static void LogSpentCredits(PurchaseCompletedNotification purchaseCompletedNotification)
    {
        string prevPurchaseId = null;
        StoreItem item = purchaseCompletedNotification.StoreItem;
        // Items with no store entry or with an HC price of zero return before any lookup.
        if (item == null || item.GetVirtualCurrency("HC") == 0)
            return;

        // The previous purchase id is captured only while PurchaseManager reports that it has not
        // been logged yet. Otherwise PostPurchasedContentType is left out.
        if (!PurchaseManager.HasLoggedPreviousPurchase)
            prevPurchaseId = PurchaseManager.PreviousPurchaseId();

        SafeInvoke(delegate
        {
            // The catalog entry supplies the display name reported as fb_description.
            CatalogItem sdkItem = PlayFabManager.GetItemFromDefaultCatalog(item.ItemId);

            Dictionary<string, object> eventInfo = Parameters(
                                                       "fb_content_type", item.ItemId,
                                                       "fb_description", sdkItem.DisplayName,
                                                       "Location", purchaseCompletedNotification.Source,
                                                       "Trigger", purchaseCompletedNotification.Trigger);
            // PaidContentType is added only for players who have spent real money.
            if (StatisticsManager.TotalDollarsSpent > 0)
            {
                eventInfo.Add("PaidContentType", item.ItemId);
            }
            if (prevPurchaseId != null)
            {
                eventInfo.Add("PostPurchasedContentType", prevPurchaseId);
            }

            // The event value is quantity times the HC unit price. Example: 3 items at 50 HC are
            // sent as 150.
            uint vc = item.GetVirtualCurrency("HC");
            if (vc > 0)
            {
                LogFacebookEvent(
                    "fb_mobile_spent_credits",
                    purchaseCompletedNotification.Quantity * vc,
                    eventInfo
                    );
            }
        });
    }
    #endregion

    #region Life Cycle

    public static void Log_ReviewResult(string result)
    {
        SafeInvoke(delegate
        {
            string eventName = "LifeCycle_ReviewMe";
            // Level and games played are read when the review result is logged, not when the
            // prompt was shown.
            Dictionary<string, object> parameters = Parameters(
                                                        "Level", ProgressionManager.Level,
                                                        "GamesPlayed", StatisticsManager.GamesPlayed,
                                                        "Result", result);
            LogFacebookEvent(eventName, null, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_SurveyResult(string result)
    {
        SafeInvoke(delegate
        {
            string eventName = "LifeCycle_SurveyRequested";
            Dictionary<string, object> parameters = Parameters("Result", result);
            // Survey results go only to Facebook.
            LogFacebookEvent(eventName, null, parameters);
        });
    }

    private static void Log_Gameplay_GameOver(GameBoard board)
    {
        string eventName = "Gameplay_GameOver";

        SafeInvoke(delegate
        {
            Debug.Log("Log_Gameplay_GameOver");
            // Game length is measured in unscaled seconds from board.startTime. Example: started
            // at 100.0 and ended at 412.6, so the length is 312.6 and 313 is reported. Reconnected
            // games are set to -1 so their length is left out.
            float gameLength = Time.unscaledTime - board.startTime;
            var nboard = board as NetworkGameBoard;
            if ( nboard != null && nboard.isReconnect)
                gameLength = -1f;

            // Facebook receives only the buy-in, rank and disconnect count. PlayFab gets the
            // richer per-player statistics built next.
            Dictionary<string, object> parameters = Parameters(
                "BuyInID", LeagueManager.currentBuyin.id,
                "Rank", board.myRank,
                "disconnectCount", ClientController.reconnectInfo.disconnectCount
            );

            Dictionary<string, object> pfParams = PlayFabManager.Parameters(
                "BuyInID", LeagueManager.currentBuyin.id,
                "Rank", board.myRank,
                "BiggestHandWin", board.myPlayer.statistics.biggestHandWin,
                "BlackjacksTotal", board.myPlayer.statistics.blackjacksTotal,
                "HandsPlayedTotal", board.myPlayer.statistics.handsPlayedTotal,
                "HandsWonTotal", board.myPlayer.statistics.handsWonTotal
            );

            // A length of zero or less, as for reconnects, only logs an error and leaves out
            // GameLength. The game-over event itself is still sent to both backends.
            if (gameLength > 0)
            {
                pfParams.Add("GameLength", Mathf.RoundToInt(gameLength));
                LogFacebookEvent("Gameplay_GameLength", 1, Parameters("GameLength", Mathf.RoundToInt(gameLength)));
            }
            else
            {
                Debug.LogErrorFormat("Game length is {0}", gameLength);
            }

            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, pfParams);
        });
    }

    public static void Log_Gameplay_InsuranceResult(bool accepted)
    {
        string eventName = "Gameplay_InsuranceResult";

        SafeInvoke(delegate
        {
            Dictionary<string, object> parameters = Parameters(
                                            "Result", accepted ? "Purchased" : "Ignored");
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_Gameplay_HandResult(string result, int handCount)
    {
        string eventName = "Gameplay_HandResult";

        SafeInvoke(delegate
        {
            Dictionary<string, object> parameters = Parameters(
                    "Result", result);

            // FinalHandValue is attached only when the hand count is positive, so zero or negative
            // counts send just the result label.
            if (handCount > 0)
            {
                parameters["FinalHandValue"] = handCount;
            }

            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_ChatSent(string result)
    {
        SafeInvoke(delegate
        {
            string eventName = "ChatSent";

            // Chat messages are reported only to Facebook. Muting, below, also goes to PlayFab.
            Dictionary<string, object> parameters = Parameters(
                            "Result", result);
            LogFacebookEvent(eventName, 1, parameters);
        });
    }

    public static void Log_ChatMuted()
    {
        SafeInvoke(delegate
        {
            string eventName = "ChatMuted";

            // Sent with no value and no parameters.
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_System_UserLanguage(SystemLanguage language)
    {
        SafeInvoke(delegate
        {
            // The Unity SystemLanguage enum name is reported as the Result string.
            Dictionary<string, object> parameters = Parameters(
                            "Result", language.ToString());
            LogFacebookEvent("System_UserLanguage", null, parameters);
            PlayFabManager.LogEvent("System_UserLanguage", parameters);
        });
    }

    public static void Log_System_UserLanguageChanged(SystemLanguage oldLanguage, SystemLanguage newLanguage)
    {
        SafeInvoke(delegate
        {
            Dictionary<string, object> parameters = Parameters(
                                                        "Old", oldLanguage.ToString(),
                                                        "New", newLanguage.ToString());
            LogFacebookEvent("System_UserLanguageChanged", null, parameters);
            PlayFabManager.LogEvent("System_UserLanguageChanged", parameters);
        });
    }

    public static void Log_Gameplay_PlayerDisconnected(int rank, int round)
    {
        SafeInvoke(delegate
        {
            // Disconnects and forfeits are reported only to Facebook, with value 1.
            Dictionary<string, object> parameters = Parameters(
                                                        "Rank", rank,
                                                        "Round", round);
            LogFacebookEvent("Gameplay_PlayerDisconnected", 1, parameters);
        });
    }

    public static void Log_Gameplay_PlayerForfeited(int rank, int round)
    {
        SafeInvoke(delegate
        {
            Dictionary<string, object> parameters = Parameters(
                                                        "Rank", rank,
                                                        "Round", round);
            LogFacebookEvent("Gameplay_PlayerForfeited", 1, parameters);
        });
    }

    public static void Log_Gameplay_ReconnectResult(bool success, double time, bool backgrounded)
    {
        SafeInvoke(delegate
        {
            // The time is sent as a string in "N2" format, which follows the current culture.
            // Example: 1234.567 becomes "1,234.57" in an English culture.
            Dictionary<string, object> parameters = Parameters(
                                                        "disconnectTime", time.ToString("N2"),
                                                        "success", success ? "Success" : "Error",
                                                        "disconnectReason", (backgrounded) ? "Background" : "ConnectionLoss");
            // Success is sent as value 100 and failure as 0.01, so the two outcomes stay far apart
            // when Facebook aggregates the values.
            LogFacebookEvent("Gameplay_ReconnectResult", success ? 100 : 0.01f, parameters);
        });
    }

    public static void Log_Gameplay_PlayerKicked(bool inactivity, int rank, int round)
    {
        SafeInvoke(delegate
        {
            // The kick reason is either inactivity or, otherwise, disconnection.
            Dictionary<string, object> parameters = Parameters(
                                                        "Reason", inactivity ? "Inactivity" : "Disconnected",
                                                        "Rank", rank,
                                                        "Round", round);
            LogFacebookEvent("Gameplay_PlayerKicked", 1, parameters);
        });
    }

    #endregion

    #region CurrencyDrip
    public static void Log_CurrencyDrip_Collection(string location)
    {
        SafeInvoke(delegate
        {
            string eventName = "CurrencyDrip_Collected";
            // Collection location is the only parameter, and the same dictionary goes to both
            // backends.
            Dictionary<string, object> parameters = Parameters("Location", location);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_CurrencyDripCVA_Collection(string location, bool success)
    {
        string timeOfView = null;
        // The view time is classified in order. A different session counter than the last
        // collection gives "FutureSession". The same session but a different main-menu counter
        // gives "SameSession". Otherwise it is "BeforeLeavingMM". The session test must come first
        // for the labels to hold.
        if (LocalUserSettings.LastCVACollectionSession != SessionManager.SessionCount)
        {
            timeOfView = "FutureSession";
        }
        else if (LocalUserSettings.LastCVACollectionMMSession != LocalUserSettings.MainMenuSessionCount)
        {
            timeOfView = "SameSession";
        }
        else
        {
            timeOfView = "BeforeLeavingMM";
        }

        SafeInvoke(delegate
        {
            string eventName = "CurrencyDrip_CVA";
            Dictionary<string, object> parameters = Parameters(
                                                        "Location", location,
                                                        "Result", success ? "Success" : "Fail",
                                                        "TimeOfView", timeOfView);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }
    #endregion

    #region First Time User Experience

    public static void Log_FTUE_ShowLaunchScreen(string result)
    {
        // Each FTUE event is sent only while the first-time tutorial is running. Outside it, these
        // methods do nothing.
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_ShowLaunchScreen";
            Dictionary<string, object> parameters = Parameters(
                    "Result", result);
            // Value 1 is sent to Facebook. PlayFab gets the same parameters without the value.
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_DismissLaunchScreen()
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_DismissLaunchScreen";
            // The event carries no parameters, only its name.
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_FTUE_CharacterIntro()
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_CharacterIntro";
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_FTUE_Skip(int round)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_Skip";
            // Reports the tutorial round at which the player skipped.
            Dictionary<string, object> parameters = Parameters(
                    "Round", round);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_ExplainObjective()
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_ExplainObjective";
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_FTUE_ExplainBettingControls()
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_ExplainBettingControls";
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_FTUE_ExplainPlayingControls()
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_ExplainPlayingControls";
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_FTUE_PlayerFirstRoundComplete()
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_PlayerFirstRoundComplete";
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_FTUE_PlayerSecondRoundComplete(int playerRank)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_PlayerSecondRoundComplete";
            // The round-completion and explanation events all carry the player's current rank as
            // PlayerRank.
            Dictionary<string, object> parameters = Parameters(
                    "PlayerRank", playerRank);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_ExplainEliminationRoundStart(int playerRank)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_ExplainEliminationRoundStart";
            Dictionary<string, object> parameters = Parameters(
                    "PlayerRank", playerRank);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_EliminationRoundComplete(int playerRank)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_EliminationRoundComplete";
            Dictionary<string, object> parameters = Parameters(
                    "PlayerRank", playerRank);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_PlayerFourthRoundComplete(int playerRank)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_PlayerFourthRoundComplete";
            Dictionary<string, object> parameters = Parameters(
                    "PlayerRank", playerRank);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_PlayerFifthRoundComplete(int playerRank)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_PlayerFifthRoundComplete";
            Dictionary<string, object> parameters = Parameters(
                    "PlayerRank", playerRank);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_GameOverMessage(int playerRank)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_GameOverMessage";
            Dictionary<string, object> parameters = Parameters(
                    "PlayerRank", playerRank);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_GameOverDismiss(int rank)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_GameOverDismiss";
            // This dismissal reports the rank under the key "Rank" and sends no numeric value to
            // Facebook.
            Dictionary<string, object> parameters = Parameters(
                    "Rank", rank);
            LogFacebookEvent(eventName, null, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_UserName(string result, bool isCustomName)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_UserName";
            Dictionary<string, object> parameters = Parameters(
                                                        "Result", result,
                                                        "NameType", isCustomName ? "Custom" : "Generated");
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_UsernameDismiss(bool isCustomName)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_UsernameDismiss";
            Dictionary<string, object> parameters = Parameters(
                    "NameType", isCustomName ? "Custom" : "Generated");
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_FTUE_LeagueMenuGiftCollected()
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_LeagueMenuGiftCollected";
            LogFacebookEvent(eventName);
            PlayFabManager.LogEvent(eventName);
        });
    }

    public static void Log_FTUE_LoginRequest(string result)
    {
        if (!LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "FTUE_LoginRequest";
            Dictionary<string, object> parameters = Parameters("Result", result);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    /// <summary>
    /// Log when the user clicks the button to start matchmaking
    /// </summary>
    public static void Log_FTUE_StartMatchMaking()
    {
        // Unlike the other FTUE events, this one is gated by a persistent flag, not by
        // isRunningFTUE. It is reported once, whenever the first matchmaking happens.
        if (!PlayFabManager.GetFlag("ftueStartMatchMaking"))
        {
            SafeInvoke(delegate
            {
                string eventName = "FTUE_StartMatchMaking";
                Dictionary<string, object> parameters = Parameters(
                        "IsFTUESession", SessionManager.IsFirstSession ? "Yes" : "No");
                LogFacebookEvent(eventName, 1, parameters);
                PlayFabManager.LogEvent(eventName, parameters);
            });

            // The flag is set after SafeInvoke returns, even if sending failed, so the event is
            // never retried.
            PlayFabManager.SetFlag("ftueStartMatchMaking");
        }
    }

    /// <summary>
    /// Log the first match the player plays
    /// </summary>
    public static void Log_FTUE_StartedFirstGame(int secondsToMatchmake)
    {
        // Sent once per flag store. TimeToMatch is the caller's count of seconds spent matchmaking
        // for that first game.
        if (!PlayFabManager.GetFlag("ftueStartedFirstGame"))
        {
            SafeInvoke(delegate
            {
                string eventName = "FTUE_StartedFirstGame";
                Dictionary<string, object> parameters = Parameters(
                        "IsFTUESession", SessionManager.IsFirstSession ? "Yes" : "No",
                        "TimeToMatch", secondsToMatchmake);
                LogFacebookEvent(eventName, 1, parameters);
                PlayFabManager.LogEvent(eventName, parameters);
            });

            PlayFabManager.SetFlag("ftueStartedFirstGame");
        }
    }


    #endregion

    #region Matchmaking

    public static void Log_Matchmaking_StartedSearch(string buyinId, string leagueId)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_StartedSearch";
            Dictionary<string, object> parameters = Parameters(
                                                        "BuyIn", buyinId);
            LogFacebookEvent(eventName, 1, parameters);
            // League is added to the same dictionary after the Facebook call, so only PlayFab
            // receives it.
            parameters.Add("League", leagueId);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_Matchmaking_AbortAttempted(float time, int retries, bool failed, string step, string cause)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_AbortAttempted";
            // "Cancel" is reported when the abort failed and "X" otherwise. Time uses the
            // culture-dependent "N2" string format.
            Dictionary<string, object> parameters = Parameters(
                    "Time", time.ToString("N2"),
                    "NumberOfRetries", retries,
                    "Result", failed ? "Cancel" : "X",
                    "Step", step,
                    "Cause", cause);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_Matchmaking_AbortSuccess(float time, int retries, string step, string cause)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_AbortSuccess";
            Dictionary<string, object> parameters = Parameters(
                    "Time", time.ToString("N2"),
                    "NumberOfRetries", retries,
                    "Step", step,
                    "Cause", cause);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);

            // A successful abort also feeds the abort-rate event with value 1.
            Log_MatchmakingAbort(true);
        });
    }

    public static void Log_Matchmaking_1_PurchaseBuyin(float time, string error)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_1_PurchaseBuyin";
            // Each numbered step reports its elapsed time and the caller's error string, which may
            // be null on success.
            Dictionary<string, object> parameters = Parameters(
                "Time", time.ToString("N2"),
                "Error", error);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_Matchmaking_2_MatchmakingCall(float time, string error)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_2_MatchmakingCall";
            Dictionary<string, object> parameters = Parameters(
                                                        "Time", time.ToString("N2"),
                                                        "Error", error);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_Matchmaking_3_ConnectToLobby(float time, string error)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_3_ConnectToLobby";
            Dictionary<string, object> parameters = Parameters(
                                                        "Time", time.ToString("N2"),
                                                        "Error", error);
            LogFacebookEvent(eventName, 1, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_Matchmaking_4_Authentication(float time, bool success)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_4_Authentication";
            Dictionary<string, object> param = Parameters(
                                                   "Time", time.ToString("N2"),
                                                   "Result", success ? "Success" : "Fail");
            LogFacebookEvent(eventName, 1, param);
            PlayFabManager.LogEvent(eventName, param);
        });
    }

    public static void Matchmaking_5_StartGameMessage(float time)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_5_StartGameMessage";
            Dictionary<string, object> param = Parameters("Time", time.ToString("N2"));
            LogFacebookEvent(eventName, 1, param);
            PlayFabManager.LogEvent(eventName, param);
            // Reaching the start-game message records value 0 in both the abort-rate and
            // error-rate events. Averaging those values with the 1s sent on aborts and errors
            // gives a rate per attempt.
            Log_MatchmakingAbort(false);
            Log_MatchmakingError(false);
        });
    }

    public static void Matchmaking_MatchTime(float time)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_MatchTime";
            Dictionary<string, object> param = Parameters("Time", time.ToString("N2"));
            // Match time goes only to Facebook.
            LogFacebookEvent(eventName, 1, param);
        });
    }

    private static void Log_MatchmakingAbort(bool aborted)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_AbortRate";
            // Sends 1 or 0 with no parameters. The value alone is what Facebook aggregates.
            LogFacebookEvent(eventName, aborted ? 1f : 0f);
        });
    }

    public static void Log_MatchmakingError(bool error)
    {
        SafeInvoke(delegate
        {
            string eventName = "Matchmaking_ErrorRate";
            LogFacebookEvent(eventName, error ? 1f : 0f);
        });
    }
    #endregion

    #region Launch

    public static void Log_Launch_Background()
    {
        // Background transitions count only until the launch has been logged. Later ones are
        // ignored.
        if (hasLoggedLaunch)
            return;

        launchBackgroundCount++;
    }

    public static void Log_Launch_Info()
    {
        if (hasLoggedLaunch)
            return;

        // Set before anything is sent, so a second call returns early even if the events below
        // fail.
        hasLoggedLaunch = true;

        SafeInvoke(delegate
        {
            string eventName = "Log_BinaryLoad_Time";
            // The difference between two Unity clocks is rounded to one decimal. Example: 5.00
            // minus 3.26 is 1.74, times 10 is 17.4, rounded to 17, giving 1.7.
            float totalTime = Time.realtimeSinceStartup - Time.unscaledTime;
            float totalSeconds = Mathf.RoundToInt(totalTime * 10) / 10f;
            LogFacebookEvent(eventName, null, Parameters("Time", totalSeconds));
        });

        // Tutorial launches report only the load time. The success and launch-time events are
        // skipped.
        if (LocalUserSettings.isRunningFTUE)
            return;

        SafeInvoke(delegate
        {
            string eventName = "Log_Launch_Success";
            LogFacebookEvent(eventName, null, Parameters("ErrorCount", launchErrorCount, "BackgroundCount", launchBackgroundCount));
        });

        // Launch time is reported only for clean launches, with no failures and no trips to the
        // background before this call, so the timing is not inflated.
        if (launchErrorCount == 0 && launchBackgroundCount == 0)
        {
            SafeInvoke(delegate
            {
                string eventName = "Log_Launch_Time";
                float totalTime = Time.unscaledTime;
                float totalSeconds = Mathf.RoundToInt(totalTime * 10) / 10f;
                LogFacebookEvent(eventName, null, Parameters("Time", totalSeconds));
            });
        }
    }

    public static void Log_Launch_ReconnectResult(bool success, double time, bool backgrounded)
    {
        SafeInvoke(delegate
        {
            Dictionary<string, object> parameters = Parameters(
                                                        "disconnectTime", time.ToString("N2"),
                                                        "success", success ? "Success" : "Error",
                                                        "disconnectReason", (backgrounded) ? "Background" : "Crash");
            // Same encoding as the in-game reconnect event, except that a non-backgrounded loss is
            // reported as "Crash".
            LogFacebookEvent("Launch_ReconnectResult", success ? 100 : 0.01f, parameters);
        });
    }

    public static void Log_LaunchPerformanceEvent(string eventName, int retryCount)
    {
        SafeInvoke(delegate
        {
            // A first-try success reports "success". Otherwise the retry count is appended, for
            // example "Retry2".
            string result = "success";
            if (retryCount > 0)
            {
                result = "Retry" + retryCount;
            }
            // The time is real seconds since startup, formatted with one decimal in the current
            // culture.
            string timeSpent = Time.realtimeSinceStartup.ToString("N1");
            LogFacebookEvent(eventName, null, PlayFabManager.Parameters("Result", result, "Time", timeSpent));
        });
    }

    public static void CheckFirstLowCurrency()
    {
        // The event is skipped once it has been logged, or once the player has made a first
        // purchase, since it targets players who have never paid.
        if (PlayFabManager.GetFlag("hasLoggedFirstLowCurency") ||
            PlayFabManager.GetFlag("hasLoggedFirstPurchase"))
        {
            return;
        }

        // Low currency means the highest buy-in the player can afford is not the highest one
        // unlocked.
        if (ProgressionManager.HighestAffordableBuyin != ProgressionManager.HighestUnlockedBuyin)
        {
            SafeInvoke(delegate
            {
                PlayFabManager.ReloadUserData(delegate
                {
                    string eventName = "LifeCycle_FirstLowCurrency";
                    // Total play time is divided by 60 and rounded to report whole minutes.
                    int timeMinutes = Mathf.RoundToInt(SessionManager.TotalPlayTime / 60);
                    Dictionary<string, object> parameters = Parameters(
                                                                "AccountLevel", ProgressionManager.Level,
                                                                "GamesPlayed", StatisticsManager.GamesPlayed,
                                                                "Time", timeMinutes);
                    LogFacebookEvent(eventName, null, parameters);
                    PlayFabManager.LogEvent(eventName, parameters);
                    // The flag is set only inside the reload callback, after both events have been
                    // sent.
                    PlayFabManager.SetFlag("hasLoggedFirstLowCurency");
                });
            });
        }
    }
    #endregion

    #region Offers

    public static void Log_Offer_Purchased(ItemInstance offerItem, OfferCustomData customData, string trigger)
    {
        SafeInvoke(delegate
        {
            string eventName = "Offer_Purchased";
            // Integer division rounds the chip balance down to a multiple of 10000. Example:
            // 123456 becomes 120000.
            int chips = PlayFabManager.GetCurrencyBalance("SC") / 10000 * 10000;
            string grantTrigger = null;
            if (offerItem.CustomData != null)
            {
                // TryGetValue leaves grantTrigger null when the key is missing, and the fallback
                // below turns that into "Other".
                offerItem.CustomData.TryGetValue("grantTriggerId", out grantTrigger);
            }
            if (grantTrigger == null)
            {
                grantTrigger = "Other";
            }
            Dictionary<string, object> parameters = Parameters(
                    "OfferID", offerItem.ItemId,
                    "IapID", customData.purchaseItem,
                    "GrantTriggerID", grantTrigger,
                    "Trigger", trigger,
                    "ChipBalance", chips);
            LogFacebookEvent(eventName, null, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }

    public static void Log_Offer_Expired(ItemInstance offerItem, OfferCustomData customData)
    {
        SafeInvoke(delegate
        {
            string eventName = "Offer_Expired";
            // The "Other" default is overwritten with null by TryGetValue when the key is absent,
            // which is why the null check below restores it.
            string grantTrigger = "Other";
            if (offerItem.CustomData != null)
            {
                offerItem.CustomData.TryGetValue("grantTriggerID", out grantTrigger);
            }
            if (grantTrigger == null)
            {
                grantTrigger = "Other";
            }
            Dictionary<string, object> parameters = Parameters(
                    "OfferID", offerItem.ItemId,
                    "IapID", customData.purchaseItem,
                    "GrantTriggerID", grantTrigger);
            LogFacebookEvent(eventName, null, parameters);
            PlayFabManager.LogEvent(eventName, parameters);
        });
    }
    #endregion

    #region Achievements


    public static void Log_Mastery_RingEarned(string buyinId, int ringNumber)
    {
        SafeInvoke(delegate
        {
            // Ring events go only to Facebook, with the buy-in id and the ring number as
            // parameters.
            LogFacebookEvent("Mastery_RingEarned", null, Parameters("BuyinId", buyinId, "RingNumber", ringNumber));
        });
    }

    public static void Log_Mastery_RingEarnedDialog(string action)
    {
        SafeInvoke(delegate
        {
            LogFacebookEvent("Mastery_RingEarnedDialog", null, Parameters("Action", action));
        });
    }

    #endregion

}
