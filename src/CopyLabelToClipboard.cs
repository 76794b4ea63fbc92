/*
 * When the Button on the same object is clicked, this copies the serialized Text label's current
 * text to the clipboard through SystemInfoManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopyLabelToClipboard : MonoBehaviour {

	[SerializeField]
	Text labelToCopy;
	
	// Use this for initialization
	void Start () {
		GetComponent<Button>().onClick.AddListener(HandleClick);
	}
	
	void HandleClick () {
		Debug.Log("Setting clipboard");
		SystemInfoManager.ClipboardContents = labelToCopy.text;
	}
}
