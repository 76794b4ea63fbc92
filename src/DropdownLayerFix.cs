/*
 * On start, turns off sorting override on this object's Canvas, so the canvas takes its sort order
 * from its parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownLayerFix : MonoBehaviour {
    private void Start()
    {
        Canvas canvas = GetComponent<Canvas>();
        canvas.overrideSorting = false;
    }
}
