/*
 * Wraps an IndexServer ServerInfo and exposes some of its fields as read-only properties. It adds
 * helpers that test the major version, list archive names and dump every readable public property
 * as text. The wrapped object can be swapped through InnerInfo, and the explicit cast hands back
 * the wrapped instance itself.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System.Reflection;
    using System.Text;
    using EloixClient.IndexServer;

    public class ELOServerInfo
    {
        /// <summary>
        /// Returns the wrapped reference, so changes made through the result are seen by this
        /// wrapper too.
        /// </summary>
        public static explicit operator ServerInfo(ELOServerInfo serverInfo)
        {
            return serverInfo.m_innerInfo;
        }


        private ServerInfo m_innerInfo = null;

        public ELOServerInfo() : this(new ServerInfo())
        {
        }


        internal ELOServerInfo(ServerInfo innerInfo)
        {
            m_innerInfo = innerInfo;
        }


        /// <summary>
        /// Version of the AccessManager
        /// </summary>
        public string AMVersion { get => m_innerInfo.version; }


        /// <summary>
        /// The name of the database engine.
        /// </summary>
        public string DatabaseEngine { get => m_innerInfo.databaseEngine; }


        /// <summary>
        /// The instance name.
        /// </summary>
        public string InstanceName { get => m_innerInfo.instanceName; }


        /// <summary>
        /// The licensee.
        /// </summary>
        public string Licensee { get => m_innerInfo.license.serno; }


        /// <summary>
        /// The number of licenses.
        /// </summary>
        public int NumberLicenses { get => m_innerInfo.license.nbOfServerLicenses; }


        /// <summary>
        /// The version of the IndexServer.
        /// </summary>
        public string Version { get => m_innerInfo.version; }


        public bool IsMajorGreaterOrEqual(int ver)
        {
            // Only the part before the first dot is parsed. For example, "20.1.0" tested against
            // 12 gives 20 >= 12, which is true. A first part that is not an integer makes
            // int.Parse throw.
            string[] arr = m_innerInfo.version.Split('.');
            return (int.Parse(arr[0]) >= ver);
        }


        public ServerInfo InnerInfo
        {
            get => m_innerInfo;
            set => m_innerInfo = value;
        }


        public string[] GetArchiveNames()
        {
            System.Collections.ArrayList items = new();
            // Several index servers can belong to one archive, so Contains keeps each archive name
            // once, in the order first seen.
            foreach (IndexServerForArchive  item in m_innerInfo.indexServers)
            {
                if (!items.Contains(item.arcName))
                    items.Add(item.arcName);
            }
            return (string[])items.ToArray(typeof(string));
        }


        public override string ToString()
        {
            StringBuilder sb = new();
            foreach (PropertyInfo item in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                try
                {
                    // Each property is written as "Name: value", and a null value leaves the part
                    // after the colon empty. A getter that throws is skipped: when license is
                    // null, Licensee and NumberLicenses are left out.
                    sb.AppendLine(item.Name + ": " + item.GetValue(this)?.ToString());
                }
                catch (System.Exception)
                {
                }
            }

            return sb.ToString();
        }
    }
}
