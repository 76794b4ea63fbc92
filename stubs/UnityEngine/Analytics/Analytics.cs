// Stand-in for Unity Analytics: custom events are logged, nothing is sent.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            Debug.Log("UnityAnalytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData)));
        }

        public static void FlushEvents() { }
    }
}
