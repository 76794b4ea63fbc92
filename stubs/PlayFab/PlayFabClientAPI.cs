// Stand-in for the PlayFab client SDK's API: each call is answered by the in-process PlayFabServer, its callback on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.Events;
using PlayFab.SharedModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        static void Call<TRequest, TResult>(TRequest request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<TRequest, TResult> handler)
            where TRequest : PlayFabRequestCommon where TResult : PlayFabResultCommon
        {
            TResult result = null;
            PlayFabError error = null;
            try { result = PlayFabServer.Answer(request, handler); }
            catch (PlayFabServer.Failure e) { error = e.Error; }
            var script = request as ExecuteCloudScriptRequest;
            Debug.Log("PlayFab: " + handler.Method.Name + (script != null ? " " + script.FunctionName : "") + (error != null ? " -> " + error.Error : ""));
            // Only errors reach PlayFabEvents here; the real SDK also raises a request and a
            // result event for each call.
            EngineLoop.Defer(() => {
                if (error == null) { resultCallback?.Invoke(result); return; }
                PlayFabEvents.RaiseError(request, error);
                errorCallback?.Invoke(error);
            });
        }

        /// <summary>
        /// Here and in every call below, customData and extraHeaders are ignored, while the real
        /// SDK sends the headers with the request and hands customData back on the result.
        /// </summary>
        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.LoginWithCustomID); }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.LoginWithFacebook); }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.LinkFacebookAccount); }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetPlayerCombinedInfo); }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetUserInventory); }

        public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetPlayerStatistics); }

        public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetAccountInfo); }

        public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.UpdateAvatarUrl); }

        public static void GetContentDownloadUrl(GetContentDownloadUrlRequest request, Action<GetContentDownloadUrlResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetContentDownloadUrl); }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetTitleData); }

        public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetTitleNews); }

        public static void GetPlayerTags(GetPlayerTagsRequest request, Action<GetPlayerTagsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetPlayerTags); }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.UpdateUserData); }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.UpdatePlayerStatistics); }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetStoreItems); }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.GetCatalogItems); }

        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.PurchaseItem); }

        public static void StartPurchase(StartPurchaseRequest request, Action<StartPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.StartPurchase); }

        public static void PayForPurchase(PayForPurchaseRequest request, Action<PayForPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.PayForPurchase); }

        public static void ConfirmPurchase(ConfirmPurchaseRequest request, Action<ConfirmPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.ConfirmPurchase); }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.AddUserVirtualCurrency); }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.UpdateUserTitleDisplayName); }

        public static void UnlockContainerItem(UnlockContainerItemRequest request, Action<UnlockContainerItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.UnlockContainerItem); }

        public static void ConsumeItem(ConsumeItemRequest request, Action<ConsumeItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.ConsumeItem); }

        public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.WritePlayerEvent); }

        /// <summary>
        /// No generic overload here; the real SDK also has ExecuteCloudScript&lt;TOut&gt;, which
        /// deserializes FunctionResult into TOut.
        /// </summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.ExecuteCloudScript); }

        public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.ValidateIOSReceipt); }

        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.ValidateGooglePlayPurchase); }

        public static void ValidateAmazonIAPReceipt(ValidateAmazonReceiptRequest request, Action<ValidateAmazonReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.ValidateAmazonIAPReceipt); }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.AndroidDevicePushNotificationRegistration); }

        public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request, Action<RegisterForIOSPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.RegisterForIOSPushNotification); }

        public static void Matchmake(MatchmakeRequest request, Action<MatchmakeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        { Call(request, resultCallback, errorCallback, PlayFabServer.Matchmake); }
    }
}
