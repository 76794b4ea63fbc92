// Sent as an int over the network and from the chat buttons.
public enum EmoteID
{
	EMOTE_THUMB,
	EMOTE_RAGE,
	EMOTE_SAD,
	EMOTE_LOADED,
	EMOTE_GOODLUCK,
	EMOTE_WELLPLAYED,
	EMOTE_WOW,
	EMOTE_THANKS,
	EMOTE_GOODGAME,
	EMOTE_OOPS
}
