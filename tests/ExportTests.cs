using System;
using System.IO;
using System.Linq;
using System.Text;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Ionic.Zip;
using Xunit;

namespace ELOIXWrapper.Tests
{
    public class ExportTests
    {
        static string NewDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), "exp" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static string[] Names(string dir)
        {
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f.Substring(dir.Length + 1).Replace('\\', '/')).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void PostboxUnpacksPackagesBesideExistingFilesAndTurnsEs8IntoEsw()
        {
            var dir = NewDir();
            File.WriteAllText(Path.Combine(dir, "report.txt"), "there before");
            File.WriteAllText(Path.Combine(dir, "memo.doc.es8"), "[GENERAL]\nSHORTDESC=Memo\n", Encoding.UTF8);
            using (var zip = new ZipFile())
            {
                zip.AddEntry("report.pdf", "PDF");
                zip.AddEntry("sub/report.pdf.es8", "[GENERAL]\nSHORTDESC=Bericht \u00e4\nVERSION=9\n[KEY1]\nKEYKEY=INVNO\nKEYTEXT=4711\n", Encoding.UTF8);
                zip.AddEntry("report.index", "x");
                zip.Save(Path.Combine(dir, "package.elozip"));
            }
            using (var wrapper = TestRepo.Login())
            {
                Assert.Equal(3, new ELOPostboxSyncer(wrapper.Connection, dir).ConvertFilesToWinClient());
            }

            Assert.Equal(new[] { "memo.esw", "report.txt", "report_2.esw", "report_2.pdf" }, Names(dir));
            Assert.Equal("PDF", File.ReadAllText(Path.Combine(dir, "report_2.pdf")));
            var esw = File.ReadAllBytes(Path.Combine(dir, "report_2.esw"));
            Assert.Equal(new byte[] { 0xFF, 0xFE }, esw.Take(2).ToArray());
            var text = Encoding.Unicode.GetString(esw);
            Assert.Contains("SHORTDESC=\"Bericht \u00e4\"", text);
            Assert.Contains("VERSION=\"4\"", text);
            Assert.Contains("[KEY1]", text);
            Assert.Contains("Acl=\"\"", text);
            Assert.Contains("KEYNAME=\"\"", text);
        }
    }
}
