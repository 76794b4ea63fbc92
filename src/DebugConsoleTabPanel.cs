/*
 * Empty base class for panels that the tab buttons and the controller handle.
 */
using UnityEngine;

public class DebugConsoleTabPanel : MonoBehaviour {
	
}
