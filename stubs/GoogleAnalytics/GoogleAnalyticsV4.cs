// Stand-in for the Google Analytics v4 Unity plugin: hits are logged, nothing is sent.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public void LogEvent(EventHitBuilder hit) { Debug.Log("GoogleAnalytics: event " + hit); }

    public void LogTiming(TimingHitBuilder hit) { Debug.Log("GoogleAnalytics: timing " + hit); }

    public void DispatchHits() { }
}
