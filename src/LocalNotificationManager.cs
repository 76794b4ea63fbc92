using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reminders for a player who is away. Going to the background or quitting asks the managers for
/// theirs through "LocalNotificationManager.ScheduleNotification"; coming back cancels them. With
/// no device scheduler wired in, the pending reminders are kept in a list and logged.
/// </summary>
public class LocalNotificationManager : MonoBehaviour
{
    private static List<string> scheduledNotifications = new List<string>();

    public static void CreateNotification(TimeSpan delay, string title, string body, string ticker)
    {
        CreateNotification((int)delay.TotalSeconds, title, body, ticker);
    }

    public static void CreateNotification(int delaySeconds, string title, string body, string ticker)
    {
        string notification = string.Format("{0:u} {1}: {2} ({3})", DateTime.UtcNow.AddSeconds(delaySeconds), title, body, ticker);
        Debug.Log("LocalNotificationManager: scheduled " + notification);
        scheduledNotifications.Add(notification);
    }

    static void ScheduleNotifications()
    {
        // Quitting right after a pause schedules again, so the earlier set is dropped first.
        scheduledNotifications.Clear();
        if (LocalUserSettings.isLocalNotificationsEnabled) {
            NotificationManager.PostNotification("LocalNotificationManager.ScheduleNotification");
        }
    }

    void OnApplicationPause(bool paused)
    {
        if (paused) {
            ScheduleNotifications();
        } else {
            scheduledNotifications.Clear();
        }
    }

    void OnApplicationQuit()
    {
        ScheduleNotifications();
    }
}
