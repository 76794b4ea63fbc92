/*
 * Builds a player name by joining one entry from column 0 and one from column 1 of the title-data
 * name table. Each row index is drawn at random until it differs from the rows drawn for that slot
 * in earlier calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerNameGenerator
{
    static HashSet<int> usedRow1 = new HashSet<int>();
    static HashSet<int> usedRow2 = new HashSet<int>();
    static HashSet<int> usedRow3 = new HashSet<int>();

    public static string Generate()
    {
        var table = PlayFabManager.TitleData.playerNames;
        int row1;
        do
        {
            row1 = Random.Range( 0, table.rowCount );
        } while ( usedRow1.Contains( row1 ) );

        int row2;
        do
        {
            row2 = Random.Range( 0, table.rowCount );
        } while ( usedRow2.Contains( row2 ) );

        int row3;
        do
        {
            row3 = Random.Range( 0, table.rowCount );
        } while ( usedRow3.Contains( row3 ) );

        // Rows are recorded only after all three picks. Each slot has its own set, so the same row
        // can still be used in different slots.
        usedRow1.Add( row1 );
        usedRow2.Add( row2 );
        usedRow3.Add( row3 );
        var playerName = string.Format( "{0}{1}", table[0,row1], table[1,row2] );
        Debug.LogFormat( "Created player name '{0}'", playerName );
        return playerName;
    }
}
