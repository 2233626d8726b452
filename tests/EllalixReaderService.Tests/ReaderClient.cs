using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ellalix.ReaderService;
using Newtonsoft.Json;
using Xunit;

// The tests share port 12400, the devices and the printer, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ellalix.ReaderService.Tests
{
    /// <summary>
    /// Starts the service as OnStart does before each test, stops it after, and talks to it as the
    /// web page does: one JSON message, one text reply.
    /// </summary>
    public abstract class ReaderClient : IDisposable
    {
        protected ReaderClient()
        {
            Assert.True(WebSocketService.Instance.Start());
        }

        public virtual void Dispose()
        {
            WebSocketService.Instance.Stop();
        }

        public static string Ask(string command, object context = null, object parameter = null)
        {
            return AskAsync(JsonConvert.SerializeObject(new { Command = command, Context = context, Parameter = parameter })).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends the message as a page from origin would, or as a local program when it is null;
        /// a connection that the service closes answers "".
        /// </summary>
        public static async Task<string> AskAsync(string message, string origin = null)
        {
            using (ClientWebSocket socket = new ClientWebSocket())
            using (CancellationTokenSource timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60)))
            {
                if (origin != null)
                {
                    socket.Options.SetRequestHeader("Origin", origin);
                }
                await socket.ConnectAsync(new Uri("ws://127.0.0.1:12400/"), timeout.Token);
                await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)), WebSocketMessageType.Text, true, timeout.Token);
                byte[] buffer = new byte[1 << 20];
                int count = 0;
                WebSocketReceiveResult result;
                do
                {
                    result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer, count, buffer.Length - count), timeout.Token);
                    count += result.Count;
                } while (!result.EndOfMessage);
                await socket.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, timeout.Token);
                return Encoding.UTF8.GetString(buffer, 0, count);
            }
        }
    }
}
