// Stand-in for UNet's NetworkServer: it listens on a port of this machine for the NetworkClients of this process.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        static readonly Dictionary<short, NetworkMessageDelegate> s_handlers = new Dictionary<short, NetworkMessageDelegate>();
        static readonly List<NetworkConnection> s_connections = new List<NetworkConnection>();
        static int s_port = -1;

        public static bool Listen(int serverPort)
        {
            s_port = serverPort;
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { s_handlers[msgType] = handler; }

        public static void Shutdown()
        {
            foreach (NetworkConnection conn in s_connections) conn.Disconnect();
            s_connections.Clear();
            s_handlers.Clear();
            s_port = -1;
        }

        // A client of this process connects to the port: when this server listens there, both ends hear of it on the
        // next frame, the server's first.
        internal static bool Accept(int port, NetworkConnection client)
        {
            if (port != s_port) return false;
            var conn = new NetworkConnection { connectionId = s_connections.Count + 1, handlers = s_handlers, peer = client };
            s_connections.Add(conn);
            client.peer = conn;
            conn.Receive(MsgType.Connect, new byte[0]);
            client.Receive(MsgType.Connect, new byte[0]);
            return true;
        }
    }
}
