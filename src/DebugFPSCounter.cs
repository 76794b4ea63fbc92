/*
 * Shows a smoothed frame rate in a Text only when AppController.IsDebug is set, refreshing the
 * label every second frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugFPSCounter : MonoBehaviour {
	[SerializeField]
	private Text fpsCounter;
	private int frameCount = 0;
	private float deltaTime = 0;

	// Use this for initialization
	void Start () {
		if (!AppController.IsDebug) {
			gameObject.SetActive (false);
			return;
		}
		DontDestroyOnLoad (transform.parent);
		if (fpsCounter == null) {
			fpsCounter = GetComponent<Text> ();
		}
	}
	void Update() {
		frameCount++;
		// Moves the average 10% toward each new frame time, so a steady 0.016 s settles near 62.50
		// FPS.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		if (frameCount > 1) {
			float fps = 1.0f / deltaTime;
			fpsCounter.text = string.Format ("{0:N2}", fps);
			frameCount = 0;
		}
	}
}
