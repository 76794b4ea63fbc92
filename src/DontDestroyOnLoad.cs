using UnityEngine;

/// <summary>
/// Keeps this object alive across scene loads; it must be a root object for that to apply.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad (gameObject);
	}

}
