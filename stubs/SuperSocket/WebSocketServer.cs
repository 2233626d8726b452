// Stand-in for SuperSocket.WebSocket (no registry here serves it): only the members that
// WebSocketService and EllalixReaderService use. The socket work is handed to the served
// package WebSocketSharp-netstandard. ServerConfig's request and buffer sizes are kept but not
// applied: WebSocketSharp sizes its own buffers and takes messages of any length.
using System.Net;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace SuperSocket.SocketBase
{
    public enum ServerState { NotInitialized, NotStarted, Running }

    public enum CloseReason { ClientClosing, ServerShutdown }
}

namespace SuperSocket.SocketBase.Config
{
    public class ServerConfig
    {
        public int Port { get; set; }
        public int MaxRequestLength { get; set; }
        public int SendBufferSize { get; set; }
        public int ReceiveBufferSize { get; set; }
    }
}

namespace SuperSocket.WebSocket
{
    public delegate void SessionHandler(WebSocketSession session);
    public delegate void SessionHandler<T>(WebSocketSession session, T value);

    /// <summary>
    /// One connected client, carried by a WebSocketSharp connection.
    /// </summary>
    public class WebSocketSession
    {
        private readonly Connection connection;

        internal WebSocketSession(Connection connection)
        {
            this.connection = connection;
        }

        public string Host => connection.Host;

        public IPEndPoint RemoteEndPoint => connection.RemoteEndPoint;

        public void Send(string message) => connection.SendText(message);
    }

    internal class Connection : WebSocketBehavior
    {
        private WebSocketServer server;
        private WebSocketSession session;

        internal void Attach(WebSocketServer server)
        {
            this.server = server;
            session = new WebSocketSession(this);
        }

        // Read when the client connects, so they still answer once its socket is closed.
        internal string Host { get; private set; }

        internal IPEndPoint RemoteEndPoint { get; private set; }

        internal void SendText(string message) => Send(message);

        protected override void OnOpen()
        {
            Host = Context.Host;
            RemoteEndPoint = Context.UserEndPoint;
            server.OnNewSessionConnected(session);
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (e.IsText)
                server.OnNewMessageReceived(session, e.Data);
            else if (e.IsBinary)
                server.OnNewDataReceived(session, e.RawData);
        }

        protected override void OnClose(CloseEventArgs e) =>
            server.OnSessionClosed(session, server.State == ServerState.Running ? CloseReason.ClientClosing : CloseReason.ServerShutdown);
    }

    public class WebSocketServer
    {
        private WebSocketSharp.Server.WebSocketServer listener;

        public event SessionHandler NewSessionConnected;
        public event SessionHandler<string> NewMessageReceived;
        public event SessionHandler<byte[]> NewDataReceived;
        public event SessionHandler<CloseReason> SessionClosed;

        public ServerState State { get; private set; } = ServerState.NotInitialized;

        /// <summary>
        /// Listens on every address at config.Port, path "/".
        /// </summary>
        public bool Setup(ServerConfig config)
        {
            listener = new WebSocketSharp.Server.WebSocketServer(IPAddress.Any, config.Port) { ReuseAddress = true };
            listener.AddWebSocketService<Connection>("/", connection => connection.Attach(this));
            State = ServerState.NotStarted;
            return true;
        }

        public bool Start()
        {
            listener.Start();
            State = listener.IsListening ? ServerState.Running : ServerState.NotStarted;
            return State == ServerState.Running;
        }

        public void Stop()
        {
            State = ServerState.NotStarted;
            listener.Stop();
        }

        internal void OnNewSessionConnected(WebSocketSession session) => NewSessionConnected?.Invoke(session);
        internal void OnNewMessageReceived(WebSocketSession session, string message) => NewMessageReceived?.Invoke(session, message);
        internal void OnNewDataReceived(WebSocketSession session, byte[] data) => NewDataReceived?.Invoke(session, data);
        internal void OnSessionClosed(WebSocketSession session, CloseReason reason) => SessionClosed?.Invoke(session, reason);
    }
}
