/*
 * Writes both bet bounds scaled by the buy-in multiplier; base minimum 10 and maximum 500 with
 * multiplier 2 show 20 and 1000.
 */
using UnityEngine;

public class MinMaxBetLabel : MonoBehaviour
{
    void Start()
    {
        var gameBoard=GameBoardManager.gameBoard;
        var config = gameBoard.config;
        float leagueMultiplier = LeagueManager.currentBuyin.multiplier;

        float minBet =  config.baseMinBet * leagueMultiplier;
        float maxBet =  config.baseMaxBet * leagueMultiplier;
        GetComponent<TMPro.TMP_Text>().text = LocalizationManager.GetLocalizedString("STRING_GAME_BET_MINMAX", new [] {minBet.ToStringSIC(), maxBet.ToStringSIC()});
    }
}
