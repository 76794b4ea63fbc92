/*
 * Submits the bet on click and becomes clickable when a submit is forced.
 */
using UnityEngine;

public class SubmitBetButton : BetControlButton
{
    protected override void HandleClick()
    {
        gameController.SubmitBet(false);
    }

    protected override void OnForceSubmit()
    {
        button.interactable = true;
    }
}
