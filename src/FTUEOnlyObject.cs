/*
 * On wake, destroys its own game object unless the tutorial is running.
 */
using UnityEngine;

public class FTUEOnlyObject : MonoBehaviour {
	void Awake () {
        if (!LocalUserSettings.isRunningFTUE)
        {
            Destroy(gameObject);
        }
	}
}
