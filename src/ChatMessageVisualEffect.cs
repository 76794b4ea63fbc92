/*
 * Shows a localized chat message; setting messageKey looks up new text only when the key actually
 * changes.
 */
using UnityEngine;
using TMPro;

public class ChatMessageVisualEffect : VisualEffect
{
	private string _messageKey = null;

	public string messageKey
	{
		get
		{
			return _messageKey;
		}
		set
		{
			if (_messageKey != value)
			{
				_messageKey = value;
				textMesh.text = LocalizationManager.GetLocalizedString(_messageKey);
			}
		}
	}

	[SerializeField]
	private TextMeshProUGUI textMesh;
}
