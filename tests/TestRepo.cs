using System;
using System.IO;
using System.Linq;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using EloixClient.IndexServer;
using Wrapper = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOIXWrapper;

namespace ELOIXWrapper.Tests
{
    /// <summary>Profiles for fresh repositories of the stand-in index server, and what the tests set up in them.</summary>
    static class TestRepo
    {
        public static ELOIXConfig NewConfig(string arcName = null)
        {
            arcName = arcName ?? "T" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return ELOIXConfig.New("http://localhost:9090/ix-" + arcName + "/ix", "Administrator", "admin");
        }

        public static Wrapper Login(ELOIXConfig config = null)
        {
            var wrapper = (config ?? NewConfig()).CreateWrapper();
            wrapper.Login();
            return wrapper;
        }

        /// <summary>Logs in to the repository at url as another user.</summary>
        public static Wrapper LoginAs(string url, string userName, string password)
        {
            ELOIXConfig config = NewConfig();
            config.IndexServerURL = url;
            config.UserName = userName;
            config.Password = password;
            return Login(config);
        }

        /// <summary>A fresh repository with a mask "Invoice" (AMOUNT number, DATE, INVNO).</summary>
        public static Wrapper LoginWithInvoiceMask(out ELOIXConfig config)
        {
            config = NewConfig();
            Wrapper wrapper = Login(config);
            ELODocMask mask = new ELODocMask { Name = "Invoice" };
            mask.Lines.AddLine("AMOUNT", "Amount", LineType.Number_F2);
            mask.Lines.AddLine("DATE", "Date", LineType.ISODate);
            mask.Lines.AddLine("INVNO", "Number");
            wrapper.WriteMask(mask);
            return wrapper;
        }

        /// <summary>A new folder below the temp folder.</summary>
        public static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "t" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A file with the text, in a new folder.</summary>
        public static string TempFile(string fileName, string text)
        {
            string file = Path.Combine(NewDir(), fileName);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>Stores the text as a new document below parent; key and value fill an index field of the mask.</summary>
        public static string Store(Wrapper w, string parent, string name, string text, string ext = ".txt", string mask = "", string key = null, string value = null)
        {
            string[] keys = key == null ? new string[0] : new[] { key }, values = key == null ? new string[0] : new[] { value };
            return w.StoreDocument(TempFile(name + ext, text), "", name, "", DateTime.Now, DateTime.Now, mask, keys, values, parent, "");
        }

        /// <summary>Creates a user (type 1) or group (type 0) as an administrator would, through the client API.</summary>
        public static int NewUser(Wrapper wrapper, string name, int type = 1, string pwd = null, int flags = 0, params int[] groups)
        {
            UserInfo user = wrapper.IndexServer.createUser(null);
            user.name = name;
            user.type = type;
            user.pwd = pwd;
            user.flags = flags;
            user.groupList = groups;
            return wrapper.IndexServer.checkinUser(user, CheckinUsersC.NEW_USER, LockC.NO);
        }

        /// <summary>Checks in a workflow template; fromTo holds the associations as pairs of node ids.</summary>
        public static int Template(Wrapper w, string name, WFNode[] nodes, params int[] fromTo)
        {
            WFDiagram t = w.IndexServer.createWorkFlow(name, WFTypeC.TEMPLATE);
            t.nodes = nodes;
            t.matrix.assocs = Enumerable.Range(0, fromTo.Length / 2).Select(i => new WFNodeAssoc { nodeFrom = fromTo[2 * i], nodeTo = fromTo[2 * i + 1] }).ToArray();
            t.aclItems = nodes.Where(n => n.userId > 0).Select(n => new AclItem { id = n.userId, name = n.userName, type = 0, access = 1 }).ToArray();
            return w.IndexServer.checkinWorkflowTemplate(t, WFDiagramC.mbAll, LockC.NO)[0];
        }
    }
}
