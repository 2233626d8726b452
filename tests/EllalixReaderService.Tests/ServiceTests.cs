/*
 * Tests the service's start and stop without the ReaderClient base, so each test manages
 * WebSocketService.Instance itself.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceProcess;
using System.Threading.Tasks;
using Xunit;

namespace Ellalix.ReaderService.Tests
{
    public class ServiceTests
    {
        [Fact]
        public async Task StartServesPort12400AndStopClosesIt()
        {
            // OPENCARD with only port and baud answers the card serial as plain text.
            const string example = "{\"Command\":\"OPENCARD\",\"Context\":{\"port\":1,\"buad\":19200}}";
            Assert.True(WebSocketService.Instance.Start());
            try
            {
                Assert.Equal(CardTests.Serial, await ReaderClient.AskAsync(example));
            }
            finally
            {
                Assert.True(WebSocketService.Instance.Stop());
            }
            // After Stop nothing listens on 12400, so connecting throws.
            await Assert.ThrowsAnyAsync<Exception>(() => ReaderClient.AskAsync(example));
        }

        /// <summary>
        /// OnStart fails, so the service manager does not report Running, when the port is taken.
        /// </summary>
        [Fact]
        public void StartFailsWhenThePortIsTaken()
        {
            // Settings stay as the tests have them (logging on).
            Global.Loaded = true;
            // Holding 12400 with a plain TcpListener makes the service's listener fail to start.
            TcpListener other = new TcpListener(IPAddress.Loopback, 12400);
            other.Start();
            try
            {
                MethodInfo onStart = typeof(ServiceBase).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance);
                // OnStart is protected, so it is reached by reflection, and the exception it
                // throws arrives wrapped in TargetInvocationException.
                Assert.Throws<TargetInvocationException>(() => onStart.Invoke(new EllalixReaderService(), new object[] { new string[0] }));
            }
            finally
            {
                other.Stop();
                // Stop runs even though the start failed, so no half-started server is left for
                // later tests.
                WebSocketService.Instance.Stop();
            }
        }
    }
}
