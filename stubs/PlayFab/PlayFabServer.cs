// Stand-in for PlayFab's servers: one title held in process (accounts, economy, cloud script), kept in a file beside PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using UnityEngine;
using static PlayFab.PlayFabErrorCode;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        internal class Failure : Exception
        {
            public readonly PlayFabError Error;

            public Failure(PlayFabErrorCode code, string message) : base(message)
            {
                Error = new PlayFabError { Error = code, ErrorMessage = message, HttpCode = code == NotAuthenticated ? 401 : 400 };
            }
        }

        class Account
        {
            public string PlayFabId, CustomId, FacebookId, DisplayName, AvatarUrl;
            public DateTime Created;
            public bool FacebookRewarded;
            public bool Banned;
            public Dictionary<string, int> Currency = new Dictionary<string, int>(), Statistics = new Dictionary<string, int>();
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public List<string> Tags = new List<string>();
            public List<WriteClientPlayerEventRequest> Events = new List<WriteClientPlayerEventRequest>();
            public Dictionary<string, Order> Orders = new Dictionary<string, Order>();
            public List<JObject> EventsToRecord = new List<JObject>();
        }

        class Order
        {
            public string CatalogVersion;
            public List<ItemPurchaseRequest> Items;
            public Dictionary<string, uint> Price = new Dictionary<string, uint>();
            public bool Paid;
        }

        class State
        {
            public Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
            public HashSet<string> Receipts = new HashSet<string>();
            public List<TitleNewsItem> News = new List<TitleNewsItem>();
        }

        class StoreData { public string CatalogVersion, StoreId; public List<StoreItem> Store = new List<StoreItem>(); }

        class NewPlayer { public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>(); public List<ItemInstance> Inventory = new List<ItemInstance>(); }

        static readonly TimeSpan DripCooldown = TimeSpan.FromHours(4);
        static State s_state;
        static Account s_session;
        static string s_path;
        static Dictionary<string, List<CatalogItem>> s_catalogs;
        static List<StoreData> s_stores;
        static NewPlayer s_newPlayer;
        static Dictionary<string, string> s_titleData;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playfab-server.json"); } }

        // Forgets every account and the session, and deletes the saved file (tests).
        public static void Reset()
        {
            s_state = null;
            s_session = null;
            File.Delete(FilePath);
        }

        static void Load()
        {
            s_catalogs = Resource<Dictionary<string, List<CatalogItem>>>("catalogs.json") ?? new Dictionary<string, List<CatalogItem>>();
            foreach (var c in s_catalogs) foreach (CatalogItem i in c.Value) i.CatalogVersion = i.CatalogVersion ?? c.Key;
            s_stores = Resource<List<StoreData>>("stores.json") ?? new List<StoreData>();
            foreach (StoreItem i in s_stores.SelectMany(s => s.Store)) if (i.CustomData is JToken t) i.CustomData = t.ToString(Formatting.None);
            s_newPlayer = Resource<NewPlayer>("newplayer.json") ?? new NewPlayer();
            string titleData = Path.Combine(AppContext.BaseDirectory, "Resources", "title-data.json");
            s_titleData = File.Exists(titleData) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(titleData)) : new Dictionary<string, string>();
            s_path = FilePath;
            s_state = File.Exists(s_path) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(s_path)) : new State { News = Resource<List<TitleNewsItem>>("news.json") };
        }

        static T Resource<T>(string name) where T : class
        {
            using (Stream s = typeof(PlayFabServer).Assembly.GetManifestResourceStream("PlayFab.Data." + name))
                return s == null ? null : JsonConvert.DeserializeObject<T>(new StreamReader(s).ReadToEnd());
        }

        // Runs one call on the state and saves it. Request and result cross as JSON copies, as on the wire,
        // so the caller and the server never share objects.
        internal static TResult Answer<TRequest, TResult>(TRequest request, Func<TRequest, TResult> handler)
        {
            if (s_state == null) Load();
            if (s_session == null && !(request is LoginWithCustomIDRequest) && !(request is LoginWithFacebookRequest))
                throw new Failure(NotAuthenticated, "Must be logged in to call this method");
            TResult result = handler(Clone(request));
            File.WriteAllText(s_path, JsonConvert.SerializeObject(s_state));
            return Clone(result);
        }

        static T Clone<T>(T o) { return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(o)); }

        static string NewId() { return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(); }

        static Account Me { get { return s_session; } }

        static Account Player(string playFabId)
        {
            Account me = Me, a;
            if (playFabId == null || playFabId == me.PlayFabId) return me;
            return s_state.Accounts.TryGetValue(playFabId, out a) ? a : throw new Failure(AccountNotFound, "User not found");
        }

        static List<CatalogItem> Catalog(string version)
        {
            List<CatalogItem> c;
            return s_catalogs.TryGetValue(version ?? "Default", out c) ? c : new List<CatalogItem>();
        }

        static CatalogItem Item(string version, string id)
        {
            return Catalog(version).Find(i => i.ItemId == id) ?? throw new Failure(ItemNotFound, "No item " + id + " in catalog " + version);
        }

        static StoreData Store(string version, string id)
        {
            return s_stores.Find(s => s.StoreId == id && (version == null || s.CatalogVersion == version)) ?? throw new Failure(ItemNotFound, "No store " + id);
        }

        static Dictionary<string, uint> Prices(string version, string storeId, string itemId)
        {
            var prices = storeId == null ? Item(version, itemId).VirtualCurrencyPrices
                : (Store(version, storeId).Store.Find(i => i.ItemId == itemId) ?? throw new Failure(ItemNotFound, "No item " + itemId + " in store " + storeId)).VirtualCurrencyPrices;
            return prices ?? new Dictionary<string, uint>();
        }

        static void Credit(Account a, string currency, long amount)
        {
            int balance;
            a.Currency.TryGetValue(currency, out balance);
            if (balance + amount < 0) throw new Failure(InsufficientFunds, "Insufficient " + currency);
            if (amount != 0) a.Currency[currency] = (int)(balance + amount);
        }

        static void Add(Account a, Dictionary<string, uint> amounts)
        {
            foreach (var p in amounts ?? new Dictionary<string, uint>()) Credit(a, p.Key, p.Value);
        }

        // Puts a catalog item in the inventory (stacking onto a stackable one) with its bundle's items and currencies.
        static List<ItemInstance> Grant(Account a, string version, string id)
        {
            CatalogItem c = Item(version, id);
            ItemInstance inst = c.IsStackable ? a.Inventory.Find(i => i.ItemId == id && i.CatalogVersion == c.CatalogVersion) : null;
            if (inst == null)
            {
                uint? period = c.Consumable?.UsagePeriod;
                a.Inventory.Add(inst = new ItemInstance { ItemId = id, ItemInstanceId = NewId(), ItemClass = c.ItemClass, CatalogVersion = c.CatalogVersion, PurchaseDate = DateTime.UtcNow,
                    RemainingUses = (int?)c.Consumable?.UsageCount, Expiration = period == null ? (DateTime?)null : DateTime.UtcNow.AddSeconds(period.Value) });
            }
            else if (inst.RemainingUses != null) inst.RemainingUses += (int)(c.Consumable?.UsageCount ?? 1);
            var granted = new List<ItemInstance> { inst };
            if (c.Bundle != null)
            {
                Add(a, c.Bundle.BundledVirtualCurrencies);
                foreach (string b in c.Bundle.BundledItems ?? new List<string>()) granted.AddRange(Grant(a, c.CatalogVersion, b));
            }
            return granted;
        }

        static int Use(Account a, ItemInstance inst, int count)
        {
            if (inst.RemainingUses != null) inst.RemainingUses = Math.Max(0, inst.RemainingUses.Value - count);
            if (!(inst.RemainingUses > 0)) a.Inventory.Remove(inst);
            return inst.RemainingUses ?? 0;
        }

        static List<ItemInstance> Inventory(Account a)
        {
            a.Inventory.RemoveAll(i => i.Expiration < DateTime.UtcNow);
            return a.Inventory;
        }

        // What a new player holds (newplayer.json); onResetUser starts the player over with it.
        static void StartOver(Account a)
        {
            a.Currency = new Dictionary<string, int>(s_newPlayer.VirtualCurrency);
            a.Inventory = new List<ItemInstance>();
            a.Statistics = new Dictionary<string, int>();
            a.Data = new Dictionary<string, string>();
            foreach (ItemInstance i in s_newPlayer.Inventory)
            {
                ItemInstance got;
                if (Catalog(i.CatalogVersion).Exists(c => c.ItemId == i.ItemId)) got = Grant(a, i.CatalogVersion, i.ItemId)[0];
                else a.Inventory.Add(got = new ItemInstance { ItemId = i.ItemId, ItemInstanceId = NewId(), ItemClass = i.ItemClass, CatalogVersion = i.CatalogVersion, PurchaseDate = DateTime.UtcNow });
                got.CustomData = Clone(i.CustomData);
            }
        }

        static LoginResult Login(Account a, bool? createAccount, GetPlayerCombinedInfoRequestParams parameters, string customId, string facebookId)
        {
            bool created = a == null;
            if (created)
            {
                if (createAccount != true) throw new Failure(AccountNotFound, "User not found");
                a = new Account { PlayFabId = NewId(), CustomId = customId, FacebookId = facebookId, Created = DateTime.UtcNow };
                StartOver(a);
                s_state.Accounts[a.PlayFabId] = a;
            }
            if (a.Banned) throw new Failure(AccountBanned, "The account making this request is currently banned");
            s_session = a;
            return new LoginResult { PlayFabId = a.PlayFabId, SessionTicket = a.PlayFabId + "-" + NewId(), NewlyCreated = created, InfoResultPayload = Payload(a, parameters) };
        }

        static GetPlayerCombinedInfoResultPayload Payload(Account a, GetPlayerCombinedInfoRequestParams p)
        {
            if (p == null) return null;
            return new GetPlayerCombinedInfoResultPayload {
                AccountInfo = p.GetUserAccountInfo ? AccountInfo(a) : null,
                UserInventory = p.GetUserInventory ? Inventory(a) : null,
                UserVirtualCurrency = p.GetUserVirtualCurrency ? a.Currency : null,
                UserData = p.GetUserData ? a.Data.ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value }) : null,
                TitleData = p.GetTitleData ? s_titleData : null,
                PlayerStatistics = p.GetPlayerStatistics ? a.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList() : null
            };
        }

        static UserAccountInfo AccountInfo(Account a)
        {
            return new UserAccountInfo { Created = a.Created, TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName, AvatarUrl = a.AvatarUrl },
                FacebookInfo = a.FacebookId == null ? null : new UserFacebookInfo { FacebookId = a.FacebookId } };
        }

        // The Facebook stand-in's access token stands for the Facebook user: this server cannot ask Facebook whose it is.
        static Account FacebookAccount(string token)
        {
            if (string.IsNullOrEmpty(token)) throw new Failure(InvalidParams, "A Facebook access token is required");
            return s_state.Accounts.Values.FirstOrDefault(x => x.FacebookId == token);
        }

        internal static LoginResult LoginWithCustomID(LoginWithCustomIDRequest r)
        {
            var a = s_state.Accounts.Values.FirstOrDefault(x => r.CustomId != null && x.CustomId == r.CustomId);
            return Login(a, r.CreateAccount, r.InfoRequestParameters, r.CustomId, null);
        }

        internal static LoginResult LoginWithFacebook(LoginWithFacebookRequest r)
        {
            return Login(FacebookAccount(r.AccessToken), r.CreateAccount, r.InfoRequestParameters, null, r.AccessToken);
        }

        internal static LinkFacebookAccountResult LinkFacebookAccount(LinkFacebookAccountRequest r)
        {
            Account a = Me, owner = FacebookAccount(r.AccessToken);
            if (owner != null && owner != a) throw new Failure(LinkedAccountAlreadyClaimed, "This Facebook account is linked to another player");
            a.FacebookId = r.AccessToken;
            return new LinkFacebookAccountResult();
        }

        internal static GetPlayerCombinedInfoResult GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest r)
        {
            return new GetPlayerCombinedInfoResult { InfoResultPayload = Payload(Player(r.PlayFabId), r.InfoRequestParameters) };
        }

        internal static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest r)
        {
            return new GetUserInventoryResult { Inventory = Inventory(Me), VirtualCurrency = Me.Currency };
        }

        internal static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest r)
        {
            return new GetPlayerStatisticsResult();
        }

        internal static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r)
        {
            return new GetAccountInfoResult { AccountInfo = AccountInfo(Player(r.PlayFabId)) };
        }

        internal static EmptyResult UpdateAvatarUrl(UpdateAvatarUrlRequest r)
        {
            Me.AvatarUrl = r.ImageUrl;
            return new EmptyResult();
        }

        // Content keys end in the platform ("corerings_Android"): served from streamingAssetsPath/AssetBundles/<platform>/<name>.
        internal static GetContentDownloadUrlResult GetContentDownloadUrl(GetContentDownloadUrlRequest r)
        {
            int cut = r.Key.LastIndexOf('_');
            if (cut < 0) throw new Failure(ItemNotFound, "No content " + r.Key);
            return new GetContentDownloadUrlResult { URL = "file://" + Path.Combine(Application.streamingAssetsPath, "AssetBundles", r.Key.Substring(cut + 1), r.Key.Substring(0, cut)) };
        }

        internal static GetTitleDataResult GetTitleData(GetTitleDataRequest r)
        {
            return new GetTitleDataResult { Data = s_titleData };
        }

        internal static GetTitleNewsResult GetTitleNews(GetTitleNewsRequest r)
        {
            return new GetTitleNewsResult { News = s_state.News };
        }

        internal static GetPlayerTagsResult GetPlayerTags(GetPlayerTagsRequest r)
        {
            return new GetPlayerTagsResult { Tags = Player(r.PlayFabId).Tags };
        }

        internal static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
        {
            Account a = Me;
            foreach (var d in r.Data) if (d.Value == null) a.Data.Remove(d.Key); else a.Data[d.Key] = d.Value;
            return new UpdateUserDataResult();
        }

        internal static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest r)
        {
            Account a = Me;
            foreach (StatisticUpdate s in r.Statistics) a.Statistics[s.StatisticName] = s.Value;
            return new UpdatePlayerStatisticsResult();
        }

        internal static GetStoreItemsResult GetStoreItems(GetStoreItemsRequest r)
        {
            StoreData s = Store(r.CatalogVersion, r.StoreId);
            return new GetStoreItemsResult { CatalogVersion = s.CatalogVersion, StoreId = s.StoreId, Store = s.Store };
        }

        internal static GetCatalogItemsResult GetCatalogItems(GetCatalogItemsRequest r)
        {
            return new GetCatalogItemsResult { Catalog = Catalog(r.CatalogVersion) };
        }

        internal static PurchaseItemResult PurchaseItem(PurchaseItemRequest r)
        {
            Account a = Me;
            string version = r.StoreId == null ? r.CatalogVersion : Store(r.CatalogVersion, r.StoreId).CatalogVersion;
            uint price;
            if (!Prices(version, r.StoreId, r.ItemId).TryGetValue(r.VirtualCurrency ?? "", out price) || price != r.Price)
                throw new Failure(InvalidParams, r.ItemId + " is not sold for " + r.Price + " " + r.VirtualCurrency);
            Credit(a, r.VirtualCurrency, -price);
            return new PurchaseItemResult { Items = Grant(a, version, r.ItemId) };
        }

        internal static StartPurchaseResult StartPurchase(StartPurchaseRequest r)
        {
            Account a = Me;
            var order = new Order { CatalogVersion = r.StoreId == null ? r.CatalogVersion : Store(r.CatalogVersion, r.StoreId).CatalogVersion, Items = r.Items };
            foreach (ItemPurchaseRequest i in r.Items)
                foreach (var p in Prices(order.CatalogVersion, r.StoreId, i.ItemId))
                    order.Price[p.Key] = (order.Price.TryGetValue(p.Key, out uint total) ? total : 0) + p.Value * i.Quantity;
            string id = NewId();
            a.Orders[id] = order;
            return new StartPurchaseResult { OrderId = id,
                PaymentOptions = order.Price.Keys.Select(c => new PaymentOption { Currency = c, ProviderName = c == "RM" ? "Facebook" : "Title" }).ToList() };
        }

        static Order FindOrder(Account a, string orderId)
        {
            Order o;
            return orderId != null && a.Orders.TryGetValue(orderId, out o) ? o : throw new Failure(InvalidParams, "No order " + orderId);
        }

        // Real money is paid at the provider: the order counts as paid when a provider transaction is named.
        internal static PayForPurchaseResult PayForPurchase(PayForPurchaseRequest r)
        {
            Account a = Me;
            Order o = FindOrder(a, r.OrderId);
            uint total;
            if (!o.Price.TryGetValue(r.Currency ?? "", out total)) throw new Failure(InvalidParams, "The order is not sold for " + r.Currency);
            if (r.Currency != "RM") Credit(a, r.Currency, -total);
            else if (string.IsNullOrEmpty(r.ProviderTransactionId)) throw new Failure(InvalidParams, "No payment was made");
            o.Paid = true;
            return new PayForPurchaseResult { OrderId = r.OrderId };
        }

        internal static ConfirmPurchaseResult ConfirmPurchase(ConfirmPurchaseRequest r)
        {
            Account a = Me;
            Order o = FindOrder(a, r.OrderId);
            if (!o.Paid) throw new Failure(InvalidParams, "The order is not paid");
            a.Orders.Remove(r.OrderId);
            var items = new List<ItemInstance>();
            foreach (ItemPurchaseRequest i in o.Items) for (int n = 0; n < i.Quantity; n++) items.AddRange(Grant(a, o.CatalogVersion, i.ItemId));
            return new ConfirmPurchaseResult { Items = items };
        }

        internal static ModifyUserVirtualCurrencyResult AddUserVirtualCurrency(AddUserVirtualCurrencyRequest r)
        {
            Credit(Me, r.VirtualCurrency, r.Amount);
            return new ModifyUserVirtualCurrencyResult();
        }

        internal static UpdateUserTitleDisplayNameResult UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest r)
        {
            Account a = Me;
            if (s_state.Accounts.Values.Any(x => x != a && string.Equals(x.DisplayName, r.DisplayName, StringComparison.OrdinalIgnoreCase)))
                throw new Failure(UsernameNotAvailable, "Name not available");
            a.DisplayName = r.DisplayName;
            return new UpdateUserTitleDisplayNameResult { DisplayName = a.DisplayName };
        }

        internal static UnlockContainerItemResult UnlockContainerItem(UnlockContainerItemRequest r)
        {
            Account a = Me;
            CatalogItem c = Item(r.CatalogVersion, r.ContainerItemId);
            ItemInstance inst = a.Inventory.Find(i => i.ItemId == c.ItemId && i.CatalogVersion == c.CatalogVersion);
            if (inst == null || c.Container == null) throw new Failure(ItemNotFound, "No container " + c.ItemId + " in the inventory");
            Use(a, inst, 1);
            foreach (string id in c.Container.ItemContents ?? new List<string>()) Grant(a, c.CatalogVersion, id);
            Add(a, c.Container.VirtualCurrencyContents);
            return new UnlockContainerItemResult { VirtualCurrency = c.Container.VirtualCurrencyContents ?? new Dictionary<string, uint>() };
        }

        internal static ConsumeItemResult ConsumeItem(ConsumeItemRequest r)
        {
            Account a = Me;
            ItemInstance inst = a.Inventory.Find(i => i.ItemInstanceId == r.ItemInstanceId);
            if (inst?.RemainingUses == null) throw new Failure(ItemNotFound, "No consumable item " + r.ItemInstanceId);
            return new ConsumeItemResult { RemainingUses = Use(a, inst, r.ConsumeCount) };
        }

        internal static WriteEventResponse WritePlayerEvent(WriteClientPlayerEventRequest r)
        {
            List<WriteClientPlayerEventRequest> events = Me.Events;
            events.Add(r);
            if (events.Count > 100) events.RemoveAt(0);
            return new WriteEventResponse();
        }

        // Receipts cannot be checked with a store from here: a Google Play receipt (from the billing stand-in,
        // which pays only when a test sets it) grants its product once; Apple and Amazon receipts are refused.
        internal static ValidateGooglePlayPurchaseResult ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest r)
        {
            Account a = Me;
            JObject receipt;
            try { receipt = JObject.Parse(r.ReceiptJson); }
            catch (Exception) { throw new Failure(InvalidParams, "Invalid receipt"); }
            string token = (string)receipt["purchaseToken"] ?? (string)receipt["orderId"], productId = (string)receipt["productId"];
            if (token == null || productId == null) throw new Failure(InvalidParams, "Invalid receipt");
            if (s_state.Receipts.Contains(token)) throw new Failure(ReceiptAlreadyUsed, "Receipt already used");
            Grant(a, "Default", productId);
            s_state.Receipts.Add(token);
            return new ValidateGooglePlayPurchaseResult();
        }

        internal static ValidateIOSReceiptResult ValidateIOSReceipt(ValidateIOSReceiptRequest r)
        {
            throw new Failure(InvalidParams, "Invalid receipt");
        }

        internal static ValidateAmazonReceiptResult ValidateAmazonIAPReceipt(ValidateAmazonReceiptRequest r)
        {
            throw new Failure(InvalidParams, "Invalid receipt");
        }

        internal static AndroidDevicePushNotificationRegistrationResult AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest r)
        {
            return new AndroidDevicePushNotificationRegistrationResult();
        }

        internal static RegisterForIOSPushNotificationResult RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest r)
        {
            return new RegisterForIOSPushNotificationResult();
        }

        // The game server is not rebuilt: matches are made on the server that GAME_SERVER_HOST/GAME_SERVER_PORT name.
        internal static MatchmakeResult Matchmake(MatchmakeRequest r)
        {
            return new MatchmakeResult { ServerHostname = Environment.GetEnvironmentVariable("GAME_SERVER_HOST") ?? "localhost",
                ServerPort = int.Parse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "7777"), Ticket = MatchmakerTicket(Me.PlayFabId) };
        }

        internal static ExecuteCloudScriptResult ExecuteCloudScript(ExecuteCloudScriptRequest r)
        {
            Account a = Me;
            JObject p = r.FunctionParameter == null ? new JObject() : JObject.FromObject(r.FunctionParameter);
            var result = new ExecuteCloudScriptResult { Logs = new List<string>() };
            try { result.FunctionResult = CloudScript(a, r.FunctionName, p); }
            catch (Failure e) { result.Error = new ScriptExecutionError { Error = e.Error.Error.ToString(), Message = e.Message }; }
            return result;
        }

        static JToken CloudScript(Account a, string name, JObject p)
        {
            switch (name)
            {
                case "loadStartupData":
                    return JToken.FromObject(new { catalogs = p["catalogVersions"].Select(v => new { CatalogVersion = (string)v, Result = new GetCatalogItemsResult { Catalog = Catalog((string)v) } }) });
                case "getEventsToRecord":
                    // The events queued for the player in the saved state are handed over once.
                    JToken events = JToken.FromObject(new { events = a.EventsToRecord });
                    a.EventsToRecord = new List<JObject>();
                    return events;
                case "cancelBuyins":
                    List<ItemInstance> buyins = a.Inventory.FindAll(i => i.ItemClass == "Buyin");
                    foreach (ItemInstance b in buyins)
                    {
                        a.Inventory.Remove(b);
                        Add(a, Item(b.CatalogVersion, b.ItemId).VirtualCurrencyPrices);
                    }
                    return JToken.FromObject(new { cancelledBuyins = buyins });
                case "onConsumeOffer":
                    a.Inventory.RemoveAll(i => i.ItemInstanceId == (string)p["ItemInstanceId"]);
                    return JToken.FromObject(new { Inventory = Inventory(a), VirtualCurrency = a.Currency });
                case "collectCurrencyDrip":
                case "collectCurrencyDripCVA":
                    return CollectCurrencyDrip(a, (string)p["itemInstanceId"], name.EndsWith("CVA"));
                case "collectFacebookReward":
                    // Once, for a player with Facebook linked: the currencies of the Default catalog's "FacebookReward".
                    CatalogItem reward = a.FacebookId == null || a.FacebookRewarded ? null : Catalog("Default").Find(i => i.ItemId == "FacebookReward");
                    if (reward != null) Add(a, reward.Bundle?.BundledVirtualCurrencies ?? reward.Container?.VirtualCurrencyContents);
                    a.FacebookRewarded |= reward != null;
                    return JToken.FromObject(new { reward });
                case "onEditorTestPurchase":
                case "onGrantDebugOffer":
                    Grant(a, "Default", (string)(p["itemId"] ?? p["offerId"]));
                    return new JObject();
                case "onResetUser":
                    StartOver(a);
                    return new JObject();
                case "onSendTestNotification":
                    return new JObject();
                case "onSyncClient":
                    return SyncClient(a, p);
                default:
                    throw new Failure(InvalidParams, "No cloud script function " + name);
            }
        }

        // The player's data keeps the session count, settings and flags: a sync adds what the device queued and answers the totals.
        static JToken SyncClient(Account a, JObject p)
        {
            string saved;
            JObject sync = JObject.Parse(a.Data.TryGetValue("sync", out saved) ? saved : "{\"sessions\":{\"sessionCount\":0},\"settings\":{},\"flags\":[]}");
            JToken[] dates = p["sessions"]?.Select(s => s["date"]).ToArray() ?? new JToken[0];
            if (dates.Length > 0)
            {
                sync["sessions"]["sessionCount"] = (int)sync["sessions"]["sessionCount"] + dates.Length;
                sync["sessions"]["firstSession"] = sync["sessions"]["firstSession"] ?? dates.First();
                sync["sessions"]["lastSession"] = dates.Last();
            }
            ((JObject)sync["settings"]).Merge(p["settings"]);
            var set = ((JObject)p["flags"] ?? new JObject()).Properties().Where(f => (bool)f.Value).Select(f => f.Name);
            sync["flags"] = new JArray(sync["flags"].Values<string>().Union(set));
            a.Data["sync"] = sync.ToString(Formatting.None);
            return sync;
        }

        // The drip pays the SC bundle of the CurrencyDrip item for the player's level (LV), from the default cohort
        // of title data's currencyDripTable test when it has one; then a new cooldown starts. A video (CVA) skips the
        // cooldown once per cooldown.
        static JToken CollectCurrencyDrip(Account a, string itemInstanceId, bool video)
        {
            ItemInstance drip = a.Inventory.Find(i => i.ItemInstanceId == itemInstanceId && i.ItemId == "currency.drip");
            var data = drip?.CustomData ?? new Dictionary<string, string>();
            string date, cvaDisabled;
            string error = drip == null ? "No currency drip " + itemInstanceId
                : video && data.TryGetValue("cvaDisabled", out cvaDisabled) && cvaDisabled.ToLower() == "true" ? "The video collection was used"
                : !video && data.TryGetValue("availableDate", out date) && DateTime.Parse(date).ToUniversalTime() > DateTime.UtcNow ? "The currency drip is not available yet" : null;
            if (error != null) return JToken.FromObject(new { error });
            int level;
            a.Currency.TryGetValue("LV", out level);
            string defaults, cohort = s_titleData.TryGetValue("defaults", out defaults) ? (string)JObject.Parse(defaults).SelectToken("abTests.currencyDripTable.default") : null;
            var item = Catalog("CurrencyDrip").Where(i => i.ItemClass == "CurrencyDrip").Select(i => new { i, d = JObject.Parse(i.CustomData ?? "{}") })
                .Where(x => (int?)x.d["level"] <= level).OrderBy(x => (string)x.d["cohort"] == cohort).ThenBy(x => (int)x.d["level"]).LastOrDefault();
            uint amount = 0;
            item?.i.Bundle?.BundledVirtualCurrencies?.TryGetValue("SC", out amount);
            var granted = new Dictionary<string, uint> { { "SC", amount } };
            Add(a, granted);
            drip.CustomData = data;
            data["availableDate"] = DateTime.UtcNow.Add(DripCooldown).ToString("o");
            data["cvaDisabled"] = video ? "true" : "false";
            return video ? JToken.FromObject(new { error, UpdatedCurrencyDrip = drip, VirtualCurrencies = granted })
                : JToken.FromObject(new { error, NewCurrencyDrip = drip, VirtualCurrencies = granted });
        }
    }
}
