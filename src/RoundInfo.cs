/*
 * Snapshots each seat's rank and bankroll at the start of a round, indexed by player id, along
 * with the ids eliminated during the round. It answers rank and bankroll lookups over those
 * arrays. Only eliminatedPlayers is checked for null; the other lookups read their arrays
 * directly.
 */
using System.Collections.Generic;
using MiriTo.Client.Common.Scripts.Extensions;
using Newtonsoft.Json;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class RoundInfo
{
    [JsonProperty]
    public int roundId;
    [JsonProperty]
    public int[] ranksAtRoundStart;
    [JsonProperty]
    public int[] bankRollAtRoundStart;
    [JsonProperty]
    public int[] eliminatedPlayers;

    public RoundInfo()
    {
    }

    public int eliminatedPlayerCount
    {
        get { return eliminatedPlayers == null ? 0 : eliminatedPlayers.Length; }
    }

    /// <summary>
    /// Appends by copying into an array one element longer, so adding 4 and then 2 gives [4, 2]. An
    /// id that is already present is ignored.
    /// </summary>
    public void AddEliminatedPlayer( int playerId )
    {
        if(eliminatedPlayers == null)
        {
            eliminatedPlayers = new int[]{ playerId };
        }
        else
        {
            if(!eliminatedPlayers.Contains( playerId ))
            {
                int[] oldArray = eliminatedPlayers;
                eliminatedPlayers = new int[oldArray.Length + 1];
                System.Array.Copy( oldArray, eliminatedPlayers, oldArray.Length );
                eliminatedPlayers[eliminatedPlayers.Length - 1] = playerId;
            }
        }
    }


    public int highestStartingBankroll
    {
        get
        {
            int highest = 0;
            // Starts from 0, so an empty array gives 0.
            bankRollAtRoundStart.each( ( int b ) => { highest = Mathf.Max( highest, b ); } );
            return highest;
        }
    }

    public int lowestStartingBankroll
    {
        get
        {
            // Seeded with the highest so the Min pass needs no sentinel; the zeros of the dealer and
            // eliminated seats are skipped.
            int lowest = highestStartingBankroll;
            // With starting bankrolls [0, 500, 300], lowest starts at 500 and ends at 300. If
            // every value is 0, the result stays at the highest, which is 0.
            bankRollAtRoundStart.each( ( int b ) => { if ( b != 0 ) lowest = Mathf.Min( lowest, b ); } );
            return lowest;
        }
    }

    /// <summary>
    /// Returns the lowest player id that holds the rank, or -1 if no player held it.
    /// </summary>
    public int GetPlayerAtStartingRank( int rank )
    {
        int playerId = -1;
        var players = GetPlayersAtStartingRank( rank );
        if(players.Length > 0)
        {
            playerId = players[0];
        }
        return playerId;
    }

    /// <summary>
    /// Collects every index whose starting rank equals rank, in ascending order. Several results
    /// mean the rank was shared.
    /// </summary>
    public int[] GetPlayersAtStartingRank( int rank )
    {
        var result = new List<int>(); 
        for(int i = 0; i < ranksAtRoundStart.Length; ++i)
        {
            if(ranksAtRoundStart[i] == rank)
            {
                result.Add( i );
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Returns the smallest rank strictly greater than the given one, or -1 if there is none. With
    /// ranks [0, 2, 1, 3] and rank 1, the result is 2.
    /// </summary>
    public int GetNextLowestRank( int rank )
    {
        int lowestRank = -1;
        for(int i = 0; i < ranksAtRoundStart.Length; ++i)
        {
            if(ranksAtRoundStart[i] > rank)
            {
                if(lowestRank == -1)
                {
                    lowestRank = ranksAtRoundStart[i];
                }
                else
                {
                    lowestRank = Mathf.Min( lowestRank, ranksAtRoundStart[i] );
                }
            }
        }
        return lowestRank;
    }

    /// <summary>
    /// Steps downward from rank until some player held one, so if nobody held rank 3 but someone
    /// held rank 2, asking for 3 returns that player's bankroll. Rank 0 is never looked up. If no
    /// rank down to 1 is held, playerId stays -1 and indexing the array throws
    /// IndexOutOfRangeException.
    /// </summary>
    public int GetStartingBankrollForRank( int rank )
    {
        var playerId = -1;
        while ( rank > 0 && playerId == -1 )
        {
            playerId = GetPlayerAtStartingRank( rank );
            rank--;
        }
        return bankRollAtRoundStart[playerId];
    }
}
