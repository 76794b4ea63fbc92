/*
 * Counts down to a UTC finish time and shows the remaining time in countLabel as
 * hours:minutes:seconds, changing the text at most once per whole second. At zero it shows "Ready"
 * and stops updating until timeRemaining is set again.
 */
using System;
using TMPro;
using UnityEngine;

public class CountdownTimer : MonoBehaviour
{
    public DateTime finishTime;
    public TMP_Text countLabel;

    private bool disableUpdate = false;
    private int lastValue = -1;

    public TimeSpan timeRemaining
    {
        get
        {
            return finishTime - DateTime.UtcNow;
        }
        set
        {
            // Setting the property clears disableUpdate, so a timer that already showed "Ready"
            // starts counting again.
            finishTime = DateTime.UtcNow + value;
            disableUpdate = false;
        }
    }

    void Update()
    {
        if (disableUpdate) return;

        string countText = null;

        var count = finishTime - DateTime.UtcNow;

        if (count.TotalSeconds > 0)
        {
            // Returns early while the whole second is unchanged. For example, 3725.4 s remaining
            // shows 1:02:05, and hours come from TotalHours, so they can go past 23.
            if (lastValue == (int)count.TotalSeconds) return;

            countText = string.Format("{0:D0}:{1:D2}:{2:D2}", (int)count.TotalHours, count.Minutes, count.Seconds);
            lastValue = (int)count.TotalSeconds;
        }
        else
        {
            countText = "Ready";
            disableUpdate = true; // no need to keep updating, will be corrected the next time timeRemaining is set.
        }

        if (countText != countLabel.text) countLabel.text = countText;
    }
}
