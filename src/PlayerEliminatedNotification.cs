/*
 * Posts a notification naming the eliminated player's id together with the board, under a constant
 * id; it offers posting only, with no wait helper.
 */
using FMODUnity;
using UnityEngine;

public class PlayerEliminatedNotification
{
    public const string id = "PlayerEliminatedNotification";
    

    public int PlayerId;
    public GameBoard GameBoard;

    public static void Post(object sender, int eliminatedPlayerId, GameBoard gameBoard)
    {
      NotificationManager.PostNotification(sender, id, new PlayerEliminatedNotification { PlayerId = eliminatedPlayerId, GameBoard = gameBoard});
    }
}
