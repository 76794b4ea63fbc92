/*
 * A console tab panel built on DebugConsoleTabPanel that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleConsoleTab : DebugConsoleTabPanel {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
