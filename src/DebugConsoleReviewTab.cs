/*
 * Every frame, shows the review prompt state read from ReviewManager; buttons reset either the
 * decline count or the whole review state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleReviewTab : MonoBehaviour {
    public Text laterCountLabel;
    public Text timeSinceLastReviewLabel;
    public Text statusLabel;

    void Update()
    {
        bool hasReviewed = ReviewManager.hasReviewed;
        int declinedCount = ReviewManager.DeclinedCount;
        laterCountLabel.text = "Later count: " + ReviewManager.DeclinedCount;
        
        // A finished review takes priority, then more than three declines. For example, a count of
        // 4 shows the exceeded text, while 3 still shows ready.
        if(hasReviewed)
        {
            statusLabel.text = "Status: Reviewed";
        }
        else if(declinedCount > 3)
        {
            statusLabel.text = "Status: later count exceeded";
        }
        else
        {
            statusLabel.text = "Status: ready to display";
        }
    }

    public void ResetLaterCount()
    {
        ReviewManager.DeclinedCount = 0;
    }

    public void ResetReviews()
    {
        ReviewManager.Reset();
    }
}
