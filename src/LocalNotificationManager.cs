using System;
using UnityEngine;

/// <summary>
/// Reminders for a player who is away. Going to the background or quitting asks the managers for
/// theirs through "LocalNotificationManager.ScheduleNotification". With no device scheduler wired
/// in, each reminder is logged.
/// </summary>
public class LocalNotificationManager : MonoBehaviour
{
    public static void CreateNotification(TimeSpan delay, string title, string body, string ticker)
    {
        CreateNotification((int)delay.TotalSeconds, title, body, ticker);
    }

    public static void CreateNotification(int delaySeconds, string title, string body, string ticker)
    {
        string notification = string.Format("{0:u} {1}: {2} ({3})", DateTime.UtcNow.AddSeconds(delaySeconds), title, body, ticker);
        Debug.Log("LocalNotificationManager: scheduled " + notification);
    }

    static void ScheduleNotifications()
    {
        if (LocalUserSettings.isLocalNotificationsEnabled) {
            NotificationManager.PostNotification("LocalNotificationManager.ScheduleNotification");
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused) {
            ScheduleNotifications();
        }
    }

    void OnApplicationQuit()
    {
        ScheduleNotifications();
    }
}
