/*
 * Fills a flag label with one localized line per flag string, with line breaks between entries and
 * none after the last.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class StoreItemButtonFlag : MonoBehaviour {
    [SerializeField]
    private TextMeshProUGUI label;

    private const string percentFlag = "PERCENTMORE_";

    public void SetFlags(string[] flags) {
		// Clearing first leaves the label empty when flags is null.
		label.text = string.Empty;
		
		if (flags == null) {
            return;
        }

        StringBuilder sb = new StringBuilder();
        for(int i = 0; i < flags.Length; ++i) {
            string f = flags[i];
            // A flag such as PERCENTMORE_25 becomes the percent-more string with 25; an unparsable
            // suffix passes 0.
            if(f.StartsWith(percentFlag)) {
                string percent = f.Substring(percentFlag.Length);
                int percentNum = 0;
                int.TryParse(percent, out percentNum);
                sb.Append(LocalizationManager.GetLocalizedString("STRING_STORE_FLAG_PERCENTMORE", percentNum));
            } else {
                sb.Append(LocalizationManager.GetLocalizedString(f));
            }

            if (i + 1 < flags.Length) {
                sb.AppendLine();
            }
        }

		label.text = sb.ToString();
    }
}
