/*
 * Bet button labeled with the localized max-bet string; its bet asks the game controller for the
 * maximum.
 */
using UnityEngine;

public class MaxBetButton : BetButton
{
    protected override string ContentLabelValue
    {
        get
        {
            return LocalizationManager.GetLocalizedString("STRING_GAME_BET_MAX");
        }
    }

    protected override void MakeBet()
    {
        gameController.BetMax();
    }
}
