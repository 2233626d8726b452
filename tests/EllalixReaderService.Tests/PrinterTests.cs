/*
 * Tests the printer commands against CUPS, where jobs sent to the default PDF printer become files
 * in $HOME/PDF. Printing commands go through AskPrinted. It takes a snapshot of the folder, sends
 * the command, then waits for a new non-empty PDF, because the reply can arrive before the file is
 * written.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellalix.ReaderService.Tests
{
    /// <summary>
    /// The printer commands on CUPS, whose default printer PDF (cups-pdf) writes every job into
    /// $HOME/PDF.
    /// </summary>
    public class PrinterTests : ReaderClient
    {
        private static readonly string Output = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

        private static string Image()
        {
            // A 64x40 white PNG with a blue rectangle, sent as Base64 wherever the commands take
            // an image.
            using (Bitmap image = new Bitmap(64, 40))
            using (Graphics canvas = Graphics.FromImage(image))
            using (MemoryStream png = new MemoryStream())
            {
                canvas.Clear(Color.White);
                canvas.FillRectangle(Brushes.Blue, 8, 8, 24, 16);
                image.Save(png, ImageFormat.Png);
                return Convert.ToBase64String(png.ToArray());
            }
        }

        /// <summary>
        /// A missing folder counts as no PDFs, so the first job ever printed still shows as new.
        /// </summary>
        private static string[] Pdfs() => Directory.Exists(Output) ? Directory.GetFiles(Output, "*.pdf") : new string[0];

        /// <summary>
        /// Runs the command and answers its reply once cups-pdf has written a new PDF.
        /// </summary>
        private static string AskPrinted(string command, object context)
        {
            string[] before = Pdfs();
            string reply = Ask(command, context);
            // Polls every 100 ms for up to 300 rounds, about 30 seconds, until some new PDF is
            // longer than zero bytes. All over an empty set is true, so the loop also keeps
            // waiting while no new file has appeared.
            for (int wait = 0; wait < 300 && Pdfs().Except(before).All(pdf => new FileInfo(pdf).Length == 0); wait++)
            {
                Thread.Sleep(100);
            }
            Assert.NotEmpty(Pdfs().Except(before));
            return reply;
        }

        [Fact]
        public void GetPrinterListsTheDefaultPdfPrinter()
        {
            JArray printers = JArray.Parse(Ask("GETPRINTER"));
            Assert.Contains(printers, printer => (string)printer["Name"] == "PDF" && (bool)printer["IsDefault"]);
        }

        [Fact]
        public void PrintCardPrintsTheImage()
        {
            Assert.Equal("1", AskPrinted("PRINTCARD", new { PrinterName = "PDF", PageData = Image(), IsPortrait = 1 }));
        }

        [Fact]
        public void PrintCardExPrintsTheBadge()
        {
            Assert.Equal("1", AskPrinted("PRINTCARDEX", new { PrinterName = "PDF", Style = 0, Name = "李四", Company = "Ellalix", DutyName = "Engineer", PostName = "a/b", Code = "0001", Head64 = Image() }));
        }

        [Fact]
        public void PrintCardExAnswersMinusOneForAnUnknownPrinter()
        {
            // An unknown printer name answers -1, while successful prints answer 1.
            Assert.Equal("-1", Ask("PRINTCARDEX", new { PrinterName = "NoSuchPrinter", Style = 0, Name = "李四" }));
        }
    }
}
