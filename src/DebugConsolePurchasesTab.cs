/*
 * Once, at Start, writes the purchased item names into a label, one indented line each under a
 * heading.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;

public class DebugConsolePurchasesTab : MonoBehaviour {

	public Text purchaseListLabel;

	void Start ()
    {
        StringBuilder sb = new StringBuilder();

        if (PlayFabManager.PurchasedItems.Count > 0)
        {
            sb.AppendLine("Purchases:");
            for (int i = 0; i < PlayFabManager.PurchasedItems.Count; i++)
            {
                string item = PlayFabManager.PurchasedItems[i];
                sb.Append("    ");
                sb.AppendLine(item);
            }
            sb.AppendLine();
        }

        // The builder is empty only when the purchase list is empty, so in that case the label
        // shows a placeholder.
        if(sb.Length == 0)
        {
            sb.Append("No purchases");
        }
        
        purchaseListLabel.text = sb.ToString();
    }

}
