using Newtonsoft.Json;
using UnityEngine.Networking;

/// <summary>
/// Contains the latest valid version and the buildout of the server connection
/// Android and iOS version numbers are determined by:
/// {Major}.{Minor}.{Build}.{Revision}
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ServerBuilds
{
	[JsonProperty]
	public string ServerBuildVersion;

	[JsonProperty]
	public string DevBuildVersion;

	[JsonProperty]
	public ConnectionConfigEnvelope ConnectionConfig;

	[JsonProperty]
	public ConnectionConfigEnvelope DevConnectionConfig;
}

/// <summary>
/// Contains configurations for the UNet LLAPI
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class ConnectionConfigEnvelope
{
	/// <summary>
	/// Maximum combined size for reliable messages. Reliable messages exceeding this size will return a SendStatus.MaxMessageSizeExceeded error on Send.
	/// Increase this to increase the maximum size of reliable messages.
	/// </summary>
	[JsonProperty]
	public ushort MaxCombinedReliableMessageSize;

	/// <summary>
	/// Maximum count of reliable messages that can be combined into a single packet. Attempting to send more reliable messages than this in a single Send/Flush call will result in a SendStatus.MaxMessageSizeExceeded error on Send.
	/// Increase this to increase the maximum number of reliable messages that can be sent in a single Send/Flush call.
	/// </summary>
	[JsonProperty]
	public ushort MaxCombinedReliableMessageCount;

	/// <summary>
	/// Number of packets that are in transit and have not had their delivery confirmed.
	/// </summary>
	[JsonProperty]
	public ushort MaxSentMessageQueueSize;

	/// <summary>
	/// Ack mode for reliable channels, passed through unchanged to ConnectionConfig.
	/// </summary>
	[JsonProperty]
	public ConnectionAcksType AcksType;

	/// <summary>
	/// Enable use of platform specific protocols. This only has effect on mobile platforms and is useful for testing ios low-speed optimizations in the editor.
	/// This should be enabled in most situations.
	/// </summary>
	[JsonProperty]
	public bool UsePlatformSpecificProtocols;

	/// <summary>
	/// Even if you don't use channel bandwidth sharing settings, you can choose an initial bandwidth for an open connection.
	/// Larger amounts of bandwidth will allow sending more packets per second.
	/// </summary>
	[JsonProperty]
	public uint InitialBandwidth;

	/// <summary>
	/// A connection punishes when a packet is exceeds through the channel bandwidth and wasn't confirmed ACK,
	/// BandwidthPeakFactor determinates how big the channel bandwidth punishment will be.
	/// </summary>
	[JsonProperty]
	public float BandwidthPeakFactor;

	/// <summary>
	/// Specifies the maximum size of the receive buffer of a WebSocket connection.
	/// This write-only property defines a limit to the size of messages that can be received.
	/// It is mainly required to mitigate certain potential denial-of-services security threats wuth the Abort option. Do NOT use the Abort option if you intend to send arbitrary binary or Text messages.
	/// Increase this to increase the maximum size of acceptable incoming messages on the WebSocket channels.
	/// </summary>
	[JsonProperty]
	public ushort WebSocketReceiveBufferMaxSize;

	// Maxmimum buffer size requested from kernel to OS, increase if OS buffer is handling many packets
	[JsonProperty]
	public uint UdpSocketReceiveBufferMaxSize;

	/// <summary>
	/// relative path to cert file on server
	/// </summary>
	[JsonProperty]
	public string SSLCertFilePath;

	/// <summary>
	/// relative path to private file on server
	/// </summary>
	[JsonProperty]
	public string SSLPrivateKeyFilePath;

	/// <summary>
	/// relative path to CA certificate file on server
	/// </summary>
	[JsonProperty]
	public string SSLCAFilePath;

	/// <summary>
	/// Send delay is interval to send all pending packets to the remote end regardless if we didn't reached the packetsize limit. This will help reducing packets count, but it will also increase latency.
	/// </summary>
	[JsonProperty]
	public uint SendDelay;

	/// <summary>
	/// Delay before acks are sent, passed through unchanged to ConnectionConfig.
	/// </summary>
	[JsonProperty]
	public uint AckDelay;

	/// <summary>
	/// MaxConnectionAttempt x ConnectionTimeout represent the interval that a connection must be accepted from the other end. If we don't accept the connection the connection state will be deleted. Also, the timer to wait for a connection is related with ConnectionTimeOut. If a generic timer timeout occurs and we are accepting a new connection Connection Timeout is incremented by 1. This feature gives the flexibility to connect end to end on a high latency.
	/// </summary>
	[JsonProperty]
	public byte MaxConnectionAttempt;

	/// <summary>
	/// When a packet is sent, we connection not acked will be sending by two factors, first is the bandwidth in the channel and second avgPacketSent. This threshold contains the advance tolerance to send a packet that were not acked (it means that could be potentially lost) instead of sending new packets.
	/// </summary>
	[JsonProperty]
	public byte OverflowDropThreshold;

	/// <summary>
	/// This value is the advance tolerance to send a packet that were not acked (it means that could be potentially lost) instead of sending new packets. The difference is that Network will only send those packets when the avgPacketSent is higher than bandwidth. This will help to maintain a better use of Network.
	/// </summary>
	[JsonProperty]
	public byte NetworkDropThreshold;

	/// <summary>
	/// Timeout for the connection's all-cost state, passed through unchanged to ConnectionConfig.
	/// </summary>
	[JsonProperty]
	public uint AllCostTimeout;

	/// <summary>
	/// Timeout for the reduced-ping state, passed through unchanged to ConnectionConfig.
	/// </summary>
	[JsonProperty]
	public uint ReducedPingTimeout;

	/// <summary>
	/// Connection candidates in low connection states (sending pings continuously) will wait to a possible ACK. This timeout will help to manage these states. If a candidate connection reach this timeout will be destroyed.
	/// </summary>
	[JsonProperty]
	public uint PingTimeout;

	/// <summary>
	/// Minimum update timeout, passed through unchanged to ConnectionConfig.
	/// </summary>
	[JsonProperty]
	public uint MinUpdateTimeout;

	/// <summary>
	/// Connection candidates wait to a connect ACK. If a candidate connection reach this timeout will be destroyed.
	/// </summary>
	[JsonProperty]
	public uint ConnectTimeout;

	/// <summary>
	/// If a disconnect message was sent and we wait for a connection reset response (it is useful to identify when a reliable disconnect packet arrived at remote end) we wait for a limit with this interval.
	/// </summary>
	[JsonProperty]
	public uint DisconnectTimeout;

	/// <summary>
	/// if a packet delivery fails, the packet will be resend on this interval.
	/// </summary>
	[JsonProperty]
	public uint ResendTimeout;

	/// <summary>
	/// This values describe the maximum size (in bytes) where a reliable fragmented packet begin their fragment process instead of keep sending a massive reliable packet.
	/// </summary>
	[JsonProperty]
	public ushort FragmentSize;

	/// <summary>
	/// This values describe the maximum amount (in bytes) of data where a channel packet becomes completed (and sent!).
	/// </summary>
	[JsonProperty]
	public ushort PacketSize;

	/// <summary>
	/// Builds a new ConnectionConfig on every read, so changes made to the returned object are not
	/// kept here.
	/// </summary>
	public ConnectionConfig connectionConfig
	{
		get
		{
			return new ConnectionConfig()
			{
				MaxCombinedReliableMessageCount = MaxCombinedReliableMessageCount,
				MaxCombinedReliableMessageSize = MaxCombinedReliableMessageSize,
				MaxSentMessageQueueSize = MaxSentMessageQueueSize,
				AcksType = AcksType,
				UsePlatformSpecificProtocols = UsePlatformSpecificProtocols,
				InitialBandwidth = InitialBandwidth,
				BandwidthPeakFactor = BandwidthPeakFactor,
				WebSocketReceiveBufferMaxSize = WebSocketReceiveBufferMaxSize,
				UdpSocketReceiveBufferMaxSize = UdpSocketReceiveBufferMaxSize,
				SSLCertFilePath = SSLCertFilePath,
				SSLPrivateKeyFilePath = SSLPrivateKeyFilePath,
				SSLCAFilePath = SSLCAFilePath,
				SendDelay = SendDelay,
				AckDelay = AckDelay,
				MaxConnectionAttempt = MaxConnectionAttempt,
				OverflowDropThreshold = OverflowDropThreshold,
				NetworkDropThreshold = NetworkDropThreshold,
				AllCostTimeout = AllCostTimeout,
				ReducedPingTimeout = ReducedPingTimeout,
				PingTimeout = PingTimeout,
				MinUpdateTimeout = MinUpdateTimeout,
				ConnectTimeout = ConnectTimeout,
				DisconnectTimeout = DisconnectTimeout,
				ResendTimeout = ResendTimeout,
				FragmentSize = FragmentSize,
				PacketSize = PacketSize,
			};
		}
	}
}
