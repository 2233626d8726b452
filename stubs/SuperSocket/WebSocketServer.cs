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
        public string Ip { get; set; }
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
    /// One connected client. Host, Origin and RemoteEndPoint are read when it connects, so they
    /// still answer once its socket is closed.
    /// </summary>
    public class WebSocketSession
    {
        private readonly System.Action<string> send;
        private readonly System.Action close;

        internal WebSocketSession(System.Action<string> send, System.Action close)
        {
            this.send = send;
            this.close = close;
        }

        public string Host { get; internal set; }

        /// <summary>
        /// The handshake's Origin header, null when the client sent none.
        /// </summary>
        public string Origin { get; internal set; }

        public IPEndPoint RemoteEndPoint { get; internal set; }

        public void Send(string message) => send(message);

        public void Close() => close();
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
        /// Listens on config.Ip at config.Port, path "/".
        /// </summary>
        public bool Setup(ServerConfig config)
        {
            listener = new WebSocketSharp.Server.WebSocketServer(IPAddress.Parse(config.Ip), config.Port) { ReuseAddress = true };
            listener.AddWebSocketService<Connection>("/", connection => connection.Server = this);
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

        /// <summary>
        /// The WebSocketSharp connection that carries one session and raises its events.
        /// </summary>
        private class Connection : WebSocketBehavior
        {
            private readonly WebSocketSession session;

            public Connection()
            {
                session = new WebSocketSession(Send, () => Context.WebSocket.Close());
                IgnoreExtensions = true;
            }

            internal WebSocketServer Server { get; set; }

            protected override void OnOpen()
            {
                session.Host = Context.Host;
                session.Origin = Context.Origin;
                session.RemoteEndPoint = Context.UserEndPoint;
                Server.NewSessionConnected?.Invoke(session);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                if (e.IsText)
                    Server.NewMessageReceived?.Invoke(session, e.Data);
                else if (e.IsBinary)
                    Server.NewDataReceived?.Invoke(session, e.RawData);
            }

            protected override void OnClose(CloseEventArgs e) =>
                Server.SessionClosed?.Invoke(session, Server.State == ServerState.Running ? CloseReason.ClientClosing : CloseReason.ServerShutdown);
        }
    }
}
