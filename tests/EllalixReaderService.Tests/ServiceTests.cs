using System;
using System.Threading.Tasks;
using Xunit;

namespace Ellalix.ReaderService.Tests
{
    public class ServiceTests
    {
        [Fact]
        public async Task StartServesPort12400AndStopClosesIt()
        {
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
            await Assert.ThrowsAnyAsync<Exception>(() => ReaderClient.AskAsync(example));
        }
    }
}
