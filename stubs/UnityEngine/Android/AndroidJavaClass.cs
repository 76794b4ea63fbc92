// Stand-in for Unity's Java bridge: the project's device plugins answer as a phone from the Google Play store.
using System;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public void CallStatic(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaClass: " + className + "." + methodName);
            // The device's clipboard is the one the engine reads.
            if (methodName == "SetClipboardString") GUIUtility.systemCopyBuffer = (string)args[0];
            // The plugin reports the network state back to the system-info object on a later frame.
            if (methodName == "Initialize") {
                EngineLoop.Defer(() => {
                    var go = GameObject.Find("SystemInfoManager");
                    if (go != null) go.SendMessage("onReachabilityUpdated", "ReachableViaWiFi");
                });
            }
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object value;
            switch (methodName) {
                case "SystemLocale": value = "en-US"; break;
                case "DeviceType": value = "Phone"; break;
                case "FullBundleVersion": value = Environment.GetEnvironmentVariable("BUNDLE_VERSION") ?? "1.0.0"; break;
                case "BundleIdentifier": value = "com.example.blackjack"; break;
                case "AdvertisingIdentifier": value = "00000000-0000-0000-0000-000000000000"; break;
                case "IsPackageFromAmazon": value = false; break;
                case "GetApiLevel": value = 26f; break;
                default: throw new NotSupportedException(className + "." + methodName);
            }
            return (T)value;
        }
    }
}
