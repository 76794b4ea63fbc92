/*
 * A static entry point for chat emotes, backed by one scene instance: the first instance is kept
 * and later ones destroy their own component. ShowEmote draws a received emote at a transform's
 * position unless chat is muted. Image emotes go to their own effects, and other IDs look up their
 * text in emoteStrings. SendEmote passes an id to the client mediator and logs an analytics event
 * for it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ChatController : MonoBehaviour
{
	[Serializable]
	public class textEmoteEntry
	{
		public string text;
		public EmoteID emoteID;
	}

	[SerializeField]
	private ClientMediator clientMediator;
	[SerializeField]
	private textEmoteEntry[] emoteStrings;
	[SerializeField]
	private Canvas emoteCanvas;

	private static ChatController sharedController;

	public static bool mute
	{
		get
		{
			return !LocalUserSettings.isPlayerChatEnabled;
		}
		// Mute is the inverse of the stored chat setting, and the analytics event is logged only
		// on an actual change to muted.
		set
		{
			if (mute != value)
			{
				LocalUserSettings.isPlayerChatEnabled = !value;
				if (mute)
				{
					AnalyticsManager.Log_ChatMuted();
				}
			}
		}
	}

	void Awake()
	{
		if (sharedController != null)
		{
			// DestroyImmediate(this) removes only this component, not its GameObject.
			DestroyImmediate(this);
			return;
		}
		sharedController = this;
	}

	void OnDestroy()
	{
		if (sharedController == this)
		{
			sharedController = null;
		}
	}

	public static void ShowEmote(EmoteID id, Transform referencePoint)
	{
		if (mute)
		{
			return;
		}

		switch (id)
		{
			case EmoteID.EMOTE_THUMB:
				// These static calls go through sharedController, so an instance must have run
				// Awake first.
				InGameVfxManager.ShowThumbEmote(referencePoint.position, sharedController.emoteCanvas);
				break;
			case EmoteID.EMOTE_RAGE:
				InGameVfxManager.ShowRageEmote(referencePoint.position, sharedController.emoteCanvas);
				break;
			case EmoteID.EMOTE_SAD:
				InGameVfxManager.ShowSadEmote(referencePoint.position, sharedController.emoteCanvas);
				break;
			case EmoteID.EMOTE_LOADED:
				InGameVfxManager.ShowLoadedEmote(referencePoint.position, sharedController.emoteCanvas);
				break;
			default:
				{
					// Array.Find returns null when no entry matches; the error is then logged and
					// nothing is shown.
					textEmoteEntry emoteEntry = Array.Find(sharedController.emoteStrings, (entry) => { return entry.emoteID == id; });
					if (emoteEntry == null)
					{
						Debug.LogErrorFormat("ChatController: No string found for text emote: {0}", id);
						return;
					}
					InGameVfxManager.ShowChatMessage(emoteEntry.text, referencePoint.position, sharedController.emoteCanvas);
				}
				break;
		}
	}

	public static void SendEmote(EmoteID id)
	{
		sharedController.clientMediator.SendEmote(id);

		switch (id)
		{
			case EmoteID.EMOTE_THUMB:
				AnalyticsManager.Log_ChatSent("Emoji_ThumbsUp");
				break;
			case EmoteID.EMOTE_RAGE:
				AnalyticsManager.Log_ChatSent("Emoji_Angry");
				break;
			case EmoteID.EMOTE_SAD:
				AnalyticsManager.Log_ChatSent("Emoji_Sad");
				break;
			case EmoteID.EMOTE_LOADED:
				AnalyticsManager.Log_ChatSent("Emoji_CashMoney");
				break;
			case EmoteID.EMOTE_GOODLUCK:
				AnalyticsManager.Log_ChatSent("Text_Good Luck!");
				break;
			case EmoteID.EMOTE_WELLPLAYED:
				AnalyticsManager.Log_ChatSent("Text_Well Played");
				break;
			case EmoteID.EMOTE_WOW:
				AnalyticsManager.Log_ChatSent("Text_Wow");
				break;
			case EmoteID.EMOTE_THANKS:
				AnalyticsManager.Log_ChatSent("Text_Thanks");
				break;
			case EmoteID.EMOTE_GOODGAME:
				AnalyticsManager.Log_ChatSent("Text_Good Game");
				break;
			case EmoteID.EMOTE_OOPS:
				AnalyticsManager.Log_ChatSent("Text_Oops");
				break;
		}
	}

	public static void SendEmote(int id)
	{
		// An int that is not a defined EmoteID is logged as an error and nothing is sent.
		if (Enum.IsDefined(typeof(EmoteID), id))
		{
			SendEmote((EmoteID)id);
		}
		else
		{
			Debug.LogErrorFormat("ChatController: No Emote for index {0}", id);
		}
	}
}
