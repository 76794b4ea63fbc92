// Stand-in for the PlayFab client SDK's models: the requests and results src/ sends and reads, in PlayFab's JSON names.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.SharedModels
{
    /// <summary>
    /// Empty here; the real SDK's request base carries an authentication context.
    /// </summary>
    public class PlayFabRequestCommon { }

    /// <summary>
    /// Empty here; the real SDK's result base keeps the request it answers and the caller's custom
    /// data.
    /// </summary>
    public class PlayFabResultCommon { }
}

namespace PlayFab.ClientModels
{
    /// <summary>
    /// Only two regions here; the real enum lists more, with these two first, so their values
    /// match.
    /// </summary>
    public enum Region { USCentral, USEast }

    public class ItemInstance
    {
        public string ItemId, ItemInstanceId, ItemClass, CatalogVersion;
        public DateTime? PurchaseDate, Expiration;
        public int? RemainingUses;
        public Dictionary<string, string> CustomData;
    }

    public class CatalogItem
    {
        public string ItemId, ItemClass, CatalogVersion, DisplayName, Description, CustomData;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public CatalogItemBundleInfo Bundle;
        public CatalogItemContainerInfo Container;
        public CatalogItemConsumableInfo Consumable;
        public bool IsStackable;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    public class CatalogItemContainerInfo
    {
        public List<string> ItemContents;
        public Dictionary<string, uint> VirtualCurrencyContents;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount, UsagePeriod;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public object CustomData;
    }

    public class UserAccountInfo
    {
        public DateTime Created;
        public UserTitleInfo TitleInfo;
        public UserFacebookInfo FacebookInfo;
    }

    public class UserTitleInfo { public string DisplayName, AvatarUrl; }

    public class UserFacebookInfo { public string FacebookId; }

    public class UserDataRecord { public string Value; }

    public class StatisticValue { public string StatisticName; public int Value; }

    public class StatisticUpdate { public string StatisticName; public int Value; }

    /// <summary>
    /// Only the body here; the real news item also has an id, a title and a timestamp.
    /// </summary>
    public class TitleNewsItem { public string Body; }

    public class ItemPurchaseRequest { public string ItemId; public uint Quantity; }

    public class PaymentOption { public string Currency, ProviderName; }

    public class ScriptExecutionError { public string Error, Message, StackTrace; }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo, GetUserInventory, GetUserReadOnlyData, GetUserVirtualCurrency, GetUserData, GetTitleData, GetPlayerStatistics;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, string> TitleData;
        public List<StatisticValue> PlayerStatistics;
    }

    public class LoginWithCustomIDRequest : PlayFabRequestCommon
    {
        public string TitleId, CustomId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithFacebookRequest : PlayFabRequestCommon
    {
        public string TitleId, AccessToken;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId, SessionTicket;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LinkFacebookAccountRequest : PlayFabRequestCommon { public string AccessToken; }
    public class LinkFacebookAccountResult : PlayFabResultCommon { }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }
    public class GetPlayerCombinedInfoResult : PlayFabResultCommon { public GetPlayerCombinedInfoResultPayload InfoResultPayload; }

    public class GetUserInventoryRequest : PlayFabRequestCommon { }
    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class GetPlayerStatisticsRequest : PlayFabRequestCommon { }
    /// <summary>
    /// Empty here, while the real result returns the player's statistics list and the real request
    /// can name the statistics it wants.
    /// </summary>
    public class GetPlayerStatisticsResult : PlayFabResultCommon { }

    public class GetAccountInfoRequest : PlayFabRequestCommon { public string PlayFabId; }
    public class GetAccountInfoResult : PlayFabResultCommon { public UserAccountInfo AccountInfo; }

    public class UpdateAvatarUrlRequest : PlayFabRequestCommon { public string ImageUrl; }
    public class EmptyResult : PlayFabResultCommon { }

    public class GetContentDownloadUrlRequest : PlayFabRequestCommon { public string Key; }
    public class GetContentDownloadUrlResult : PlayFabResultCommon { public string URL; }

    /// <summary>
    /// Empty here, so there is no Keys list for asking for chosen entries, as the real request has.
    /// </summary>
    public class GetTitleDataRequest : PlayFabRequestCommon { }
    public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }

    public class GetTitleNewsRequest : PlayFabRequestCommon { }
    public class GetTitleNewsResult : PlayFabResultCommon { public List<TitleNewsItem> News; }

