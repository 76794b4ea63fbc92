/*
 * Posts and waits on the hand-over notification, which carries the board, the move that ended the
 * hand and the results for each hand, all sent under one constant id.
 */
using UnityEngine;

public class HandOverNotification
{
    public const string id = "HandOverNotification";

    public GameBoard GameBoard;
    public Move Move;
    public HandResult[] HandResults;

    public static void Post(object sender, Move move, HandResult[] handResults, GameBoard gameBoard) {
        NotificationManager.PostNotification(sender, id, new HandOverNotification { GameBoard = gameBoard, Move = move, HandResults = handResults });
    }

    /// <summary>
    /// Returns a WaitForNotification keyed on the same id that Post uses.
    /// </summary>
    public static WaitForNotification Wait() {
        return new WaitForNotification(id);
    }
}
