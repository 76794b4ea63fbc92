/*
 * Persistent registry mapping string keys to world positions. RegisterPosition components fill it
 * and the VFX managers read it. Awake makes the newest instance the shared one and keeps it across
 * scene loads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionManager : MonoBehaviour
{
	private static PositionManager sharedManager;

	private Dictionary<string, Vector3> positionReferences = new Dictionary<string, Vector3>();

	public const string SoftCurrencyPositionKey = "Soft Currency";
	public const string HardCurrencyPositionKey = "Hard Currency";
	public const string CoinDripPositionKey = "Coin Drip";

    public const string ExperiencePositionKey = "Experience";


    void Awake()
	{
		// Setup shared manager
		PositionManager.sharedManager = this;
		DontDestroyOnLoad(this.gameObject);
	}

	public static void RegisterPosition(string key, Vector3 worldPosition)
	{
        // Overwrites any earlier position stored under the same key.
        PositionManager.sharedManager.positionReferences[key] = worldPosition;
	}

	public static Vector3 GetRegisteredPosition(string key)
	{
		Vector3 result = Vector3.zero;
        // On a missing key TryGetValue writes the default, so an unregistered key yields
        // Vector3.zero.
        PositionManager.sharedManager.positionReferences.TryGetValue(key, out result);
		return result;
	}
}
