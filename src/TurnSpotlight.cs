using UnityEngine;

[RequireComponent(typeof(Animator))]
public class TurnSpotlight : MonoBehaviour
{
	/// <summary>
	/// The first spotlight to wake becomes the shared instance. Later ones destroy themselves.
	/// </summary>
	static Animator _sharedSpotlight = null;

	/// <summary>
	/// Get the singleton of the Turn Spotlights being used in the game
	/// </summary>
	/// <value>The shared spotlight.</value>
	public static Animator sharedSpotlight
	{
		get
		{ 
			return _sharedSpotlight; 
		}
	}

	void Awake()
	{
		// Do a sanity check to make sure this is the only light messing with the game 
		if (_sharedSpotlight != null)
		{
			DestroyImmediate(this.gameObject);
			return;
		}
		_sharedSpotlight=GetComponent<Animator>();
	}

	void OnDestroy()
	{
        // Only the registered instance clears the reference, so destroying a duplicate leaves the
        // shared one in place.
        if (_sharedSpotlight == GetComponent<Animator>())
            _sharedSpotlight = null;
	}
}
