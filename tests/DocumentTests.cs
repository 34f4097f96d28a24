/*
 * Tests storing documents and reading them back through the wrapper: index values mapped by mask,
 * transfer progress and cancelling, uploads from streams with MD5 checksums, new versions,
 * attachments, full text, downloads and config files. Each test logs in through TestRepo.Login and
 * works under folder "1" or under folders it creates. The child counts checked at the end of the
 * first two tests expect each login to start from an archive holding only what that test stored.
 * Results are checked by reading nodes back and comparing the downloaded bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using Xunit;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    public class DocumentTests
    {
        static string md5(byte[] data)
        {
            return BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "");
        }

        [Fact]
        public void StoreDocumentKeepsNameMaskValuesAndBytes()
        {
            using (var w = TestRepo.Login())
            {
                var mask = new ELODocMask { Name = "Invoice" };
                // The mask line has the name "Amount" and the key "AMOUNT"; the store call below
                // names the field "amount", and the value is expected under the key AMOUNT.
                mask.Lines.Add(new ELODocMaskLine("Amount", "AMOUNT"));
                w.WriteMask(mask);
                string folder = w.CreateFolder("1", "Invoices", "Default");
                string file = TestRepo.TempFile("f.txt", "invoice 4711");

                string guid = w.StoreDocument(file, "", "Invoice 4711", "paid", new DateTime(2020, 1, 2), new DateTime(2019, 12, 31),
                    "Invoice", new[] { "amount" }, new[] { "12.50" }, folder, "");

                ELORepositoryNode node = w.ReadNode(guid);
                Assert.Equal("Invoice 4711", node.ShortName);
                Assert.Equal("Invoice", node.MaskName);
                Assert.Equal("12.50", node.Keys.GetValue("AMOUNT"));
                Assert.Equal(w.ReadNode(folder).ID, node.ParentID);
                Assert.Equal("txt", node.DocVersion.Extension);
                Assert.Equal(md5(File.ReadAllBytes(file)), node.DocVersion.InnerVersion.md5, true);
                var ms = new MemoryStream();
                string ext = null;
                w.DownloadDocument(guid, ms, ref ext);
                Assert.Equal("invoice 4711", Encoding.UTF8.GetString(ms.ToArray()));
                Assert.Equal("txt", ext);

                // A field the mask lacks must fail with its name in the message.
                var ex = Assert.ThrowsAny<Exception>(() => w.StoreDocument(file, "", "Bad", "", DateTime.Now, DateTime.Now,
                    "Invoice", new[] { "NOSUCHFIELD" }, new[] { "1" }, folder, ""));
                Assert.Contains("NOSUCHFIELD", ex.Message);
                // The child count stays at 1, so a failed store leaves no partial document in the
                // folder.
                Assert.Equal(1, w.ReadNode(folder).ChildCount);
            }
        }

        [Fact]
        public void TransferStatusCountsBytesAndCancelStopsTheStore()
        {
            using (var w = TestRepo.Login())
            {
                // 100000 'x' characters are 100000 bytes in UTF-8, which is the size both counters
                // must reach.
                string file = TestRepo.TempFile("f.bin", new string('x', 100000));
                var status = new ELOTransferStatus();
                string guid = w.StoreDocument(file, "", "Big", "", DateTime.Now, DateTime.Now, "", new string[0], new string[0], "1", "", status);
                Assert.Equal(100000, status.BytesTransferred);
                Assert.Equal(100000, status.TotalBytes);
                Assert.Equal(100000, w.ReadNode(guid).DownloadAsStream().Length);

                // A callback that returns true asks to cancel; the store must then throw and leave
                // folder "1" with only the first document.
                var cancel = new ELOTransferStatus { TransferStatus = (done, total) => true };
                var ex = Assert.ThrowsAny<Exception>(() => w.StoreDocument(file, "", "Cancelled", "", DateTime.Now, DateTime.Now, "", new string[0], new string[0], "1", "", cancel));
                Assert.Contains("cancelled", ex.Message);
                Assert.Equal(1, w.ReadNode("1").ChildCount);
            }
        }

        [Fact]
        public void StoreParametersFromStreamAndUploadGiveTheMD5()
        {
            using (var w = TestRepo.Login())
            {
                byte[] data = Encoding.UTF8.GetBytes("streamed content");
                // The short name is taken from the file name without its extension, so "notes.txt"
                // gives "notes".
                var p = ELOStoreDocumentParameters.NewFileUpload("notes.txt", "1");
                p.DocFileStream = new MemoryStream(data);
                // With BuildCheckSum set, the store fills MD5CheckSum from the bytes it actually
                // read from the stream.
                p.BuildCheckSum = true;
                string guid = w.StoreDocument(p);
                Assert.Equal(md5(data), p.MD5CheckSum);
                Assert.Equal("notes", w.ReadNode(guid).ShortName);
                Assert.Equal("streamed content", w.DownloadDocumentAsString(guid, Encoding.UTF8));

                // Upload itself, fed in several chunks, to an upload URL the server hands out.
                byte[] big = Enumerable.Range(0, 40000).Select(i => (byte)i).ToArray();
                // checkinDocBegin hands out an upload URL for the new version; Upload sends the
                // 40000 bytes (each the value i mod 256) and feeds them to the hash as it goes.
                var doc = w.IndexServer.checkinDocBegin(new Document { docs = new[] { new DocVersion { ext = "bin" } } });
                var hash = new ELOMD5Hash();
                string result = w.Upload(doc.docs[0].url, "big.bin", new MemoryStream(big), null, hash);
                Assert.False(string.IsNullOrEmpty(result));
                Assert.Equal(md5(big), hash.MD5);
                // An empty stream must still store and give the MD5 of zero bytes.
                p = ELOStoreDocumentParameters.NewFileUpload("empty.txt", "1");
                p.DocFileStream = new MemoryStream();
                p.BuildCheckSum = true;
                w.StoreDocument(p);
                Assert.Equal(md5(new byte[0]), p.MD5CheckSum);
            }
        }

        [Fact]
        public void StoreDocumentVersionAddsCurrentVersion()
        {
            using (var w = TestRepo.Login())
            {
                string guid = TestRepo.Store(w, "1", "Letter", "first");
                string versionId = w.StoreDocumentVersion(guid, TestRepo.TempFile("f.txt", "second"), "");

                Assert.Equal("second", w.DownloadDocumentAsString(guid, Encoding.UTF8));
                ELORepositoryNode node = w.ReadNode(guid, ReadNodeFlags.DocVersions);
                // After the new version is stored, the document id of the node is that version's
                // id and both versions are listed.
                Assert.Equal(versionId, node.DocumentID.ToString());
                Assert.Equal(2, node.DocVersions.Count);
                // LastDocVersion on the wrapper holds the version the last store created.
                Assert.Equal(versionId, w.LastDocVersion.InnerVersion.id.ToString());
            }
        }

        [Fact]
        public void AddAttachmentStoresItsBytes()
        {
            using (var w = TestRepo.Login())
            {
                string guid = TestRepo.Store(w, "1", "Contract", "doc", ".pdf");
                Assert.False(w.ReadNode(guid).HasAttachment);
                w.AddAttachment(guid, "sig.p7s", new MemoryStream(Encoding.UTF8.GetBytes("signature")));

                // The node is cast to the index server's Sord to reach the attachment version,
                // which ELORepositoryNode does not expose here.
                Sord sord = (Sord)w.ReadNode(guid);
                Assert.Equal("p7s", sord.attVersion.ext);
                var ms = new MemoryStream();
                w.DownloadFile(sord.attVersion.url, ms);
                Assert.Equal("signature", Encoding.UTF8.GetString(ms.ToArray()));
                // Adding the attachment must leave the main document's content untouched.
                Assert.Equal("doc", w.DownloadDocumentAsString(guid, Encoding.UTF8));
            }
        }

        [Fact]
        public void FulltextIsTheTextOfTheDocument()
        {
            using (var w = TestRepo.Login())
            {
                string text = TestRepo.Store(w, "1", "Text", "the quick brown fox");

                // einfo goes in null and comes back filled with the edit info of the document
                // read.
                EditInfo einfo = null;
                Assert.Equal("the quick brown fox", w.GetFulltextContent(text, null, ref einfo));
                Assert.Equal(text, einfo.sord.guid);
            }
        }

        [Fact]
        public void DownloadsByNodeStringAndFile()
        {
            using (var w = TestRepo.Login())
            {
                string guid = TestRepo.Store(w, "1", "Greeting", "Grüße");
                ELORepositoryNode node = w.ReadNode(guid);
                // The non-ASCII text checks that all three download paths return the stored UTF-8
                // bytes unchanged.
                Assert.Equal(Encoding.UTF8.GetBytes("Grüße"), node.DownloadAsStream().ToArray());
                Assert.Equal("Grüße", node.DownloadAsText(Encoding.UTF8));
                Assert.Equal("Grüße", w.DownloadDocumentAsString(guid, Encoding.UTF8));

                string folder = w.CreateFolder("1", "Empty", "Default");
                string ext = null;
                // A folder has no document version, so downloading it must fail with "no
                // document".
                var ex = Assert.ThrowsAny<Exception>(() => w.DownloadDocument(folder, new MemoryStream(), ref ext));
                Assert.Contains("no document", ex.Message);
            }
        }

        [Fact]
        public void ConfigFilesRoundTripWithFilter()
        {
            using (var w = TestRepo.Login())
            {
                string js = TestRepo.TempFile("f.js", "alert(1);");
                w.UploadConfigFile(ConfigFileType.Script, "start.js", js);
                // This overload takes a stream and a time stamp that becomes the file's last write
                // time when downloaded.
                w.UploadConfigFile(ConfigFileType.Script, "readme.txt", new MemoryStream(Encoding.UTF8.GetBytes("read me")), new DateTime(2021, 5, 6, 7, 8, 9));

                string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                // The "*.js" pattern keeps only one of the two uploaded files.
                Assert.Equal(1, w.DownloadConfigFiles(ConfigFileType.Script, dir, "*.js"));
                Assert.Equal(new[] { "start.js" }, Directory.GetFiles(dir).Select(Path.GetFileName).ToArray());
                Assert.Equal("alert(1);", File.ReadAllText(Path.Combine(dir, "start.js")));

                // Downloading again into the same folder without a pattern writes both files,
                // overwriting start.js.
                Assert.Equal(2, w.DownloadConfigFiles(ConfigFileType.Script, dir));
                Assert.Equal("read me", File.ReadAllText(Path.Combine(dir, "readme.txt")));
                // The local last write time must equal the time stamp given at upload.
                Assert.Equal(new DateTime(2021, 5, 6, 7, 8, 9), File.GetLastWriteTime(Path.Combine(dir, "readme.txt")));
            }
        }
    }
}
