/*
 * Keeps a player's hands in list order. It appends or inserts empty hands and reports how many are
 * open, the index of the first open hand, and the highest finished hand. The indexes used here are
 * list positions, not PlayerHand.id values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

[JsonObject(MemberSerialization.OptIn)]
public class PlayerHands
{
    [JsonProperty] private List<PlayerHand> hands = new List<PlayerHand>();

    public PlayerHands()
    {
    }

    public int Count
    {
        get { return hands.Count; }
    }

    public int OpenCount
    {
        get 
        {
            int count = 0;
            for(int i = 0; i < hands.Count; ++i)
            {
                if(hands[i].state == PlayerHandState.Open)
                {
                    count++;
                }
            }
            return count; 
        }
    }

    /// <summary>
    /// Returns the list position of the first open hand, or -1 when the list is empty or no hand is
    /// open.
    /// </summary>
    public int FirstOpenHandId
    {
        get
        {
            int handId = -1;
            for(int i = 0; i < hands.Count; ++i)
            {
                if(hands[i].state == PlayerHandState.Open)
                {
                    handId = i;
                    break;
                }
            }
            return handId;
        }
    }

    public PlayerHand this[int index]
    {
        get { return hands[index]; }
    }

    public PlayerHand Add()
    {
        var hand = new PlayerHand();
        hands.Add( hand );
        return hand;
    }

    /// <summary>
    /// Shifts hands at location and beyond up one position, so indexes saved earlier for those
    /// hands now point one place too low.
    /// </summary>
    public PlayerHand Insert( int location )
    {
        var hand = new PlayerHand();
        hands.Insert( location, hand );
        return hand;
    }

    public PlayerHand GetBestHand()
    {
        PlayerHand bestHand = null;

        for ( int i = 0; i < hands.Count; ++i )
        {
            var hand = hands[i];
            // State is tested as bit flags: a hand qualifies only when neither the Open bit nor
            // the Bust bit is set.
            if ( ( hand.state & ( PlayerHandState.Open | PlayerHandState.Bust ) ) == 0 )
            {
                // Only a strictly higher count replaces the current best, so with totals 19, 20,
                // 20 the first 20 is kept. Null is returned when every hand is open or bust, or
                // when there are no hands.
                if ( bestHand == null || bestHand.count < hand.count )
                {
                    bestHand = hand;
                }
            }
        }

        return bestHand;
    }

    public void Clear()
    {
        hands.Clear();
    }
}
