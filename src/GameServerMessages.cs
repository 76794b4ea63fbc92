using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;

/// <summary>
/// Message ids shared by client and server; both sides must use the same values. Numbers from 1001
/// up are game messages, grouped below by sending direction.
/// </summary>
public class GameServerMsgTypes 
{
	// to server
	/* Send this message over the MsgTye.Authenticate channel to login to the server */
	public const short Authenticate = 200;

	// from server
	public const short OnAuthenticated = 201;

	//custom messages
	public const short ServerMove = 1001;
	public const short SendBoardInfo = 1002;
	public const short ShowEmote = 1003;
	public const short GameStart = 1008;
	public const short PlayerEliminated = 1009;
	public const short Kicked = 1011;
	public const short Rewarded = 1013;

	//client messages
	public const short ClientMove = 1004;
	public const short GetBoardInfo = 1005;
	public const short SendEmote = 1006;
	public const short ReadyToStart = 1007;
	public const short PlayerForfeit = 1010;
	public const short PlayerCancelMatchmaking = 1012;
}

/// <summary>
/// Server settings data.
/// </summary>
public class ServerSettingsData
{
	/// <summary>
	/// Server domain used to identify backend servers
	/// </summary>
	public string GameMode = "mode-1";

	/// <summary>
	/// Server domain for the game server
	/// </summary>
	public string ServerHostDomain = "localhost";

	/// <summary>
	/// Server port for the game server
	/// </summary>
	public int ServerHostPort = 7777;

	/// <summary>
	/// Title used for external requests
	/// </summary>
	public string TitleId;

	/// <summary>
	/// Game id to use for PlayFab API calls
	/// </summary>
	public ulong GameId;

	/// <summary>
	/// Game build version
	/// </summary>
	public string GameBuildVersion;

	/// <summary>
	/// Server host region
	/// </summary>
	public string ServerHostRegion;

	/// <summary>
	/// PlayFab api endpoint, used to replace default PlayFab api calls with a private endpoint
	/// </summary>
	public string PlayFabApiEndpoint;

	/// <summary>
	/// Title secret key used for Cloud Script and other secure calls from the server
	/// </summary>
	public string TitleSecretKey;

	/// <summary>
	/// Custom data passed to server when it is started
	/// </summary>
	public string CustomData;

	/// <summary>
	/// UNET game server connection config
	/// </summary>
	public ConnectionConfig connectionConfig;

	//server logging config
	public bool IsCustomLogFile;
	public string LogFilePath;
	public string OutputFilesDirectory;
	public string BatchMode;
	public List<string> LogEntries;
	public bool CopyLogFiles;
}

/// <summary>
/// NetworkReader has no field tags, so Deserialize must read fields in exactly the order Serialize
/// writes them.
/// </summary>
public class AuthTicketMessage : MessageBase 
{
	public string PlayFabId;
	public string AuthTicket;
	public bool IsLocal;
	public string BuyInID;

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write (PlayFabId);
		writer.Write (AuthTicket);
		writer.Write (IsLocal);
		writer.Write (BuyInID);
	}

	public override void Deserialize(NetworkReader reader)
	{
		PlayFabId = reader.ReadString ();
		AuthTicket = reader.ReadString ();
		IsLocal = reader.ReadBoolean ();
		BuyInID = reader.ReadString ();
	}
}

public class EmoteMessage : MessageBase
{
	public EmoteID emoteID;
	public int playerID;

	public override void Serialize(NetworkWriter writer)
	{
		// emoteID is written as a fixed 4-byte int. playerID is written as a packed unsigned
		// value; a negative id still round-trips through the casts but takes the longest packed
		// form.
		writer.Write ((int)emoteID);
		writer.WritePackedUInt32((UInt32)playerID);
	}

	public override void Deserialize(NetworkReader reader)
	{
		emoteID = (EmoteID)reader.ReadInt32 ();
		playerID = (int)reader.ReadPackedUInt32();
	}
}

public class GameBoardInfoMessage : MessageBase
{
	public int playerIndex;
	public uint moveCounter;
	public string serializedBoard;

	// Utility variable; not part of serialized message. Intended for receiving side.
	GameBoard gameBoard;

	// Helper method for receiving side.
	public GameBoard GetGameBoard() {
		if (gameBoard == null) {
			gameBoard = JsonConvert.DeserializeObject<GameBoard>(serializedBoard);
		}
		return gameBoard;
	}

	public override void Serialize(NetworkWriter writer)
	{
		writer.WritePackedUInt32((uint)playerIndex);
		writer.WritePackedUInt32(moveCounter);
		writer.Write (serializedBoard);
	}

	public override void Deserialize(NetworkReader reader)
	{
		playerIndex = (int)reader.ReadPackedUInt32();
		moveCounter = reader.ReadPackedUInt32();
		serializedBoard = reader.ReadString ();
	}
}

/// <summary>
/// One lazily built config shared by every connection. Its single ReliableSequenced channel is
/// channel 0.
/// </summary>
public static class SharedNetworkConfig {
	private static ConnectionConfig _config = null;
	public static ConnectionConfig config {
		get {
			if (_config == null) {
				ConnectionConfig autoConfig = new ConnectionConfig ();
				autoConfig.NetworkDropThreshold = 40;
				autoConfig.OverflowDropThreshold = 20;
				// Packet size is in bytes.
				autoConfig.PacketSize = 1470;
				autoConfig.AcksType = ConnectionAcksType.Acks96;
				autoConfig.MaxSentMessageQueueSize = 256;
				// These are milliseconds: 4000 gives a 4 s connect and disconnect timeout, and
				// pings go out every 1000 ms.
				autoConfig.ConnectTimeout = 4000;
				autoConfig.DisconnectTimeout = 4000;
				autoConfig.PingTimeout = 1000;
				autoConfig.AckDelay = 10;

				autoConfig.AddChannel (QosType.ReliableSequenced);
				// A validation failure is only logged. The config is still cached and returned.
				try {
					ConnectionConfig.Validate (autoConfig);
				} catch (Exception ex) {
					Debug.LogException (ex);
				}

				_config = autoConfig;
			}

			return _config;
		}
	}
}
