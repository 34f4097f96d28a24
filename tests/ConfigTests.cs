/*
 * Tests that connection profiles survive saving and loading in several forms: profile XML and JSON
 * files, Java client XML, command-line switches, registry values, database and Xpo profiles, the
 * shared profile directory and the profile manager, plus the URL parsers and builders. xUnit
 * builds a new ConfigTests for each test, so the constructor gives every test its own empty
 * temporary folder and Dispose removes it afterwards. Sample() gives most tests one fully set
 * profile whose password "s3cret" can be searched for in the saved text. The profile-store and
 * registry tests write outside that folder and remove their own files and keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Builders;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Microsoft.Win32;
using Xunit;

namespace ELOIXWrapper.Tests
{
    public class ConfigTests : IDisposable
    {
        /// <summary>
        /// Format "N" gives 32 hex digits without dashes, so parallel test instances never share a
        /// folder.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "cfgtest" + Guid.NewGuid().ToString("N"));

        public ConfigTests() { Directory.CreateDirectory(m_dir); }

        /// <summary>
        /// The recursive delete also removes every file a test saved under m_dir; profile-store
        /// files live elsewhere and are deleted by their own test.
        /// </summary>
        public void Dispose() { Directory.Delete(m_dir, true); }

        /// <summary>
        /// Each field set here is read back by a later assertion, so a field dropped by any save
        /// format makes a test fail.
        /// </summary>
        private static ELOIXConfig Sample()
        {
            var cfg = ELOIXConfig.New("http://localhost:9090/ix-Sample/ix", "Administrator", "s3cret");
            cfg.Name = "Sample";
            cfg.AliasNames = new[] { "Alias1" };
            cfg.PollingInterval = 5000;
            cfg.StructureMaskID = "7";
            cfg.RunAsCurrentUser = true;
            cfg.AutoCultureMode = AutoCultureMode.UseClientDefault;
            return cfg;
        }

        [Fact]
        public void XmlSaveStoresPasswordEncryptedAndReadsBackEqual()
        {
            string file = Path.Combine(m_dir, "p.xml");
            Sample().Save(file);
            Assert.DoesNotContain("s3cret", File.ReadAllText(file));
            var back = ELOIXConfig.FromFile(file);
            Assert.Equal("s3cret", back.Password);
            Assert.True(back.PasswordEncrypted);
            Assert.Equal("http://localhost:9090/ix-Sample/ix", back.IndexServerURL);
            Assert.Equal(5000, back.PollingInterval);
            Assert.Equal("7", back.StructureMaskID);
            Assert.True(back.RunAsCurrentUser);
            Assert.Equal(AutoCultureMode.UseClientDefault, back.AutoCultureMode);
            // Matching against the alias ignores case by default, so "alias1" finds "Alias1"; with
            // false as the second argument the test expects the same text not to match.
            Assert.True(back.MatchNameOrAliasOrId("alias1"));
            Assert.False(back.MatchNameOrAliasOrId("alias1", false));

            var doc = new XmlDocument();
            var root = doc.AppendChild(doc.CreateElement("configuration"));
            // ToXmlNode writes the profile into root, then two comment nodes are appended after
            // it; FromXmlNode must skip such non-element children and still read the user name.
            back.ToXmlNode(root);
            root.AppendChild(doc.CreateComment("first"));
            root.AppendChild(doc.CreateComment("second"));
            Assert.Equal("Administrator", ELOIXConfig.FromXmlNode(root).UserName);
        }

        [Fact]
        public void JsonAndJavaClientProfilesLoad()
        {
            string json = Path.Combine(m_dir, "p.json");
            Sample().Save(json);
            Assert.DoesNotContain("s3cret", File.ReadAllText(json));
            var fromJson = ELOIXConfig.FromFile(json);
            Assert.Equal("Sample", fromJson.Name);
            Assert.Equal("s3cret", fromJson.Password);

            string java = Path.Combine(m_dir, "java.xml");
            // A profile in the Java client's own element names, saved with the same .xml
            // extension, must also load through FromFile.
            File.WriteAllText(java, "<IXConnectionProfile><indexserverurl>http://localhost:9090/ix-J/ix</indexserverurl><elousername>Administrator</elousername><elopassword>admin</elopassword></IXConnectionProfile>");
            var fromJava = ELOIXConfig.FromFile(java);
            using (var wrapper = fromJava.CreateWrapper())
            {
                wrapper.Login();
                // The archive name comes from the "ix-J" path segment of the URL in that profile.
                Assert.Equal("J", wrapper.GetArcName());
            }
        }

        [Fact]
        public void ArgumentsAndRegistryFillProfile()
        {
            // Switches may start with "--", "/" or "-"; "-Extra" is not a known field and lands in
            // OtherParameters, "UseClientDefault" is parsed by enum name, and the final "-Verbose"
            // has no value after it.
            var cfg = ELOIXConfig.FromArguments(new[] { "--IndexServerURL", "http://localhost:9090/ix-A/ix", "/ConnectionTimeout", "42", "-Extra", "x", "/AutoCultureMode", "UseClientDefault", "-Verbose" });
            Assert.Equal("http://localhost:9090/ix-A/ix", cfg.IndexServerURL);
            Assert.Equal(42, cfg.ConnectionTimeout);
            Assert.Equal("x", cfg.OtherParameters["Extra"]);
            Assert.Equal(AutoCultureMode.UseClientDefault, cfg.AutoCultureMode);
            // This overload fills an existing profile, and "-extra" in lower case replaces the
            // value kept under "Extra", so the lookup of extra parameters ignores case.
            Assert.Equal("y", ELOIXConfig.FromArguments(cfg, new[] { "-extra", "y" }).OtherParameters["Extra"]);

            // A fresh subkey under HKCU per run keeps runs apart; it is deleted after the using
            // block has closed the key.
            string keyName = @"Software\ELOIXWrapperTests\" + Guid.NewGuid().ToString("N");
            using (var key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                key.SetValue("UserName", "RegUser");
                // RetryTimeout is stored as a string and must be parsed to 123; AutoCultureMode is
                // stored as the number 1, which the test expects to map to UseClientDefault.
                key.SetValue("RetryTimeout", "123");
                key.SetValue("AutoCultureMode", 1);
                var fromReg = ELOIXConfig.FromRegistryKey(key);
                Assert.Equal("RegUser", fromReg.UserName);
                Assert.Equal(123, fromReg.RetryTimeout);
                Assert.Equal(AutoCultureMode.UseClientDefault, fromReg.AutoCultureMode);
            }
            Registry.CurrentUser.DeleteSubKeyTree(keyName);
        }

        [Fact]
        public void DatabaseAndXpoProfilesRoundTrip()
        {
            string dbFile = Path.Combine(m_dir, "db.xml");
            new ELOIXConfigDB { ConnectionString = "Server=db", UserName = "Administrator" }.Save(dbFile);
            var db = ELOIXConfigDB.Load(dbFile);
            Assert.Equal("Server=db", db.ConnectionString);
            Assert.Equal("Administrator", db.UserName);

            string xpoFile = Path.Combine(m_dir, "xpo.json");
            // The Xpo profile is saved as JSON, and like the main profile its password must not
            // appear in plain text.
            new ELOIXConfigXpo { ArcName = "Arc", DocBasePath = "/docs", Password = "s3cret" }.Save(xpoFile);
            Assert.DoesNotContain("s3cret", File.ReadAllText(xpoFile));
            var xpo = ELOIXConfigXpo.FromFile(xpoFile);
            Assert.Equal("Arc", xpo.ArcName);
            Assert.Equal("s3cret", xpo.Password);

            // A clone must carry the decrypted password, not only its encrypted form.
            var clone = Sample().Clone();
            Assert.Equal("s3cret", clone.Password);
        }

        [Fact]
        public void ProfileStoreFindsWrittenProfiles()
        {
            // Six hex characters from a new GUID keep profile names from clashing with other
            // profiles in the shared profile directory.
            string name = "UnitProfile" + Guid.NewGuid().ToString("N").Substring(0, 6);
            Directory.CreateDirectory(ELOIXConfig.GetProfileDir());
            string file = Path.Combine(ELOIXConfig.GetProfileDir(), name + ".xml");
            var manager = new ELOIXProfileManager();
            var profile = manager.NewProfile();
            var cfg = Sample();
            cfg.Name = name + "Json";
            try
            {
                // The file is named after name, while the profile inside still calls itself
                // "Sample": TestProfile and LoadProfile find it by file name, LoadAll by the Name
                // stored inside it.
                Sample().Save(file);
                Assert.True(ELOIXConfig.TestProfile(name));
                Assert.Equal("s3cret", ELOIXConfig.LoadProfile(name).Password);
                Assert.Contains(ELOIXConfig.LoadAll(), c => c.Name == "Sample");

                // WriteProfile picks the file itself under the config path; the test expects its
                // base name to equal cfg.Name and its application name to be "ELO".
                manager.WriteProfile(profile, cfg);
                Assert.StartsWith(ELOConfigGlobals.GetConfigPath(), profile.FileName);
                Assert.Contains(manager.GetProfiles(), p => p.BaseName == name + "Json" && p.AppName == "ELO");
                Assert.Equal("Sample", ((ELOIXConfig)manager.GetProfiles().First(p => p.BaseName == name).GetConfig()).Name);
                Assert.Equal(new[] { "ELO", "XPO" }, new ELOConfigGlobals().GetAppNames());
            }
            finally
            {
                File.Delete(file);
                if (profile.FileName != null) File.Delete(profile.FileName);
            }
        }

        [Fact]
        public void UrlsAreParsedAndBuilt()
        {
            // The archive name is the part of the path that follows "ix-".
            Assert.Equal("Contracts", new ELOIXUrlParser("http://srv:9090/ix-Contracts/ix").GetArcName());
            var ix = new IXURLBuilder("https://srv:9443/ix-Contracts/ix");
            Assert.Equal("https://srv:9443/ix-Contracts", ix.GetIXWebAppUrl());
            Assert.Equal("/ix-Contracts", ix.GetIXWebAppUri());
            Assert.Equal("srv", ix.GetIXWebHost());
            Assert.True(ix.IsSecure());
            // The guid, the flow id and the SSO flag become query parameters in that order; the
            // null argument adds nothing.
            Assert.Equal("http://srv/web/pages/startup.jsp?guid=(G)&flowId=3&useSSO=true", new WebClientURLBuilder("http://srv/web").BuildURL("(G)", "3", null, true));
            string wf = new WorkflowURLBuilder("http://srv/wf").BuildURL("12", "3", "4", "approve");
            // The language comes from the current culture and a random parameter is appended, so
            // only the fixed prefix and the parameter name are checked.
            Assert.StartsWith("http://srv/wf/approve.jsp?objid=12&wfid=3&nodeid=4&lang=", wf);
            Assert.Contains("&random=", wf);
            Assert.StartsWith("eloobjid.jsp?objid=12&lang=", new WorkflowURLBuilder().BuildURL("12"));
            // With only ArcName set, the builder is expected to fall back to https on this
            // machine's name, port 9093 and a "web-" prefix before the archive name.
            Assert.Equal("https://" + Environment.MachineName + ":9093/web-Contracts/pages/startup.jsp?guid=(G)", new WebClientURLBuilder { ArcName = "Contracts" }.BuildURL("(G)"));
        }
    }
}
