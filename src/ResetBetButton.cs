/*
 * Resets the bet on click and disables itself when a submit is forced.
 */
using UnityEngine;

public class ResetBetButton : BetControlButton
{
    protected override void HandleClick()
    {
        gameController.Reset();
    }

    protected override void OnForceSubmit()
    {
        button.interactable = false;
    }
}