    public class GetPlayerTagsRequest : PlayFabRequestCommon { public string PlayFabId; }
    public class GetPlayerTagsResult : PlayFabResultCommon { public List<string> Tags; }

    public class UpdateUserDataRequest : PlayFabRequestCommon { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult : PlayFabResultCommon { }

    public class UpdatePlayerStatisticsRequest : PlayFabRequestCommon { public List<StatisticUpdate> Statistics; }
    public class UpdatePlayerStatisticsResult : PlayFabResultCommon { }

    public class GetStoreItemsRequest : PlayFabRequestCommon { public string CatalogVersion, StoreId; }
    public class GetStoreItemsResult : PlayFabResultCommon
    {
        public string CatalogVersion, StoreId;
        public List<StoreItem> Store;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon { public string CatalogVersion; }
    public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string ItemId, VirtualCurrency, CatalogVersion, StoreId;
        public int Price;
    }
    public class PurchaseItemResult : PlayFabResultCommon { public List<ItemInstance> Items; }

    public class StartPurchaseRequest : PlayFabRequestCommon
    {
        public string CatalogVersion, StoreId;
        public List<ItemPurchaseRequest> Items;
    }
    public class StartPurchaseResult : PlayFabResultCommon
    {
        public string OrderId;
        public List<PaymentOption> PaymentOptions;
    }

    public class PayForPurchaseRequest : PlayFabRequestCommon { public string OrderId, ProviderName, Currency, ProviderTransactionId; }
    public class PayForPurchaseResult : PlayFabResultCommon { public string OrderId; }

    public class ConfirmPurchaseRequest : PlayFabRequestCommon { public string OrderId; }
    public class ConfirmPurchaseResult : PlayFabResultCommon { public List<ItemInstance> Items; }

    public class AddUserVirtualCurrencyRequest : PlayFabRequestCommon
    {
        public string VirtualCurrency;
        public int Amount;
    }
    /// <summary>
    /// Empty here; the real result reports the currency, its new balance and the change.
    /// </summary>
    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon { }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }

    public class UnlockContainerItemRequest : PlayFabRequestCommon { public string CatalogVersion, ContainerItemId; }
    /// <summary>
    /// Only currencies here; the real result also lists the items granted from the container.
    /// </summary>
    public class UnlockContainerItemResult : PlayFabResultCommon { public Dictionary<string, uint> VirtualCurrency; }

    public class ConsumeItemRequest : PlayFabRequestCommon
    {
        public string ItemInstanceId;
        public int ConsumeCount;
    }
    public class ConsumeItemResult : PlayFabResultCommon { public int RemainingUses; }

    public class WriteClientPlayerEventRequest : PlayFabRequestCommon
    {
        public string EventName;
        public Dictionary<string, object> Body;
    }
    /// <summary>
    /// Empty here; the real response returns the new event's id.
    /// </summary>
    public class WriteEventResponse : PlayFabResultCommon { }

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
    }
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public ScriptExecutionError Error;
        /// <summary>
        /// Plain strings here; the real SDK returns LogStatement objects with a level, a message
        /// and data.
        /// </summary>
        public List<string> Logs;
        public object FunctionResult;
    }

    public class ValidateIOSReceiptRequest : PlayFabRequestCommon
    {
        public string ReceiptData, CurrencyCode;
        public int PurchasePrice;
    }
    public class ValidateIOSReceiptResult : PlayFabResultCommon { }

    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string ReceiptJson, Signature, CurrencyCode;
        public uint? PurchasePrice;
    }
    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }

    public class ValidateAmazonReceiptRequest : PlayFabRequestCommon
    {
        public string ReceiptId, UserId, CurrencyCode;
        public int PurchasePrice;
    }
    public class ValidateAmazonReceiptResult : PlayFabResultCommon { }

    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon { public string DeviceToken; }
    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon { }

    public class RegisterForIOSPushNotificationRequest : PlayFabRequestCommon { public string DeviceToken; }
    public class RegisterForIOSPushNotificationResult : PlayFabResultCommon { }

    public class MatchmakeRequest : PlayFabRequestCommon
    {
        public string BuildVersion, GameMode;
        public Region? Region;
    }
    public class MatchmakeResult : PlayFabResultCommon
    {
        public string ServerHostname, Ticket;
        public int? ServerPort;
    }
}
