/*
 * Runs the client side of an online match: buying a buy-in, finding a server through PlayFab
 * matchmaking or a local address, connecting a UNET NetworkClient, authenticating, and then
 * receiving moves, emotes, eliminations, kicks and rewards. One MonoBehaviour instance, stored in
 * Awake, holds the connection, counters and flags, and the static members forward to it, so Awake
 * must run before any static call. StartMatchmaking starts the purchase and Connect side by side.
 * Connect's matchmake result feeds ConnectNetworkClient, whose OnConnected handler starts
 * SendAuthRequest once the buy-in resolves, and OnAuthenticated or OnGameStartLoad then syncs the
 * board. The server address and buy-in are stored as JSON through LocalUserSettings so
 * ReconnectToPreviousGame can rejoin, and failures are reported through static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class ClientController : MonoBehaviour
{
    /// <summary>
    /// Filled in OnAuthenticated from the server's board message. StartMatchmaking does not reset
    /// it, so it keeps the previous match's config until the next authentication.
    /// </summary>
    private static GameModeConfig  s_gameConfig;
    /// <summary>
    /// Stays -1 until OnAuthenticated assigns the server's index. SendMove and SendEmote stamp
    /// outgoing messages with it, and OnReceivedMove compares against it.
    /// </summary>
    private static int             s_playerIndex       = -1;
    public static GameModeConfig   gameConfig { get { return s_gameConfig; } }
    public static int              playerIndex { get { return s_playerIndex; } }

    /// <summary>
    /// Moves through PurchasingBuyin, SearchingForMatch (matchmaking only, not for local networks),
    /// Connecting, WaitingForAuth and Connected. OnClientKicked and OnClientDisconnect set it back
    /// to Disconnected.
    /// </summary>
    private static ClientState     currentState          = ClientState.Disconnected;
    public static ClientState CurrentState
    {
        get { return currentState; }
    }

    /// <summary>
    /// Passed to OnError handlers. Purchase failures, matchmake HTTP codes and UNET errors are each
    /// mapped onto one of these values.
    /// </summary>
    public enum ClientError
    {
        None,
        BuyinFailed,               //Failed to purchase Buyin
        BuyinDown,                 //Buyin servers are down
        BuyinConnectFailed,        //Failed to connect to buyin servers
        MatchmakeFailed,           //Failed to get matchmake response from playfab
        MatchmakeDown,             //Playfab is down
        MatchmakeConnectFailed,    //Playfab returned 400, or failed to connect
        ServerConnectFailed,       //UNET could not connect
        ServerError,               //Server returned an error message
        ServerDisconnected,        //Disconnected unexpectedly
        Banned,                    //You got banned!!
        InsuffientFunds            //Not enough cash
    }

    public enum ClientState
    {
        Disconnected,
        PurchasingBuyin,
        SearchingForMatch,
        Connecting,
        WaitingForAuth,
        Connected
    }

    /// <summary>
    /// When true, Connect skips PlayFab and ConnectNetworkClient swaps whatever address it is given
    /// for the host and port fields below.
    /// </summary>
    [SerializeField]
    private bool isLocalNetwork;

    /// <summary>
    /// Connect overwrites this from PlayFab title data before every matchmake, so an Inspector
    /// value only lasts until then.
    /// </summary>
    [SerializeField]
    private string
        ServerBuild;

    /// <summary>
    /// Set by StartMatchmaking. Connect and ConnectNetworkClient check whether it contains "dev" to
    /// choose the dev build version and dev connection config.
    /// </summary>
    [SerializeField]
    private string
        GameMode;

    /// <summary>
    /// Chosen in StartMatchmaking from the stored PlayFab title ID and sent with the matchmake
    /// request.
    /// </summary>
    [SerializeField]
    private Region
        GameRegion;

    /// <summary>
    /// Copied from PlayFabManager at the start of matchmaking and sent as the auth ticket only when
    /// GameServerAuthTicket is empty.
    /// </summary>
    string
        SessionTicket;

    /// <summary>
    /// Comes from the matchmake result's ticket, or from the PlayFab session ticket when
    /// reconnecting.
    /// </summary>
    string
        GameServerAuthTicket;

    /// <summary>
    /// Sent with each outgoing move. It advances only when the server echoes back a move carrying
    /// this player's index, and resets to 0 at a new match, on authentication and on game start.
    /// </summary>
    uint
        moveCounter;

    /// <summary>
    /// Counts every move received from the server. It is re-seeded from the server's own count in
    /// OnAuthenticated and OnGameStartLoad.
    /// </summary>
    uint
        serverMoveCounter;

    /// <summary>
    /// Null whenever no client exists. Disconnect nulls it, and ConnectNetworkClient shuts down any
    /// old client before replacing it.
    /// </summary>
    NetworkClient _network;

    /// <summary>
    /// Set in Awake. Most static members dereference it with no null check; only SendMove and
    /// RetryCount test it.
    /// </summary>
    private static ClientController sharedController;

    /// <summary>
    /// Returns -1 before Awake has run. Otherwise it counts RetryMatchmaking calls since the last
    /// StartMatchmaking reset it to 0.
    /// </summary>
    public static int RetryCount
    {
        get
        {
            if (sharedController == null)
            {
                return -1;
            }
            return sharedController.retryCount;
        }
    }

    /// <summary>
    /// Raised from OnReceivedEmote with the decoded message.
    /// </summary>
    public static event Action<EmoteMessage> OnEmote;

    /// <summary>
    /// Carries the integer value read from the server's elimination message.
    /// </summary>
    public static event Action<int> OnPlayerEliminated;

    /// <summary>
    /// Carries the kick reason string; OnError(ServerError) follows it.
    /// </summary>
    public static event Action<string> OnKicked;

    /// <summary>
    /// The networking-error and disconnect handlers raise it after OnError. StartMatchmaking also
    /// listens to it while a purchase is pending.
    /// </summary>
    public static event Action OnDisconnected;

    /// <summary>
    /// Raised only after a reconnect authenticates, in place of the ready message that a first
    /// connection sends.
    /// </summary>
    public static event Action OnReadyToStart;

    public static event Action<ClientError> OnError;

    public static bool isConnected
    {
        get
        {
            // Needs sharedController to be set. It is true only while a client exists and its
            // connection reports connected.
            return sharedController._network != null &&
                    sharedController._network.connection != null &&
                    sharedController._network.connection.isConnected;
        }
    }

    /// <summary>
    /// Records the host asked for by the latest ConnectNetworkClient call, before any local-network
    /// override. The error handlers report it.
    /// </summary>
    public static string CurrentURL { get; private set; }

    public static int    CurrentPort { get; private set; }
    
    /// <summary>
    /// Set by Disconnect and LoseConnection and cleared by Connect. OnClientDisconnect skips its
    /// failure analytics when this is set.
    /// </summary>
    private bool         UserInitiatedDisconnect = false;

    private int retryCount = 0;

    /// <summary>
    /// Only JsonProperty members are serialized. Each property setter that changes a value calls
    /// Save at once, so the copy in LocalUserSettings follows every edit.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ReconnectInfo
    {
        [JsonProperty]
        private string _url;

        [JsonProperty]
        private int _port = -1;

        [JsonProperty]
        private string _buyinID;

        /// <summary>
        /// Refreshed on every Save; timeSinceConnected measures from it.
        /// </summary>
        [JsonProperty]
        private DateTime _timeStamp;

        /// <summary>
        /// Only Save's argument sets it, so any Save without an argument, including those from the
        /// setters, clears it.
        /// </summary>
        [JsonProperty]
        private bool _backgrounded;

        /// <summary>
        /// Assigning this field does not save by itself. OnClientDisconnect increments it, and the
        /// value is persisted by the next Save.
        /// </summary>
        [JsonProperty]
        public int disconnectCount = 0;

        [JsonProperty]
        public string url
        {
            get
            {
                return _url;
            }
            set
            {
                // Comparing first means assigning the same url again writes nothing and leaves the
                // timestamp as it was.
                if(_url != value)
                {
                    _url = value;
                    Save();
                }
                
            }
        }

        [JsonProperty]
        public int port
        {
            get
            {
                return _port;
            }
            set
            {
                if ( _port != value )
                {
                    _port = value;
                    Save();
                }
            }
        }

        [JsonProperty]
        public string buyinID
        {
            get
            {
                return _buyinID;
            }
            set
            {
                if ( _buyinID != value )
                {
                    _buyinID = value;
                    Save();
                }
            }
        }

        public bool backgrounded
        {
            get { return _backgrounded; }
        }

        /// <summary>
        /// Stamps the current UTC time and overwrites the stored JSON with the whole object.
        /// Because wasBackgrounded defaults to false, an ordinary save clears the backgrounded
        /// flag.
        /// </summary>
        public void Save(bool wasBackgrounded = false)
        {
            _backgrounded = wasBackgrounded;
            _timeStamp = DateTime.UtcNow;
            LocalUserSettings.reconnectInfo = JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Writes the backing fields directly so that only one Save runs. The stored info then has
        /// no url and port -1, so CanAttemptReconnect fails.
        /// </summary>
        public void Clear()
        {
            disconnectCount = 0;
            _url = null;
            _port = -1;
            _buyinID = null;
            _backgrounded = false;
            Save();

        }

        /// <summary>
        /// Measured from the last Save, not from the moment of connecting, so regular saves keep it
        /// small while a match is live.
        /// </summary>
        public TimeSpan timeSinceConnected
        {
            get
            {
                return (DateTime.UtcNow - _timeStamp);
            }
        }

        /// <summary>
        /// Every condition must hold. For example, a url, port 7777 and a buy-in ID saved 40
        /// seconds ago with the board still running gives true. The same data saved 70 seconds ago
        /// gives TotalMinutes of about 1.17 and returns false, and so does the default port of -1.
        /// </summary>
        public bool CanAttemptReconnect()
        {
            bool hasUrl             = !string.IsNullOrEmpty( url );
            bool hasPort            = this.port > 0;
            bool hasBuyin           = !string.IsNullOrEmpty(buyinID);
            bool isUnderMaxThreshold= timeSinceConnected.TotalMinutes < 1;
            bool isGameFinished     = GameBoardManager.gameBoard != null && GameBoardManager.gameBoard.state == GameBoardState.Finished;

            bool canAttemptReconnect = hasUrl && hasPort && hasBuyin && isUnderMaxThreshold && !isGameFinished;

            Debug.LogFormat("ClientController.CanAttemptReconnect: canAttemptReconnect={0} hasUrl={1} hasPort={2} hasBuyin={3} isUnderMaxThreshold={4} isGameFinished={5}",
                canAttemptReconnect,
                hasUrl,
                hasPort,
                hasBuyin,
                isUnderMaxThreshold,
                isGameFinished );

            return canAttemptReconnect;
        }
    }

    private static ReconnectInfo _reconnectInfo;
    /// <summary>
    /// Loads once and caches the result, so later changes to LocalUserSettings are not re-read.
    /// Missing or malformed JSON gives a fresh, empty object, and the parse failure is logged.
    /// </summary>
    public static ReconnectInfo reconnectInfo
    {
        get
        {
            if ( _reconnectInfo == null )
            {
                // Attempt to deserialize  raw info if present, otherwise create new info.
                if ( string.IsNullOrEmpty( LocalUserSettings.reconnectInfo ) )
                {
                    _reconnectInfo = new ReconnectInfo();
                }
                else
                {
                    try
                    {
                        _reconnectInfo = JsonConvert.DeserializeObject<ReconnectInfo>(LocalUserSettings.reconnectInfo);
                    }
                    catch ( Exception e )
                    {
                        Debug.LogWarningFormat( "Failed to deserialize reconnect info, error: '{0}' info '{1}'", e.Message, LocalUserSettings.reconnectInfo );
                        _reconnectInfo = new ReconnectInfo();
                    }
                }

                
            }

            return _reconnectInfo;
        }
    }

    /// <summary>
    /// Holds the reward string from OnRewarded. StartMatchmaking clears it, so a new match never
    /// reports the old reward.
    /// </summary>
    private string                          LastReward      = null;
    /// <summary>
    /// Seconds GetLastRewardCR waits for a reward before giving up.
    /// </summary>
    private const float                     rewardTimeout   = 1.0f;

    /// <summary>
    /// Calls the handler at once if a reward has already arrived. Otherwise a coroutine on the
    /// shared instance waits for one, so the handler may run on a later frame.
    /// </summary>
    public static void GetLastReward(Action<string> handler)
    {
        if (!string.IsNullOrEmpty(sharedController.LastReward))
        {
            handler(sharedController.LastReward);
        }
        else
        {
            sharedController.StartCoroutine(sharedController.GetLastRewardCR(handler));
        }
    }

    /// <summary>
    /// Polls once per frame using unscaled time, so a paused timeScale does not stall it. If the
    /// reward arrives after 0.4 seconds, the handler gets it then. If none arrives within 1.0
    /// second, the handler gets null.
    /// </summary>
    private IEnumerator GetLastRewardCR(Action<string> handler)
    {
        var startTime = Time.unscaledTime;
        while (string.IsNullOrEmpty(LastReward) && Time.unscaledTime - startTime < rewardTimeout)
        {
            yield return null;
        }

        handler(LastReward);
    }

    /// <summary>
    /// The last instance to wake becomes the shared one. DontDestroyOnLoad keeps the connection
    /// alive across scene loads.
    /// </summary>
    private void Awake()
    {
        sharedController = this;
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// OnReceivedMove fills it and GetQueuedMove drains it. Dequeue throws on an empty queue, so
    /// callers check HasQueuedMoves first. StartMatchmaking replaces the queue and Disconnect
    /// empties it.
    /// </summary>
    private Queue<Move> netMoveQueue = new Queue<Move>();

    /* Test values*/
    [SerializeField]
    private string host = "localhost";

    /// <summary>
    /// Used only with isLocalNetwork; ConnectNetworkClient then connects to the host above and this
    /// port whatever it was passed.
    /// </summary>
    [SerializeField]
    private int port = 7777;

    /// <summary>
    /// Unscaled time of the last reconnect save, or of resuming from a pause. Update compares
    /// against it.
    /// </summary>
    private float                           lastUpdateTime  = 0;

    private const float                     SaveReconnectSpan   = 1.0f;

    /// <summary>
    /// Set each time Connect runs. The matchmake-call and first-game analytics measure from it.
    /// </summary>
    private float startMatchmakingTime;

    /// <summary>
    /// Waiting holds SendAuthRequest back. Success lets authentication go ahead. Failure stops
    /// StartMatchmaking from calling Connect if the failure is already known, and otherwise makes
    /// SendAuthRequest disconnect.
    /// </summary>
    private enum BuyinStatus
    {
        None,
        Waiting,
        Success,
        Failure,
    }

    private BuyinStatus currentBuyinStatus = BuyinStatus.None;

    /// <summary>
    /// Set when the purchase starts. Both the purchase duration and the total time to game start
    /// are measured from it.
    /// </summary>
    private float buyinStartTime = 0.0f;
    private float initialConnectTime;
    /// <summary>
    /// Reset at each ConnectNetworkClient and set in OnConnected. The error handlers use it to tell
    /// a failed connect from a dropped connection.
    /// </summary>
    private bool initialConnectionSucceeded;
    private bool authenticationSucceeded;
    /// <summary>
    /// True only for ReconnectToPreviousGame. It skips first-match analytics, bypasses the buy-in
    /// check in SendAuthRequest, and makes OnAuthenticated raise OnReadyToStart instead of sending
    /// ready.
    /// </summary>
    private bool isReconnect;
    /// <summary>
    /// Set by CancelMatchmaking before a connection exists and cleared by Connect. The PlayFab
    /// callbacks check it so that a late answer is dropped.
    /// </summary>
    private bool matchmakingCancelled;
    private float AuthStartTime;
    /// <summary>
    /// Set just before the ready message is sent; OnGameStartLoad measures the wait for the start
    /// message from it.
    /// </summary>
    private float ReadyTime;

    private void Update()
    {
        // Saves the reconnect timestamp at most once per SaveReconnectSpan while connected.
        // CanAttemptReconnect rejects data older than a minute, so these regular saves keep a live
        // match rejoinable.
        if (isConnected && Time.unscaledTime - lastUpdateTime > SaveReconnectSpan)
        {
            SaveReconnectInfo();
        }
    }

    /// <summary>
    /// On pause it saves with the backgrounded flag set, whether or not a game is connected. On
    /// resume it only moves lastUpdateTime forward, so the next Update save, which would clear the
    /// flag, waits at least one more second. A resume at t=100 allows no save before t&gt;101.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if(isPaused)
            SaveReconnectInfo(backgrounded: true );
        else
        {
            Debug.Log("ClientController.OnApplicationPause: delaying next save");
            lastUpdateTime = Time.unscaledTime;
        }
    }

    private void SaveReconnectInfo(bool backgrounded = false)
    {
        Debug.Log("ClientController.SaveReconnectInfo()");
        // Every call also refreshes the ReconnectInfo timestamp, which keeps timeSinceConnected
        // under a minute.
        reconnectInfo.Save(wasBackgrounded: backgrounded);
        lastUpdateTime = Time.unscaledTime;
    }

    /// <summary>
    /// Logs and returns when the controller or client is missing. It sends the move with the
    /// current moveCounter, and the counter only advances when the server echoes this player's move
    /// back.
    /// </summary>
    public static void SendMove(Move move)
    {
        if (sharedController == null)
        {
            Debug.LogError("ClientController.sharedController is null");
            return;
        }

        if (sharedController._network == null )
        {
            Debug.LogError("ClientController.sharedController._network is null");
            return;
        }

        
        move.playerId = playerIndex;
        sharedController._network.Send(GameServerMsgTypes.ClientMove, new MoveEnvelope(move, sharedController.moveCounter));
    }

    /// <summary>
    /// Unlike SendMove this has no null checks, so it needs an existing client.
    /// </summary>
    public static void SendEmote(EmoteID id)
    {
        sharedController._network.Send(GameServerMsgTypes.SendEmote, new EmoteMessage(){emoteID = id, playerID = ClientController.playerIndex});
    }

    public static bool HasQueuedMoves()
    {
        return sharedController.netMoveQueue.Count > 0;
    }

    public static Move GetQueuedMove()
    {
        return sharedController.netMoveQueue.Dequeue();
    }

    /// <summary>
    /// Disconnects any old client, clears stored reconnect data and resets the counters, queue,
    /// retry count and reward. It then starts the buy-in purchase and matchmaking side by side.
    /// completionHandler gets true only if the purchase succeeded and neither OnDisconnected nor
    /// OnError fired while it was pending.
    /// </summary>
    public static void StartMatchmaking(string mode, Action<bool> completionHandler = null)
    {
        if (sharedController._network != null)
        {
            Debug.Log("StartMatchmaking found existing connection, disconnecting...");
            Disconnect();
        }

        //Leave a prvious match if needed
        reconnectInfo.Clear();

        sharedController.moveCounter            = 0;
        sharedController.serverMoveCounter      = 0;
        sharedController.netMoveQueue           = new Queue<Move>();
        sharedController.retryCount             = 0;
        sharedController.LastReward             = null;

        //Connect
        sharedController.SessionTicket          = PlayFabManager.SessionTicket;
        sharedController.GameMode               = mode;
        // The region is USEast only when the stored title ID equals this exact literal; every
        // other ID gets USCentral.
        if (LocalUserSettings.lastPlayFabTitleId == "YOUR_PLAYFAB_TITLE_ID")
        {
            sharedController.GameRegion = Region.USEast;
        }
        else
        {
            sharedController.GameRegion = Region.USCentral;
        }
        // Waiting is set before the purchase starts, so SendAuthRequest holds even if the server
        // connection finishes first.
        sharedController.currentBuyinStatus     = BuyinStatus.Waiting;

        Debug.LogFormat("Purchasing buyin for mode {0} for {1} cash", LeagueManager.currentBuyin.id, LeagueManager.currentBuyin.softCurrencyPrice.amount);
        currentState                            = ClientState.PurchasingBuyin;

        sharedController.buyinStartTime = Time.unscaledTime;

        bool disconnectedDuringPuchase = false;

        // These closures mark a disconnect or error that happens during the purchase. That
        // includes the OnError this callback raises itself, which then also makes
        // completionHandler return false.
        Action disconnectDelegate = () =>
        {
            disconnectedDuringPuchase = true;
        };

        OnDisconnected += disconnectDelegate;

        Action<ClientError> errorDelegate = (e) =>
        {
            disconnectedDuringPuchase = true;
        };

        OnError += errorDelegate;


        
        
        //try to buy in
        PurchaseManager.Purchase("Buyins", "default", LeagueManager.currentBuyin.id, "MainMenu", "Panel", result =>
        {
            if (!result.isError)
            {
                LocalUserSettings.LastPurchasedBuyIn = LeagueManager.currentBuyin.id;
                sharedController.currentBuyinStatus = BuyinStatus.Success;
            }
            else
            {
                sharedController.currentBuyinStatus = BuyinStatus.Failure;
                Debug.LogErrorFormat("Failed to purchase buyin {0} error {1}", LeagueManager.currentBuyin.id, result.ErrorMessage);
                // BuyinFailed is the default. Server-down, client-error, banned and
                // insufficient-funds results map to their own codes, and any other error type
                // keeps the default.
                var code = ClientError.BuyinFailed;
                if (result.ErrorType == PurchaseResult.Error.HttpServerDown)
                {
                    code = ClientError.BuyinDown;
                }
                else if (result.ErrorType == PurchaseResult.Error.HttpClientError)
                {
                    code = ClientError.BuyinConnectFailed;
                }
                else if (result.ErrorType == PurchaseResult.Error.PfAccountBanned)
                {
                    code = ClientError.Banned;
                }
                else if (result.ErrorType == PurchaseResult.Error.InsuffientFunds)
                {
                    code = ClientError.InsuffientFunds;
                }

                if (OnError != null)
                {
                    OnError(code);
                }
            }

            AnalyticsManager.Log_Matchmaking_1_PurchaseBuyin(Time.unscaledTime - sharedController.buyinStartTime, result.ErrorType.ToString());


            // Unsubscribing here stops these closures from outliving this purchase and affecting
            // later attempts.
            OnDisconnected  -= disconnectDelegate;
            OnError         -= errorDelegate;

            if (completionHandler != null)
            {
                completionHandler(!result.isError && !disconnectedDuringPuchase);
            }
        });

        // Connect runs while the purchase is still pending. It is skipped only if the callback has
        // already reported failure by the time this line runs.
        if (sharedController.currentBuyinStatus != BuyinStatus.Failure)
        {
            sharedController.Connect();
        }
    }

    /// <summary>
    /// Repeats only the matchmake-and-connect step, with the existing GameMode. It does not buy in
    /// again or reset any other state.
    /// </summary>
    public static void RetryMatchmaking()
    {
        sharedController.retryCount++;
        sharedController.Connect();
    }

    /// <summary>
    /// Returns true when matchmaking stopped locally. Returns false either when a cancel request
    /// was sent to the server, whose answer comes later, or when the game has already started and
    /// cancelling is refused.
    /// </summary>
    public static bool CancelMatchmaking()
    {
        Debug.Log("Canceling Matchmaking");
        //if we aren't connected yet, don't bother asking the server to cancel
        if (!isConnected)
        {
            Debug.Log("Not connected yet, stop matchmaking immediately");
            sharedController.matchmakingCancelled = true;
            Leave();
            return true;
        }
        else
        {
            if (AppController.State != AppController.ApplicationState.GameInProgress)
            {
                Debug.Log("Already connected, asking the server to let us cancel");
                sharedController.SendCancelRequest();
                return false;
            }
            else
            {
                Debug.Log("Cannot cancel matchmaking, game is started");
                return false;
            }
        }
    }

    
    /// <summary>
    /// Clears stored reconnect data before asking the server, so a cancelled match is not offered
    /// for rejoining.
    /// </summary>
    void SendCancelRequest()
    {
        if (!isConnected)
        {
            /* Not Connected to a Server, Probably in a Disconnected State */
            return;
        }

        reconnectInfo.Clear();


        _network.connection.Send(GameServerMsgTypes.PlayerCancelMatchmaking, new EmptyMessage());
    }

    /// <summary>
    /// Does nothing unless the stored info passes CanAttemptReconnect. It restores the buy-in and
    /// location from the saved buy-in ID and uses the PlayFab session ticket as the auth ticket. It
    /// then connects straight to the saved address with the reconnect flag, skipping purchase and
    /// matchmaking.
    /// </summary>
    public static void ReconnectToPreviousGame()
    {
        if ( reconnectInfo.CanAttemptReconnect() )
        {
            if ( sharedController._network != null )
            {
                Debug.Log("ReconnectToPreviousGame found existing connection, disconnecting...");
                Disconnect();
            }

            string url = reconnectInfo.url;
            int    port = reconnectInfo.port;
            string buyinID = reconnectInfo.buyinID;

            Debug.LogFormat("Reconnect to {0}:{1} buyin {2}", url, port, buyinID);

            LeagueManager.currentBuyin = LeagueManager.GetBuyin( buyinID );
            LocationManager.currentLocation = LocationManager.GetLocation(LeagueManager.currentBuyin.location);
            sharedController.GameServerAuthTicket = PlayFabManager.SessionTicket;
            sharedController.ConnectNetworkClient( url, port, true );

        }
        else
        {
            Debug.Log("ReconnectToPreviousGame: No outstanding network games");
        }
    }

    /// <summary>
    /// Clears the stored match first, so an intended exit cannot later be rejoined; Disconnect
    /// alone keeps it.
    /// </summary>
    public static void Leave()
    {
        reconnectInfo.Clear();
        Disconnect();
    }

    //Any movement toward matchmaking or a game should check this first and call it if theres a chance one is still active
    public static void Disconnect()
    {
        sharedController.UserInitiatedDisconnect = true;

        Debug.Log("cleanup and disconnect from server");
        sharedController.netMoveQueue.Clear();

        if (sharedController._network == null)
        {
            Debug.LogError("Attempted to disconnect when not connected");
        }
        else
        {
            try
            {
                if (sharedController._network.isConnected)
                {
                    sharedController._network.Disconnect();
                }

                sharedController._network.Shutdown();
            }
            catch (Exception e)
            {
                Debug.LogErrorFormat("Exception disconnecting from server: {0}", e.Message);
            }
            sharedController._network = null;
        }
    }

    /// <summary>
    /// Does nothing unless the client is connected, and it needs a non-null client. It calls
    /// OnClientDisconnect directly with a null message. Because the disconnect is flagged as
    /// intended, that handler skips failure analytics but still raises OnError and OnDisconnected.
    /// </summary>
    public static void LoseConnection()
    {
        sharedController.UserInitiatedDisconnect = true;

        if (sharedController._network.isConnected)
        {
            sharedController._network.Disconnect();
            sharedController.OnClientDisconnect(null);
        }
    }

    /// <summary>
    /// Chooses the server build, using the dev build when GameMode contains "dev". It resets the
    /// cancel and intended-disconnect flags and keeps the screen awake until OnClientDisconnect
    /// restores the system setting. It then either connects locally or asks PlayFab to matchmake.
    /// </summary>
    private void Connect()
    {
        startMatchmakingTime = Time.unscaledTime;

        AnalyticsManager.Log_Matchmaking_StartedSearch(LeagueManager.currentBuyin.id, LeagueManager.currentMode.id);

        sharedController.ServerBuild = PlayFabManager.TitleData.serverBuilds.ServerBuildVersion;


        if (GameMode.Contains("dev"))
        {
            sharedController.ServerBuild = PlayFabManager.TitleData.serverBuilds.DevBuildVersion;
        }

        UserInitiatedDisconnect = false;
        matchmakingCancelled = false;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        if (isLocalNetwork)
        {
            Debug.Log("Start Local Connect");
            ConnectNetworkClient( "localhost", 7777 );
        }
        else
        {
            currentState = ClientState.SearchingForMatch;
            Debug.LogFormat("Start Matchmake, game mode: {0}, region: {1}, build version: {2}", GameMode, GameRegion, ServerBuild);
            var request = new MatchmakeRequest
            {
                BuildVersion = ServerBuild,
                GameMode = GameMode,
                Region = GameRegion
            };
            Debug.LogFormat("Matchmake: {0}", request.ToJson());
            PlayFabClientAPI.Matchmake(request,
                matchMakeResult =>
                {
                    // A cancel while the matchmaker was answering leaves its answer unused.
                    if (matchmakingCancelled)
                        return;

                    // A result with no server port falls back to 7777.
                    var port = matchMakeResult.ServerPort ?? 7777;
                    GameServerAuthTicket = matchMakeResult.Ticket;
                    
                    string lobbyHostname = matchMakeResult.ServerHostname;
                    AnalyticsManager.Log_Matchmaking_2_MatchmakingCall(Time.unscaledTime - startMatchmakingTime, "None");
                    ConnectNetworkClient(lobbyHostname, port);
                },
                    error =>
                {
                    if (matchmakingCancelled)
                        return;

                    Debug.LogErrorFormat("{0}: {1} - {2}", error.HttpCode, error.Error, error.ErrorMessage);
                    var code = ClientError.MatchmakeFailed;
                    
                    // Example: HTTP 503 gives MatchmakeDown, 404 gives MatchmakeConnectFailed, and
                    // a code below 400 stays MatchmakeFailed. An AccountBanned error overrides the
                    // HTTP-based choice in every case.
                    if (error.HttpCode >= 500)
                    {
                        code = ClientError.MatchmakeDown;
                    }
                    else if (error.HttpCode >= 400)
                    {
                        code = ClientError.MatchmakeConnectFailed;
                    }

                    if (error.Error == PlayFabErrorCode.AccountBanned)
                    {
                        code = ClientError.Banned;
                    }

                    AnalyticsManager.Log_Matchmaking_2_MatchmakingCall(Time.unscaledTime - startMatchmakingTime, error.Error.ToString());
                    InstrumentationManager.Log_Client_Matchmaking_Api_Failure(error.Error);
                    
                    if (OnError != null)
                    {
                        OnError(code);
                    }
                }, null, null);
        }
    }

    /// <summary>
    /// Waits the given number of seconds in scaled time, then connects to the given host and port.
    /// </summary>
    private IEnumerator ConnectNetworkClientDelayed(float delay, string host = "localhost", int port = 7777)
    {
        yield return new WaitForSeconds(delay);
        ConnectNetworkClient(host, port);
    }

    public static bool AuthenticationSucceeded
    {
        get { return sharedController.authenticationSucceeded; }
    }

    /// <summary>
    /// Shuts down any previous client and builds a config from title data, using the dev config for
    /// dev modes. If that config has no channels it adds one ReliableSequenced channel, then
    /// validates it. Any exception, such as missing title data or a config that fails validation,
    /// falls back to SharedNetworkConfig.config.
    /// </summary>
    private void ConnectNetworkClient(string host="localhost", int port=7777, bool reconnect = false)
    {
        currentState = ClientState.Connecting;
        CurrentURL = host;
        CurrentPort = port;

        initialConnectTime = Time.unscaledTime;
        initialConnectionSucceeded = false;

        isReconnect = reconnect;

        if (_network != null)
        {
            Debug.Log("Previous connection found, shutting it down");
            _network.Shutdown();
        }

        _network = new NetworkClient();
        ConnectionConfig config = null;

        try
        {
            config = PlayFabManager.TitleData.serverBuilds.ConnectionConfig.connectionConfig;

            if (GameMode.Contains("dev"))
            {
                config = PlayFabManager.TitleData.serverBuilds.DevConnectionConfig.connectionConfig;
            }

            if (config.ChannelCount == 0)
            {
                config.AddChannel(QosType.ReliableSequenced);
            }
            ConnectionConfig.Validate(config);

            Debug.LogFormat("Connection config is valid: {0}", Newtonsoft.Json.JsonConvert.SerializeObject(config, Newtonsoft.Json.Formatting.Indented));
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            config = SharedNetworkConfig.config;
        }


        // The second argument is the maximum number of connections.
        _network.Configure(config, 8);

        // Handlers are registered before Connect, so the connect, error and disconnect callbacks
        // are all caught.
        _network.RegisterHandler(MsgType.Connect, OnConnected);
        _network.RegisterHandler(MsgType.Error, OnClientNetworkingError);
        _network.RegisterHandler(MsgType.Disconnect, OnClientDisconnect);
        _network.RegisterHandler(GameServerMsgTypes.OnAuthenticated, OnAuthenticated);
        _network.RegisterHandler(GameServerMsgTypes.GameStart, OnGameStartLoad);
        _network.RegisterHandler(GameServerMsgTypes.ServerMove, OnReceivedMove);
        _network.RegisterHandler(GameServerMsgTypes.ShowEmote, OnReceivedEmote);
        _network.RegisterHandler(GameServerMsgTypes.PlayerEliminated, OnReceivedElimination);
        _network.RegisterHandler(GameServerMsgTypes.Kicked, OnClientKicked);
        _network.RegisterHandler(GameServerMsgTypes.Rewarded, OnRewarded);

        // This runs after CurrentURL and CurrentPort were recorded, so those keep the address that
        // was asked for.
        if (isLocalNetwork)
        {
            host = this.host;
            port = this.port;
        }

        _network.Connect(host,port);
        Debug.LogFormat("Network Client Created, waiting for connection on ServerHost:{0} Port:{1}", host, port);
    }

    /// <summary>
    /// Only logs the message it receives.
    /// </summary>
    private void OnListen(NetworkMessage netMsg)
    {
        Debug.LogFormat("OnListen: {0}", netMsg);
    }

    // Callback from the Server on move being recieved
    private void OnReceivedMove(NetworkMessage netMsg)
    {
        // An unreadable move shows a blocking error dialog and is dropped without counting.
        var message = netMsg.ReadMessage<MoveEnvelope>();
        if (message == null)
        {
            Debug.LogErrorFormat("NetworkGameBoard.OnReceivedMove: failed to read move from message {0}", netMsg);
            ErrorDialog.Show("Network Error: Please update your app, if the problem persists contact support");
            return;
        }

        serverMoveCounter++;
        var move = message.GetMove();
        // Example: with playerIndex 2, an echoed move from player 2 advances moveCounter, while a
        // move from player 0 only raises serverMoveCounter. The reconnect save afterwards
        // refreshes the timestamp on every move.
        if (move.playerId == playerIndex)
        {
            sharedController.moveCounter++;
        }
        netMoveQueue.Enqueue(move);
        SaveReconnectInfo();
    }

    private void OnReceivedEmote(NetworkMessage netMsg)
    {
        EmoteMessage emote = netMsg.ReadMessage<EmoteMessage>();
        if (emote == null)
        {
            Debug.LogErrorFormat("Failed to read emote from message: '{0}' on connection '{1}'", netMsg.msgType, netMsg.conn.connectionId);
            return;
        }

        if (OnEmote != null)
        {
            OnEmote(emote);
        }
    }

    /// <summary>
    /// Stores the reward for GetLastReward; a waiting coroutine picks it up on its next frame. An
    /// unreadable message is logged and leaves the previous value.
    /// </summary>
    private void OnRewarded(NetworkMessage netMsg)
    {
        var reward = netMsg.ReadMessage<StringMessage>();
        if (reward == null)
        {
            Debug.LogErrorFormat("Failed to read reward from message: '{0}' on connection '{1}'", netMsg.msgType, netMsg.conn.connectionId);
            return;
        }
        Debug.LogFormat("Recieved Reward {0}", reward.value);
        LastReward = reward.value;
    }

    private void OnReceivedElimination(NetworkMessage netMsg)
    {
        // An unreadable message is logged and raises no event.
        IntegerMessage elimination = netMsg.ReadMessage<IntegerMessage>();
        if (elimination == null)
        {
            Debug.LogErrorFormat("Failed to read elimination from message: '{0}' on connection '{1}'", netMsg.msgType, netMsg.conn.connectionId);
            return;
        }

        if (OnPlayerEliminated != null)
        {
            OnPlayerEliminated(elimination.value);
        }
    }

    /// <summary>
    /// Records that the connection came up. Lobby-connect timing is logged only on a first connect,
    /// not a reconnect. Authentication is sent from a coroutine because it may have to wait for the
    /// buy-in.
    /// </summary>
    private void OnConnected(NetworkMessage netMsg)
    {
        Debug.LogFormat("Connected to server after {0} seconds", Time.unscaledTime - initialConnectTime);
        initialConnectionSucceeded = true;

        if (!isReconnect)
        {
            AnalyticsManager.Log_Matchmaking_3_ConnectToLobby(Time.unscaledTime - initialConnectTime, "None");
        }

        //send match information for authentication;
        StartCoroutine(SendAuthRequest());
    }


    IEnumerator SendAuthRequest()
    {
        //for reconnect wait for buyin status, since we don't want to buy in again
        while (currentBuyinStatus == BuyinStatus.Waiting)
        {
            yield return null;
        }

        // Authentication goes ahead only after a successful buy-in, or on a reconnect, and only
        // while a buy-in is selected and the client still exists. Otherwise the connection is
        // dropped.
        if ( ( isReconnect
               || currentBuyinStatus == BuyinStatus.Success)
          && LeagueManager.currentBuyin != null
          && _network       != null )
        {
            Debug.Log("Sending Authentication request");
            
            if (!isReconnect)
            {
                AuthStartTime = Time.unscaledTime;
            }

            currentState = ClientState.WaitingForAuth;
            authenticationSucceeded = false;
            _network.Send(GameServerMsgTypes.Authenticate,
                new AuthTicketMessage()
                {
                    PlayFabId = PlayFabManager.PlayFabId,
                    AuthTicket = string.IsNullOrEmpty( GameServerAuthTicket ) ? SessionTicket : GameServerAuthTicket,
                    BuyInID = LeagueManager.currentBuyin.id,
                    IsLocal = isLocalNetwork,
                }
            );
        }
        else
        {
            Disconnect();
        }
    }

    private void OnAuthenticated(NetworkMessage netMsg)
    {
        // The state becomes Connected before the message is read, so it stays Connected even when
        // the message cannot be read.
        currentState = ClientState.Connected;

        GameBoardInfoMessage message = netMsg.ReadMessage<GameBoardInfoMessage>();
        if (message == null)
        {
            Debug.LogErrorFormat("Failed to read GameBoardInfoMessage from message: '{0}' on connection '{1}'", netMsg.msgType, netMsg.conn.connectionId);
            return;
        }

        authenticationSucceeded = true;
        s_playerIndex           = message.playerIndex;
        // The index and config are stored before StartRemoteGame, so the new board can read them.
        s_gameConfig = message.GetGameBoard().config;
        AnalyticsManager.Log_FTUE_StartedFirstGame((int)(Time.unscaledTime - startMatchmakingTime));

        GameBoardManager.StartRemoteGame( s_gameConfig );


        var nGameBoard = GameBoardManager.gameBoard as NetworkGameBoard;
        if (nGameBoard == null)
        {
            Debug.LogError("GameBoard is not a networked gameboard");
            return;
        }
        
        if (isReconnect)
        {
            nGameBoard.isReconnect = true;
        }

        nGameBoard.SyncToRemoteBoard( message.GetGameBoard() );

        // Move counting restarts from the server's count, and this client's echo count starts over
        // at zero.
        serverMoveCounter = message.moveCounter;
        moveCounter = 0;
        
        Debug.LogFormat("Sending Client Ready, ID is {0}", s_playerIndex);

        // A first connection tells the server it is ready. A reconnect raises OnReadyToStart so
        // the listener decides when to continue.
        if (!isReconnect)
        {
            AnalyticsManager.Log_Matchmaking_4_Authentication(Time.unscaledTime - AuthStartTime, true);
            ReadyTime = Time.unscaledTime;
            SendReady();
        }
        else
        {
            if (OnReadyToStart != null)
            {
                OnReadyToStart();
            }
        }
    }

    /// <summary>
    /// Only logs a warning when not connected.
    /// </summary>
    public static void SendReady()
    {
        if (isConnected)
        {
            sharedController._network.Send(GameServerMsgTypes.ReadyToStart, new EmptyMessage());
        }
        else
        {
            Debug.LogWarning("Tried to send ready message when not connected");
        }
    }

    /// <summary>
    /// Logs the failure in one of three ways: a failed reconnect, a failed first connect, or a lost
    /// established connection. It then tears the client down and raises OnError, choosing
    /// ServerDisconnected if the connection had come up and ServerConnectFailed if not, and finally
    /// OnDisconnected.
    /// </summary>
    private void OnClientNetworkingError(NetworkMessage netMsg)
    {
        var error = netMsg.ReadMessage<ErrorMessage>();
        Debug.LogErrorFormat("Oops Something went wrong. ErrorCode:{0}", error.errorCode);
        var networkError = (NetworkError)error.errorCode;

        if (isReconnect)
        {
            InstrumentationManager.Log_Client_FailedToReconnectToServer(reconnectInfo.url, reconnectInfo.port, LeagueManager.currentMode, error.errorCode);
        }
        else if (!initialConnectionSucceeded)
        {
            AnalyticsManager.Log_Matchmaking_3_ConnectToLobby(Time.unscaledTime - initialConnectTime, networkError.ToString());
            InstrumentationManager.Log_Client_FailedToConnectToServer(CurrentURL, CurrentPort, LeagueManager.currentMode, error.errorCode);
        }
        else
        {
            InstrumentationManager.Log_Client_LostConnectionToServer(CurrentURL, CurrentPort, LeagueManager.currentMode, "NetworkError", error.errorCode);
        }

        Disconnect();

        if (OnError != null)
        {
            OnError(initialConnectionSucceeded ? ClientError.ServerDisconnected : ClientError.ServerConnectFailed);
        }

        if (OnDisconnected != null)
        {
            OnDisconnected();
        }
    }

    /// <summary>
    /// Sets the state to Disconnected even when the reason cannot be read. Stored reconnect data is
    /// cleared so the kicked match is not rejoined. This handler does not tear the client down
    /// itself.
    /// </summary>
    private void OnClientKicked(NetworkMessage netMsg)
    {
        currentState = ClientState.Disconnected;

        Debug.Log("Kicked From Server");
        var kickReason = netMsg.ReadMessage<StringMessage>();
        if (kickReason == null)
        {
            Debug.LogErrorFormat("Failed to read kick message from message: '{0}' on connection '{1}'", netMsg.msgType, netMsg.conn.connectionId);
            return;
        }

        InstrumentationManager.Log_Client_LostConnectionToServer(CurrentURL, CurrentPort, LeagueManager.currentMode, "Kicked", null);

        //Cleanup paused matches
        reconnectInfo.Clear();

        var board = GameBoardManager.gameBoard;
        if (board != null)
        {
            // The kick counts as idle only when the reason equals this exact string.
            AnalyticsManager.Log_Gameplay_PlayerKicked(kickReason.value == "STRING_NETWORK_KICKED_IDLE", board.myPlayer.rank, board.CurrentRound);
            AnalyticsManager.Log_Gameplay_PlayerDisconnected(board.myPlayer.rank, board.CurrentRound);
        }
        else
        {
            AnalyticsManager.Log_Gameplay_PlayerKicked(kickReason.value == "STRING_NETWORK_KICKED_IDLE", -1, -1);
        }

        if (OnKicked != null)
        {
            OnKicked(kickReason.value);
        }

        if (OnError != null)
        {
            OnError(ClientError.ServerError);
        }
    }

    /// <summary>
    /// Runs for UNET disconnects and, with a null message, from LoseConnection. Failure analytics
    /// run only when the disconnect was not intended and a reconnect url is stored, which
    /// OnGameStartLoad sets. Teardown, the sleep-timeout restore, OnError(ServerDisconnected) and
    /// OnDisconnected happen in every case.
    /// </summary>
    private void OnClientDisconnect(NetworkMessage netMsg)
    {
        currentState = ClientState.Disconnected;

        Debug.LogFormat("Disconnected From Server after {0} seconds", Time.unscaledTime - initialConnectTime);
        if (netMsg != null)
        {
            Debug.LogFormat("Last error: '{0}', last message time: {1}", netMsg.conn.lastError, netMsg.conn.lastMessageTime);
        }
        
        if (!UserInitiatedDisconnect && !string.IsNullOrEmpty(reconnectInfo.url))
        {
            if (isReconnect)
            {
                InstrumentationManager.Log_Client_FailedToReconnectToServer(reconnectInfo.url, reconnectInfo.port, LeagueManager.currentMode, null);
            }
            else if (!initialConnectionSucceeded)
            {
                AnalyticsManager.Log_Matchmaking_3_ConnectToLobby(Time.unscaledTime - initialConnectTime, "FailedToConnect");
                InstrumentationManager.Log_Client_FailedToConnectToServer(CurrentURL, CurrentPort, LeagueManager.currentMode, null);
            }
            else
            {
                if (!authenticationSucceeded && !isReconnect)
                {
                    AnalyticsManager.Log_Matchmaking_4_Authentication(Time.unscaledTime - AuthStartTime, false);
                }
                InstrumentationManager.Log_Client_LostConnectionToServer(CurrentURL, CurrentPort, LeagueManager.currentMode, "Unexpected", null);
                // Only a dropped established connection counts here; failed connects and failed
                // reconnects leave the count alone.
                reconnectInfo.disconnectCount += 1;
            }

            var board = GameBoardManager.gameBoard;
            if (!isReconnect && board != null)
            {
                AnalyticsManager.Log_Gameplay_PlayerDisconnected(board.myPlayer.rank, board.CurrentRound);
            }
        }

        Disconnect();

        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        if (OnError != null)
        {
            OnError(ClientError.ServerDisconnected);
        }

        if (OnDisconnected != null)
        {
            OnDisconnected();
        }
    }

    private void OnGameStartLoad(NetworkMessage netMsg)
    {
        // An unreadable message is logged, and the game is not started.
        GameBoardInfoMessage message = netMsg.ReadMessage<GameBoardInfoMessage>();

        if (message == null)
        {
            Debug.LogErrorFormat("Failed to read GameBoardInfoMessage from message: '{0}' on connection '{1}'", netMsg.msgType, netMsg.conn.connectionId);
            return;
        }

        if (!isReconnect)
        {
            AnalyticsManager.Matchmaking_5_StartGameMessage(Time.unscaledTime - ReadyTime);
            AnalyticsManager.Matchmaking_MatchTime(Time.unscaledTime - buyinStartTime);
        }
        
        // Each setter that changes a value saves at once. From here the stored info is rejoinable,
        // and Update's once-per-second saves keep it inside CanAttemptReconnect's one-minute
        // window.
        reconnectInfo.url = _network.serverIp;
        reconnectInfo.port = _network.serverPort;
        reconnectInfo.buyinID = LeagueManager.currentBuyin.id;

        AppController.PlayGameType(GameType.PlayRemote, message.GetGameBoard().config);

        NetworkGameBoard gameboard = GameBoardManager.gameBoard as NetworkGameBoard;
        if (gameboard == null)
        {
            Debug.LogError("GameBoard is not a networked gameboard");
            return;
        }

        // As in OnAuthenticated, counting restarts from the server's move count and this client's
        // echo count returns to zero before the board is synced.
        serverMoveCounter = message.moveCounter;
        moveCounter = 0;

        gameboard.SyncToRemoteBoard( message.GetGameBoard() );
    }
}
