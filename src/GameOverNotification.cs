/*
 * Posts and waits on the game-over notification, which carries the finished GameBoard and is
 * identified by the constant id, the same value used by Post and Wait.
 */
using UnityEngine;

public class GameOverNotification
{
    public const string id = "GameOverNotification";

    public GameBoard GameBoard;

    public static void Post(object sender, GameBoard gameBoard) {
        NotificationManager.PostNotification(sender, id, new GameOverNotification { GameBoard = gameBoard });
    }

    /// <summary>
    /// Returns a WaitForNotification keyed on the same id that Post uses.
    /// </summary>
    public static WaitForNotification Wait() {
        return new WaitForNotification(GameOverNotification.id);
    }
}
