// Stand-in for UNet's NetworkClient and NetworkConnection: a client reaches a NetworkServer listening on that port of
// this machine in this process, and each message crosses as a serialized copy on the next frame, in order. With
// nothing listening there, the attempt reports MsgType.Error after the configured ConnectTimeout.
using System;
using System.Collections.Generic;
using System.Net;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public static class MsgType
    {
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;
    }

    public enum NetworkError { Ok = 0, Timeout = 6 }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public T ReadMessage<T>() where T : MessageBase, new()
        {
            var message = new T();
            message.Deserialize(reader);
            return message;
        }
    }

    // One end of a connection: it is connected from the frame the Connect arrives until a disconnect at either end.
    public class NetworkConnection
    {
        enum State { Connecting, Connected, Closed }

        public int connectionId = 1;
        public NetworkError lastError;
        public float lastMessageTime;

        internal NetworkConnection peer;
        internal Dictionary<short, NetworkMessageDelegate> handlers;
        State state;

        public bool isConnected { get { return state == State.Connected; } }

        public bool Send(short msgType, MessageBase msg)
        {
            if (!isConnected)
            {
                Debug.LogErrorFormat("NetworkConnection.Send {0}: not connected", msgType);
                return false;
            }
            var writer = new NetworkWriter();
            msg.Serialize(writer);
            peer.Receive(msgType, writer.ToArray());
            return true;
        }

        // The other end hears of it after everything sent before it.
        public void Disconnect()
        {
            if (state == State.Closed) return;
            state = State.Closed;
            if (peer != null) peer.Receive(MsgType.Disconnect, new byte[0]);
        }

        internal void Receive(short msgType, byte[] data)
        {
            EngineLoop.Defer(() => {
                if (state == State.Closed) return;
                if (msgType == MsgType.Connect) state = State.Connected;
                if (msgType == MsgType.Disconnect) state = State.Closed;
                lastMessageTime = Time.unscaledTime;
                NetworkMessageDelegate handler;
                if (handlers.TryGetValue(msgType, out handler))
                    handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(data) });
            });
        }
    }

    public class NetworkClient
    {
        readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();

        public NetworkConnection connection { get; private set; }
        public string serverIp { get; private set; }
        public int serverPort { get; private set; }
        public bool isConnected { get { return connection != null && connection.isConnected; } }

        float connectTimeout = 2f;

        public bool Configure(ConnectionConfig config, int maxConnections)
        {
            if (config != null && config.ConnectTimeout > 0) connectTimeout = config.ConnectTimeout / 1000f;
            return config != null;
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        // No foreign address is ever contacted: only a server of this process, listening on the port of this machine,
        // answers; otherwise the attempt times out after the configured ConnectTimeout.
        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            var conn = connection = new NetworkConnection { handlers = handlers };
            IPAddress address;
            bool thisMachine = serverIp == "localhost" || string.Equals(serverIp, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)
                || IPAddress.TryParse(serverIp, out address) && IPAddress.IsLoopback(address);
            if (thisMachine && NetworkServer.Accept(serverPort, conn)) return;
            EngineLoop.s_timed.Add(new EngineLoop.Timed { at = Time.time + connectTimeout, action = () => {
                if (connection != conn) return;
                conn.lastError = NetworkError.Timeout;
                conn.lastMessageTime = Time.unscaledTime;
                var writer = new NetworkWriter();
                new NetworkSystem.ErrorMessage { errorCode = (int)NetworkError.Timeout }.Serialize(writer);
                NetworkMessageDelegate handler;
                if (handlers.TryGetValue(MsgType.Error, out handler))
                    handler(new NetworkMessage { msgType = MsgType.Error, conn = conn, reader = new NetworkReader(writer.ToArray()) });
            } });
        }

        public bool Send(short msgType, MessageBase msg) { return connection != null && connection.Send(msgType, msg); }

        public void Disconnect()
        {
            if (connection != null) connection.Disconnect();
            connection = null;
        }

        public void Shutdown()
        {
            Disconnect();
            handlers.Clear();
        }
    }
}
