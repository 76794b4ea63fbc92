// Stand-in for UNet's NetworkClient: no game server is rebuilt, so a connection attempt reports MsgType.Error on a later frame.
using System.Collections.Generic;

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

    public class NetworkConnection
    {
        public int connectionId = 1;
        public NetworkError lastError;
        public float lastMessageTime;

        // The stand-in never opens a connection: there is no game server to reach.
        public bool isConnected { get { return false; } }

        public bool Send(short msgType, MessageBase msg)
        {
            Debug.LogErrorFormat("NetworkConnection.Send {0}: not connected", msgType);
            return false;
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

        // No foreign address is ever contacted, and no game server listens on this machine: the attempt times out
        // after the configured ConnectTimeout.
        public void Connect(string serverIp, int serverPort)
        {
            this.serverIp = serverIp;
            this.serverPort = serverPort;
            var conn = connection = new NetworkConnection();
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

        public void Disconnect() { connection = null; }

        public void Shutdown()
        {
            connection = null;
            handlers.Clear();
        }
    }
}
