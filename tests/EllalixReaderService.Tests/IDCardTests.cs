/*
 * Tests READIDCARD through both reader styles against a card described by a text file: nine field
 * lines, then the path of a photo. The constructor writes a small bitmap and the card file into a
 * fresh temp folder and points IDCARD_FILE at that file. Dispose clears the variable and deletes
 * the folder before stopping the service. Each check compares every field, and the photo as Base64
 * of the BMP file's bytes, with the reply.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Ellalix.ReaderService.Tests
{
    /// <summary>
    /// READIDCARD through both ID card readers. The card on the readers' stand-ins is the file
    /// that IDCARD_FILE names.
    /// </summary>
    public class IDCardTests : ReaderClient
    {
        /// <summary>
        /// The order of the fields matches the names in AssertCard index by index.
        /// ReadsTheCardThroughICR changes the first entry, which is why the array is per instance.
        /// </summary>
        private readonly string[] Fields = { "张三", "男", "汉", "19900101", "北京市东城区景山前街4号", "110101199001011234", "北京市公安局东城分局", "20200101", "20400101" };
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string photo;

        public IDCardTests()
        {
            Directory.CreateDirectory(folder);
            photo = Path.Combine(folder, "photo.bmp");
            // A 4x5 bitmap with one red pixel, saved as BMP, whose file bytes the reply's photo
            // must equal.
            using (Bitmap head = new Bitmap(4, 5))
            {
                head.SetPixel(1, 2, Color.Red);
                head.Save(photo, ImageFormat.Bmp);
            }
            Environment.SetEnvironmentVariable("IDCARD_FILE", Path.Combine(folder, "card.txt"));
            PutCard();
        }

        private void PutCard()
        {
            File.WriteAllLines(Path.Combine(folder, "card.txt"), Fields);
            // The photo path is appended as the tenth line, after WriteAllLines has written the
            // nine fields.
            File.AppendAllText(Path.Combine(folder, "card.txt"), photo + "\n");
        }

        public override void Dispose()
        {
            Environment.SetEnvironmentVariable("IDCARD_FILE", null);
            Directory.Delete(folder, true);
            base.Dispose();
        }

        private void AssertCard(string style)
        {
            // READIDCARD takes no context; the style string passed as the parameter chooses the
            // reader.
            JObject card = JObject.Parse(Ask("READIDCARD", null, style));
            string[] names = { "PeopleName", "PeopleSex", "PeopleNation", "PeopleBirthday", "PeopleAddress", "PeopleIDCode", "Department", "StartDate", "EndDate" };
            for (int i = 0; i < names.Length; i++)
            {
                Assert.Equal(Fields[i], (string)card[names[i]]);
            }
            Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(photo)), (string)card["PeoplePhotoBase64"]);
        }

        [Fact]
        public void ReadsTheCardThroughCVR() => AssertCard("CVR");

        [Fact]
        public void ReadsTheCardThroughICR()
        {
            // 䶮 is not in GB2312, which only the CVR reader speaks: the name shows which reader read.
            Fields[0] = "李䶮";
            PutCard();
            AssertCard("ICR");
        }

        [Fact]
        public void AnswersNullWithoutACard()
        {
            // With the card file deleted, CVR answers null. With IDCARD_FILE cleared as well, ICR
            // answers null too.
            File.Delete(Path.Combine(folder, "card.txt"));
            Assert.Equal("null", Ask("READIDCARD", null, "CVR"));
            Environment.SetEnvironmentVariable("IDCARD_FILE", null);
            Assert.Equal("null", Ask("READIDCARD", null, "ICR"));
        }
    }
}
