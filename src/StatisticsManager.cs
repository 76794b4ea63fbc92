/*
 * Exposes named player statistics as static int properties. Each getter passes a fixed key to
 * PlayFabManager.GetStatistic on every read, with no caching or checks here.
 */
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

public class StatisticsManager
{
	/// <summary>
	/// The one place the keys reach PlayFabManager, so changing where statistics come from only
	/// touches this method.
	/// </summary>
	static int GetStatistic(string key)
	{
		return PlayFabManager.GetStatistic (key);
	}

	/// <summary>
	/// Key strings are only matched at runtime; each must equal the name
	/// PlayFabManager.GetStatistic looks up.
	/// </summary>
	public static int TotalDollarsSpent
	{
		get
		{
			return GetStatistic ("TotalDollarsSpent");
		}
	}

    public static int GamesPlayed
    {
        get
        {
            return GetStatistic("GamesPlayed");
        }
    }
    public static int Rank1Total
    {
        get
        {
            return GetStatistic("Rank1Total");
        }
    }
    public static int Rank2Total
    {
        get
        {
            return GetStatistic("Rank2Total");
        }
    }
    public static int Rank3Total
    {
        get
        {
            return GetStatistic("Rank3Total");
        }
    }
    public static int HandsWonTotal
    {
        get
        {
            return GetStatistic("HandsWonTotal");
        }
    }
    public static int ChipsWonMax
    {
        get
        {
            return GetStatistic("ChipsWonMax");
        }
    }
    public static int ChipsWonTotal
    {
        get
        {
            return GetStatistic("ChipsWonTotal");
        }
    }
    public static int BlackjacksTotal
    {
        get
        {
            return GetStatistic("BlackjacksTotal");
        }
    }
    public static int HandsPlayedTotal
    {
        get
        {
            return GetStatistic("HandsPlayedTotal");
        }
    }
    public static int PlayerLevel
    {
        get
        {
            return GetStatistic("PlayerLevel");
        }
    }
    public static int SessionCount
    {
        get
        {
            return GetStatistic("SessionCount");
        }
    }
    public static int PurchaseCount
    {
        get
        {
            return GetStatistic("PurchaseCount");
        }
    }
    /// <summary>
    /// Units are whatever the stored statistic uses; this getter only converts nothing and returns
    /// it as is.
    /// </summary>
    public static int TotalPlayTime
    {
        get
        {
            return GetStatistic("TotalPlayTime");
        }
    }
}
