// Stand-in for UNet's ConnectionConfig: the transport settings the title data carries, kept as plain JSON-serializable fields.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public enum QosType { ReliableSequenced }
    public enum ConnectionAcksType { Acks32 = 1, Acks64, Acks96, Acks128 }

    public class ConnectionConfig
    {
        public ushort MaxCombinedReliableMessageCount, MaxCombinedReliableMessageSize, MaxSentMessageQueueSize, WebSocketReceiveBufferMaxSize, FragmentSize, PacketSize;
        public uint InitialBandwidth, UdpSocketReceiveBufferMaxSize, SendDelay, AckDelay, AllCostTimeout, ReducedPingTimeout, PingTimeout, MinUpdateTimeout, ConnectTimeout, DisconnectTimeout, ResendTimeout;
        public byte MaxConnectionAttempt, OverflowDropThreshold, NetworkDropThreshold;
        public ConnectionAcksType AcksType = ConnectionAcksType.Acks32;
        public bool UsePlatformSpecificProtocols;
        public float BandwidthPeakFactor;
        public string SSLCertFilePath, SSLPrivateKeyFilePath, SSLCAFilePath;
        public List<QosType> Channels = new List<QosType>();

        public int ChannelCount { get { return Channels.Count; } }

        public byte AddChannel(QosType value)
        {
            Channels.Add(value);
            return (byte)(Channels.Count - 1);
        }

        public static void Validate(ConnectionConfig config)
        {
            if (config.ChannelCount == 0 || config.PacketSize == 0 || config.FragmentSize >= config.PacketSize)
                throw new ArgumentOutOfRangeException("config", "needs a channel, and a packet size above the fragment size");
        }
    }
}
