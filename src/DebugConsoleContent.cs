/*
 * Mirrors DebugListener's console text into the Text on the same object. It subscribes at Start,
 * draws the current text at once, and unsubscribes when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleContent : MonoBehaviour {
	Text consoleText;

	// Use this for initialization
	void Start () {
		consoleText = GetComponent<Text>();
		DebugListener.onNewLogEntry += HandleNewEntry;
		HandleNewEntry();
	}

	void HandleNewEntry () {
		consoleText.text = DebugListener.Console;
	}

	void OnDestroy() {
		DebugListener.onNewLogEntry -= HandleNewEntry;
	}
}
