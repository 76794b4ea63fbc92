/*
 * Shows SystemInfoManager.BundleVersion once at start, in a TMP_Text on this object or else in a
 * legacy Text; if neither is present, nothing is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BundleVersionLabel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        var textLabel = GetComponent<TMP_Text>();
        if(textLabel != null)
        {
            textLabel.text = SystemInfoManager.BundleVersion;
        }
        else
        {
            var oldTextLabel = GetComponent<Text>();
            if(oldTextLabel != null)
            {
                oldTextLabel.text = SystemInfoManager.BundleVersion;
            }
        }
    }
}
