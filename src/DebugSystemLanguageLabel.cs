/*
 * Writes the device's system language into this object's Text once, at Start; Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugSystemLanguageLabel : MonoBehaviour {

    Text label;

    void Start()
    {
        label = GetComponent<Text>();
        label.text = string.Format("System Language: {0}",Application.systemLanguage);
    }
    void Update ()
    {

    }

}
