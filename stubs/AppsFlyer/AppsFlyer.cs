// Stand-in for the AppsFlyer attribution SDK: every call is logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    static void Log(string what) { Debug.Log("AppsFlyer: " + what); }

    public static void init(string devKey) { Log("init"); }

    public static void setAppID(string appId) { Log("app id " + appId); }

    public static void setIsDebug(bool isDebug) { Log("debug " + isDebug); }

    public static void getConversionData() { Log("get conversion data"); }

    public static void trackAppLaunch() { Log("app launch"); }

    /// <summary>
    /// The real SDK later sends its results to the named object's methods; this stub never calls
    /// them.
    /// </summary>
    public static void createValidateInAppListener(string objectName, string successMethod, string failureMethod) { Log("in-app listener " + objectName); }

    public static void loadConversionData(string objectName, string successMethod, string failureMethod) { Log("conversion data listener " + objectName); }

    public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
    {
        Log("validate receipt " + price + " " + currency);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Log(eventName + " " + string.Join(", ", eventValues));
    }
}
