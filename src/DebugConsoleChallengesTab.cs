using UnityEngine;
using TMPro;
using PlayFab.ClientModels;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

/// <summary>
/// Empty placeholder with no behavior.
/// </summary>
public class DebugConsoleChallengesTab : MonoBehaviour {
	// Use this for initialization
	void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
	}
}
