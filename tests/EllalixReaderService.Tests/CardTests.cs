/*
 * xUnit tests that send the card commands over the service's WebSocket and check the replies.
 * Before each test, the constructor resets the card and writes a fresh one, so no test depends on
 * what earlier tests saved, changed or reset. Context objects carry port, baud and system key, and
 * Parameter objects carry card fields. INITPOSUSERCARD and SAVEPOSUSERCARD answer JSON with Code
 * and Data. CHANGPOSUSERCARD, REPAIRUSERCARDBCC and RESETPOSUSERCARD answer a bare code string.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellalix.ReaderService.Tests
{
    /// <summary>
    /// The seven card commands against the card lying on the reader stand-in. Every test starts
    /// from a card written with Key and NewCard.
    /// </summary>
    public class CardTests : ReaderClient
    {
        /// <summary>
        /// The serial the card on the reader reports. ServiceTests also compares OPENCARD's reply
        /// against it.
        /// </summary>
        public const string Serial = "2712847316";
        private static readonly object Key = new { port = 1, buad = 19200, systemkey = "123456" };
        /// <summary>
        /// ShortKey differs from Key only in its three-character system key, which the commands
        /// reject with -26.
        /// </summary>
        private static readonly object ShortKey = new { port = 1, buad = 19200, systemkey = "123" };

        /// <summary>
        /// The defaults give the card every test expects, card number A0001 and password 123456.
        /// Tests override one of the two to reach the validation limits.
        /// </summary>
        private static JObject NewCard(string cardNo = "A0001", string password = "123456") => JObject.FromObject(new
        {
            UserSerial = 1, UserType = 1, UserCardNo = cardNo, Password = password,
            MaxUse = 500, MaxCount = 3, ExpireTime = "2030-12-31 00:00:00",
        });

        /// <summary>
        /// A reply of the text "null" becomes a null JObject; the tests get it for a blank card and
        /// for a wrong system key. Any other reply is parsed as the card's fields.
        /// </summary>
        private static JObject Query(object context) => Ask("QUERYUSERCARD", context) is string reply && reply != "null" ? JObject.Parse(reply) : null;

        public CardTests()
        {
            // Reset first so that INIT writes onto a blank card. The reset reply is not checked,
            // so setup also works when the card is already blank.
            Ask("RESETPOSUSERCARD", Key, Serial);
            Assert.Equal(0, (int)JObject.Parse(Ask("INITPOSUSERCARD", Key, NewCard()))["Code"]);
        }

        [Fact]
        public void InitAnswersTheCardSerialAndLogsNoPassword()
        {
            // A random six-character password, so finding it anywhere in today's log means this
            // run logged it.
            string password = Guid.NewGuid().ToString("N").Substring(0, 6);
            JObject reply = JObject.Parse(Ask("INITPOSUSERCARD", Key, NewCard(password: password)));
            Assert.Equal(0, (int)reply["Code"]);
            Assert.Equal(Serial, (string)reply["Data"]["CardSerial"]);

            // Today's log sits in a Log folder beside the service assembly and is named by date as
            // yyyyMMdd.txt.
            string log = Path.Combine(Path.GetDirectoryName(typeof(WebSocketService).Assembly.Location), "Log", DateTime.Now.ToString("yyyyMMdd") + ".txt");
            // FileShare.ReadWrite lets the test open the log while the service may still hold it
            // open for writing.
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string text = reader.ReadToEnd();
                Assert.Contains("\"Password\":\"******\"", text);
                Assert.DoesNotContain(password, text);
            }
        }

        [Fact]
        public async Task PagesFromOtherOriginsGetNoAnswer()
        {
            string charge = JsonConvert.SerializeObject(new { Command = "SAVEPOSUSERCARD", Context = Key, Parameter = new { CardSerial = Serial, Balance = 100 } });
            // A page from another origin gets its connection closed without a reply, which
            // AskAsync turns into an empty string. The balance query afterwards shows the charge
            // was not applied.
            Assert.Equal(string.Empty, await AskAsync(charge, "http://example.com"));
            Assert.Equal(0m, (decimal)Query(Key)["Balance"]);
        }

        [Fact]
        public void QueryAnswersWhatInitWrote()
        {
            JObject card = Query(Key);
            Assert.Equal(Serial, (string)card["CardSerial"]);
            // The card number comes back padded with NULs to ten characters: A0001 has five, so
            // five NULs follow.
            Assert.Equal("A0001\0\0\0\0\0", (string)card["UserCardNo"]);
            Assert.Equal("123456", (string)card["Password"]);
            Assert.Equal(1, (int)card["UserSerial"]);
            Assert.Equal(500, (int)card["MaxUse"]);
            Assert.Equal(3, (int)card["MaxCount"]);
            Assert.Equal("2030-12-31 00:00:00", (string)card["ExpireTime"]);
            Assert.Equal(0m, (decimal)card["Balance"]);
        }

        [Fact]
        public void SaveChargesAndPays()
        {
            // Balance in SAVEPOSUSERCARD is a change, not a new total: +100 charges, then -30
            // pays, leaving 70.
            JObject charge = JObject.Parse(Ask("SAVEPOSUSERCARD", Key, new { CardSerial = Serial, Balance = 100 }));
            Assert.Equal(0, (int)charge["Code"]);
            Assert.Equal(100m, (decimal)charge["Data"]["Balance"]);
            Assert.Equal(0, (int)charge["Data"]["UseCount"]);

            JObject payment = JObject.Parse(Ask("SAVEPOSUSERCARD", Key, new { CardSerial = Serial, Balance = -30 }));
            Assert.Equal(70m, (decimal)payment["Data"]["Balance"]);
            // Only the payment counts as a use: UseCount stays 0 after the charge and becomes 1
            // after paying, and LastUseTime is today at midnight.
            Assert.Equal(1, (int)payment["Data"]["UseCount"]);

            JObject card = Query(Key);
            Assert.Equal(70m, (decimal)card["Balance"]);
            Assert.Equal(1, (int)card["UseCount"]);
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd 00:00:00"), (string)card["LastUseTime"]);
        }

        [Fact]
        public void ChangRewritesTheCard()
        {
            JObject card = NewCard();
            // CHANGPOSUSERCARD needs the serial, which NewCard lacks. MaxUse moves from 500 to 800
            // so that the rewrite shows in the query.
            card["CardSerial"] = Serial;
            card["MaxUse"] = 800;
            Assert.Equal("0", Ask("CHANGPOSUSERCARD", Key, card));
            Assert.Equal(800, (int)Query(Key)["MaxUse"]);
        }

        [Fact]
        public void RepairAnswersZero()
        {
            Assert.Equal("0", Ask("REPAIRUSERCARDBCC", Key));
        }

        [Fact]
        public void ResetBlanksTheCard()
        {
            Assert.Equal("0", Ask("RESETPOSUSERCARD", Key, Serial));
            // A reset card reads back as null, the same as a card queried with the wrong key.
            Assert.Null(Query(Key));
        }

        [Fact]
        public void RejectsShortKeysBadValuesWrongKeysAndClosedPorts()
        {
            // -26 for a short system key. -5 for card numbers of 11 or 0 characters and for a
            // 7-character password, while A0001 and a 6-character password pass.
            Assert.Equal(-26, (int)JObject.Parse(Ask("INITPOSUSERCARD", ShortKey, NewCard()))["Code"]);
            Assert.Equal(-5, (int)JObject.Parse(Ask("INITPOSUSERCARD", Key, NewCard(cardNo: "12345678901")))["Code"]);
            Assert.Equal(-5, (int)JObject.Parse(Ask("INITPOSUSERCARD", Key, NewCard(cardNo: "")))["Code"]);
            Assert.Equal(-5, (int)JObject.Parse(Ask("INITPOSUSERCARD", Key, NewCard(password: "1234567")))["Code"]);
            JObject card = NewCard();
            card["CardSerial"] = Serial;
            Assert.Equal("-26", Ask("CHANGPOSUSERCARD", ShortKey, card));
            Assert.Equal("-26", Ask("REPAIRUSERCARDBCC", ShortKey));
            // A full-length but wrong system key gives no error code, only a null query result.
            Assert.Null(Query(new { port = 1, buad = 19200, systemkey = "654321" }));
            // OPENCARD on port 99 still answers 0, not an error code.
            Assert.Equal("0", Ask("OPENCARD", new { port = 99, buad = 19200 }));
        }
    }
}
