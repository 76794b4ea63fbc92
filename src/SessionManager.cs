using System;
using UnityEngine;

/// <summary>
/// Sessions on top of the ones PlayFabManager records. A launch starts one, and so does a return
/// after more than ten minutes in the background.
/// </summary>
public static class SessionManager
{
    private const float NewSessionAfterBackgroundTimeout = 600.0f; // seconds
    private const string PlayTimeKey = "sm:totalPlayTime";

    private static float sessionStartTime;
    private static float activeStartTime;
    private static float? pausedTime;

    public static int SessionCount { get { return PlayFabManager.sessionCount; } }

    public static bool IsFirstSession { get { return SessionCount <= 1; } }

    /// <summary>
    /// Seconds since the session started.
    /// </summary>
    public static float SessionDuration { get { return Time.realtimeSinceStartup - sessionStartTime; } }

    /// <summary>
    /// Seconds in the foreground over all sessions; the time is banked at each pause.
    /// </summary>
    public static float TotalPlayTime
    {
        get { return PlayerPrefs.GetFloat(PlayTimeKey) + (pausedTime.HasValue ? 0f : Time.realtimeSinceStartup - activeStartTime); }
    }

    public static void StartSession()
    {
        sessionStartTime = activeStartTime = Time.realtimeSinceStartup;
        pausedTime = null;
        PlayFabManager.RecordSession(DateTime.UtcNow);
        NotificationManager.PostNotification("sessionStarted");
    }

    public static void Pause(bool paused)
    {
        if (paused) {
            PlayerPrefs.SetFloat(PlayTimeKey, TotalPlayTime);
            pausedTime = Time.realtimeSinceStartup;
        } else if (pausedTime.HasValue) {
            if (Time.realtimeSinceStartup - pausedTime.Value > NewSessionAfterBackgroundTimeout) {
                StartSession();
            } else {
                activeStartTime = Time.realtimeSinceStartup;
                pausedTime = null;
            }
        }
    }
}
