// Stand-in for the index server: a plain in-memory repository, one per index-server URL.
// A new repository holds what an empty server holds: the root folder (id 1), the default mask (0), the
// default folder mask (1, the profile's default structure mask) and
// the administrator account, whose name and password are settings of the stand-in.
// The built-in masks have the same GUID on every server, as transports between servers find masks by GUID.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EloixClient.IndexServer
{
    public partial class IXServer
    {
        /// <summary>Name of the administrator account of every new repository (a stand-in setting).</summary>
        public static string AdminName = "Administrator";

        /// <summary>Password of the administrator account of every new repository (a stand-in setting).</summary>
        public static string AdminPassword = "admin";

        private static readonly Dictionary<string, IXServer> s_servers = new Dictionary<string, IXServer>(StringComparer.OrdinalIgnoreCase);

        internal readonly object sync = new object();
        internal readonly string url;
        internal readonly string arcName;
        internal readonly Dictionary<int, Sord> sords = new Dictionary<int, Sord>();
        internal readonly Dictionary<int, DocMask> masks = new Dictionary<int, DocMask>();
        internal readonly Dictionary<int, UserInfo> users = new Dictionary<int, UserInfo>();
        internal int nextId = 1;

        private IXServer(string url)
        {
            this.url = url;
            arcName = arcNameFromUrl(url);
            users[0] = new UserInfo { id = 0, name = AdminName, pwd = AdminPassword, type = 1, groupList = new int[0], guid = Guid.NewGuid().ToString("B").ToUpper() };
            masks[0] = new DocMask { id = 0, name = "Default", guid = "{5E8D0000-0000-4000-8000-000000000000}", lines = new DocMaskLine[0], aspectAssocs = new Dictionary<string, AspectAssoc>() };
            masks[1] = new DocMask { id = 1, name = "Folder", guid = "{5E8D0000-0000-4000-8000-000000000001}", lines = new DocMaskLine[0], aspectAssocs = new Dictionary<string, AspectAssoc>() };
            Sord root = new Sord { id = 1, parentId = 0, name = arcName, type = 1, mask = 0, maskName = masks[0].name, guid = Guid.NewGuid().ToString("B").ToUpper(), ownerId = 0, ownerName = AdminName };
            root.IDateIso = isoNow();
            sords[1] = root;
            nextId = 2;
        }

        /// <summary>The repository behind an index-server URL; created empty on first use.</summary>
        public static IXServer ForUrl(string url)
        {
            lock (s_servers)
            {
                if (!s_servers.TryGetValue(url, out IXServer server))
                    s_servers[url] = server = new IXServer(url);
                return server;
            }
        }

        internal static string isoNow()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        internal static T copy<T>(T value)
        {
            return value == null ? value : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        private static string arcNameFromUrl(string url)
        {
            string[] parts = new Uri(url).AbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            int dash = parts.Length > 0 ? parts[0].IndexOf('-') : -1;
            return dash >= 0 ? parts[0].Substring(dash + 1) : "Archive";
        }

        internal UserInfo findUser(string nameOrId)
        {
            foreach (UserInfo u in users.Values)
                if (string.Equals(u.name, nameOrId, StringComparison.OrdinalIgnoreCase) || u.id.ToString() == nameOrId || u.guid == nameOrId)
                    return u;
            return null;
        }
    }

    /// <summary>A connection to the stand-in index server: one logged-in session.</summary>
    public class IXConnection
    {
        private readonly IXServicePort m_port;

        private IXConnection(IXServicePort port)
        {
            m_port = port;
        }

        /// <summary>Logs in to the repository behind the URL; a wrong name or password is refused.</summary>
        public static IXConnection Open(string url, string userName, string password, string appName)
        {
            IXServer server = IXServer.ForUrl(url);
            lock (server.sync)
            {
                UserInfo user = server.findUser(userName);
                if (user == null || user.pwd != password)
                    throw new IXException("Login failed: wrong user name or password for '" + userName + "'");
                if ((user.flags & UserInfoC.FLAG_LOGIN_BLOCKED) != 0)
                    throw new IXException("Login failed: account '" + userName + "' is locked");
                return new IXConnection(new IXServicePort(server, user.id, appName));
            }
        }

        public IXConnIXServicePortIF_2 Ix { get { return m_port; } }

        public int UserId { get { return m_port.userId; } }

        public string UserName { get { return m_port.server.users[m_port.userId].name; } }

        public bool alive() { return !m_port.closed; }

        public void logout() { m_port.closed = true; }
    }

    /// <summary>An error that the stand-in server answers with.</summary>
    public class IXException : Exception
    {
        public IXException(string message) : base(message) { }
    }

    public static class UserInfoC
    {
        public const int FLAG_LOGIN_BLOCKED = 134217728;
    }

    /// <summary>The service calls of one session against its repository.</summary>
    public partial class IXServicePort : IXConnIXServicePortIF_2, IXServicePortIFAuth
    {
        internal readonly IXServer server;
        internal readonly int userId;
        internal readonly string appName;
        internal bool closed;

        internal IXServicePort(IXServer server, int userId, string appName)
        {
            this.server = server;
            this.userId = userId;
            this.appName = appName;
        }

        public ServerInfo getServerInfo()
        {
            return new ServerInfo { version = "20.0.0.0", instanceName = server.arcName, databaseEngine = "memory", indexServers = new IndexServerForArchive[] { new IndexServerForArchive { arcName = server.arcName } }, license = new License { serno = "stand-in", nbOfServerLicenses = 0 } };
        }
    }
}
