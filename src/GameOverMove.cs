/*
 * Marks the end of the game with only the base Move fields and the GameOver type.
 */
using Newtonsoft.Json;
using UnityEngine;

[JsonObject( MemberSerialization.OptIn )]
public class GameOverMove : Move
{
    [JsonConstructor]
    private GameOverMove() { }
    public GameOverMove( int playerId ) : base( playerId )
    {
        type = MoveType.GameOver;
    }
}
