/*
 * Checks ReadCardId on reader folders built under the temp folder: a full read with its photo, a
 * read without a photo, and the two failure messages. Each test passes a folder path as the port
 * and reads the results from the hashtable filled through the out parameter.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;

namespace IdShengSi.Tests
{
    // One class, since the tests share wz.txt, ZP.bmp and the reader's port.
    public class IDInterfaceInvokeTests
    {
        /// <summary>
        /// Fields sit at fixed places and are padded with spaces; the assertions expect the padding
        /// trimmed and the digits 19900102 parsed to 1990-01-02.
        /// </summary>
        private const string Card = "张三             男0119900102北京市东城区东华门大街1号                      110101199001021234";

        // Lays a stand-in reader folder under the temp folder, with the card and photo given.
        private static string Reader(string card, byte[] photo)
        {
            // A random name gives each call its own folder.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // A null card or photo leaves that file out; a folder without card.txt is how a failed
            // read is tested.
            if (card != null)
            {
                File.WriteAllText(Path.Combine(folder, "card.txt"), card, new UTF8Encoding(false));
            }
            if (photo != null)
            {
                File.WriteAllBytes(Path.Combine(folder, "photo.bmp"), photo);
            }
            return folder;
        }

        [Fact]
        public void ReadsTheCardAndItsPhoto()
        {
            byte[] photo = { 66, 77, 1, 2, 3 };
            Hashtable ht;
            Assert.Equal("Success", new IDInterfaceInvoke().ReadCardId(Reader(Card, photo), out ht));
            Assert.Equal("张三", ht["Name"]);
            Assert.Equal("男", ht["Sex"]);
            Assert.Equal("110101199001021234", ht["CertNo"]);
            Assert.Equal(new DateTime(1990, 1, 2), ht["Birthday"]);
            Assert.Equal("北京市东城区东华门大街1号", ht["Address"]);
            Assert.Equal(photo, ht["Photo"]);
            // The photo comes back as bytes, and no ZP.bmp may be left beside the program.
            Assert.False(File.Exists(AppDomain.CurrentDomain.BaseDirectory + "ZP.bmp"));
        }

        [Fact]
        public void CardWithoutPhotoHasNoPhoto()
        {
            Hashtable ht;
            new IDInterfaceInvoke().ReadCardId(Reader(Card, null), out ht);
            Assert.Null(ht["Photo"]);
        }

        [Fact]
        public void FailuresThrowTheirOwnMessage()
        {
            Hashtable ht;
            string missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // A folder that was never created makes opening the port fail.
            Assert.Equal("打开端口失败", Assert.Throws<Exception>(() => new IDInterfaceInvoke().ReadCardId(missing, out ht)).Message);
            Assert.Equal("读卡信息失败", Assert.Throws<Exception>(() => new IDInterfaceInvoke().ReadCardId(Reader(null, null), out ht)).Message);
            // The failed read closed the port, so the next card can be read.
            Assert.Equal("Success", new IDInterfaceInvoke().ReadCardId(Reader(Card, null), out ht));
        }
    }
}
