/*
 * Shows the current player id in this object's Text once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugPlayFabUserIdLabel : MonoBehaviour {

    void Start ()
    {
        GetComponent<Text>().text = PlayFabManager.PlayFabId;
	}
}
