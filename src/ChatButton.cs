/*
 * Passes mute and emote sending to ChatController, and hides itself outside remote play.
 */
using UnityEngine;

public class ChatButton : MonoBehaviour
{
	void Start()
	{
		if (GameBoardManager.activeGameType != GameType.PlayRemote)
		{
			gameObject.SetActive(false);
		}
	}

	public bool mute
	{
		get
		{
			return ChatController.mute;
		}
		set
		{
			ChatController.mute = value;
		}
	}

	public void SendEmote(int id)
	{
		ChatController.SendEmote(id);
	}
}
