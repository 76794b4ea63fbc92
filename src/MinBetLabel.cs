/*
 * Writes the localized minimum bet: the board's base minimum times the current buy-in multiplier,
 * e.g. 10 × 2.5 shows 25.
 */
using UnityEngine;

public class MinBetLabel : MonoBehaviour
{
    void Start()
    {
        var gameBoard=GameBoardManager.gameBoard;
        var config = gameBoard.config;
        float leagueMultiplier = LeagueManager.currentBuyin.multiplier;

        float minBet =  config.baseMinBet * leagueMultiplier;
        GetComponent<TMPro.TMP_Text>().text = LocalizationManager.GetLocalizedString("STRING_GAME_BET_MIN", new [] {minBet.ToStringSIC()});
    }
}
