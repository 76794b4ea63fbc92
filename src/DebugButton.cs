/*
 * Keeps a button that opens the debug console only when AppController.IsDebug is set; otherwise
 * the button's whole object is destroyed in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugButton : MonoBehaviour {

    void Awake() {
        bool
            shouldShow = false;

        shouldShow |= AppController.IsDebug;

        if (shouldShow) {
            GetComponent<Button>().onClick.AddListener(ShowDebugConsole);
        } else {
            DestroyObject(gameObject);
        }
    }

    void ShowDebugConsole() {
        DebugConsole.Show();
    }

}
