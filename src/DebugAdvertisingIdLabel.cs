/*
 * Fills the Text on the same object with the device advertising identifier once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugAdvertisingIdLabel : MonoBehaviour {
	// Use this for initialization
	void Start () {
		GetComponent<Text>().text = SystemInfoManager.AdvertisingIdentifier;
	}
}
