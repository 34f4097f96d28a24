using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using Belveza.Forms.Attributes;
using Belveza.Security;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    /// <summary>
    /// IX Connection profile. This is based on the ELOIX Configuration.
    /// </summary>
    [Serializable, ComVisible(true), ClassInterface(ClassInterfaceType.None), Guid("1FCD40F6-E276-4c3a-A5AA-AD90ED31E4FA"), ProgId("ELOIXWrapper.ELOIXConfig")]
    public class ELOIXConfig : IELOIXConfig, ICloneable
    {
        #region [---class members---]
        protected AutoCultureMode m_autoCultureMode = Configuration.AutoCultureMode.UseServerDefault;
        protected int m_connectionTimeout = ELOIXConfigDefaults.CONNECTION_TIMEOUT;
        protected string m_applicationID = ELOIXConfigDefaults.APP_ID;
        protected string m_applicationVersion = String.Empty;
        protected string m_amServerURL = String.Empty;
        protected string m_country = String.Empty;
        protected string m_language = String.Empty;
        protected string m_docServerURL = String.Empty;
        protected ELOIXConfigPropertyCollection m_extendedProperties = new ELOIXConfigPropertyCollection();
        protected string m_fileName = String.Empty;
        protected string m_javaClientProfileName = null;
        protected string m_indexServerURL = String.Empty;
        protected Type m_ixConnFactoryType = typeof(ELOIXConnCoreFactory);
        protected string m_name = null; // Optional. Used in ELO Client connection manager, for example.
        protected bool m_default = false;
        protected string m_id = null;
        protected string[] m_aliasNames = null;
        protected string m_password = String.Empty;
        protected bool m_passwordEncrypted = false;
        protected string m_userName = String.Empty;
        protected string m_runAs = String.Empty;
        protected bool m_runAsCurrentUser = false;
        protected string m_escapeChar = ELOIXConfigDefaults.ESCAPE_CHAR;
        protected int m_pollingInterval = ELOIXConfigDefaults.POLLING_INTERVAL;
        protected int m_retryTimeout = ELOIXConfigDefaults.RETRY_TIMEOUT;
        protected string m_structureMaskID = ELOIXConfigDefaults.STRUCTURE_MASK_ID;
        protected bool m_useSSO = false;
        protected Dictionary<string, string> m_otherParameters = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        protected bool m_useAdmin = false;
        protected string m_ticketNumber = null;
        #endregion

        #region [---IELOIXConfig interface---]
        /// <summary>
        /// For cloning objects
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Creates an ELOIX Wrapper from this configuration.
        /// </summary>
        /// <returns>An ELOIXWrapper instance.</returns>
        public ELOIXWrapper CreateWrapper()
        {
            return new ELOIXWrapper(this);
        }

        /// <summary>
        /// En- or Disables Singe-Sign-On.
        /// </summary>
        /// <param name="enableSSO">Wether to enable SSO or not.</param>
        public void EnableSSO(bool enableSSO = true)
        {
            this.m_useSSO = enableSSO;
        }

        /// <summary>
        /// Loads an ELOIX Configuration from an XML configuration file. Only the properties that are found in the configuration file
        /// are set.
        /// </summary>
        /// <param name="fileName">The XML configuration file name</param>
        /// <returns>An ELOIXConfig object with the settings loaded.</returns>
        public static ELOIXConfig FromFile(string fileName)
        {
            string fileExt = Path.GetExtension(fileName);
            ELOIXConfig cfg = null;
            if (string.Compare(fileExt, ".json", true) == 0)
            {
                cfg = JsonConvert.DeserializeObject<ELOIXConfig>(File.ReadAllText(fileName, System.Text.Encoding.UTF8));
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fileName);
                XmlElement rootNode = doc.SelectSingleNode("configuration") as XmlElement;
                if (rootNode == null)
                {
                    // Try Java client emulation mode
                    rootNode = doc.SelectSingleNode("IXConnectionProfile") as XmlElement;
                }
                cfg = FromXmlNode(rootNode);
            }
            cfg.m_fileName = fileName;
            return cfg;
        }

        /// <summary>
        /// Creates a new configuration object from command line parameters
        /// </summary>
        /// <param name="args">The arguments to read settings from. The format of an argument is -/--
        /// </param>
        /// <returns>An ELOIXConfig object with the given arguments settings applied.</returns>
        /// <remarks>
        /// Use these strings as arguments prefix:
        /// <list type="table">
        /// <item><term>/</term>
        /// <description>The arguments that follow this character are interpreted as Configuration parameters.
        /// </description></item>
        /// <item><term>-</term>
        /// <description>Alternative to the standard command line argument prefix /.</description></item>
        /// <item><term>--</term>
        /// <description>Alternative to the standard command line argument prefix /.</description></item>
        /// </list>
        /// <p>&#160;</p>
        /// Possible arguments:
        /// <list type="table">
        /// <item><term>amserverurl</term>
        /// <description>The AM Server URL used for WebDav connection.</description></item>
        /// <item><term>applicationid</term>
        /// <description>The ID of this application.</description></item>
        /// <item><term>connectiontimeout</term>
        /// <description>The timeout when connecting to the server. By default it is 10 seconds. The default value
        /// is used when this param is omitted or the the parameter is not an integer.</description></item>
        /// <item><term>usesso</term>
        /// <description>Enables/Disables Singe Sign On.</description></item>
        /// <item><term>indexserverurl</term>
        /// <description>The URL to the ELOIX interface of the IndexServer. Example:
        /// http://127.0.0.1:8080/ix-Archive</description></item>
        /// <item><term>password</term>
        /// <description>The password of the log-on user name. This configuration element has no
        /// default value and thus MUST be specified unless you want to use WindowsAuthentication for
        /// user authentication.</description></item>
        /// <item><term>pollinginterval</term>
        /// <description>The polling interval when connected to a Sormas Web Server. This is
        /// the polling intervall in miliseconds. If set to -1 server message polling is disabled.
        /// </description></item>
        /// <item><term>retrytimeout</term>
        /// <description>The timeout until a reconnect is tried.</description></item>
        /// <item><term>runas</term>
        /// <description>The Windows domain user the IndexServer performs the login authentication
        /// check.</description></item>
        /// <item><term>runascurrentuser</term>
        /// <description>Tell the IndexServer to run login authentication check as current user.
        /// </description></item>
        /// <item><term>structuremaskid</term>
        /// <description>The ELO structure mask ID which is used by some ELO Archive IndexServers.
        /// Default value of this configuration element is <b>1</b>.</description></item>
        /// <item><term>username</term>
        /// <description>The log-on user name. This configuration element has no default value and thus
        /// MUST be specified unless you want to use WindowsAuthentication for user authentication.
        /// </description></item>
        /// <item><term>ticketnumber</term>
        /// <description>The ELO SSO ticket number.</description></item>
        /// </list>
        /// <example>This piece of code reads the commandline and looks for values for the IndexServer url, etc.
        /// <code>
        /// class C
        /// {
        ///     static int Main(string[] args)
        ///     {
        ///         ELOIXWrapper.IELOIXConfig config = ELOIXConfig.FromArguments(args);
        ///     }
        /// }
        /// </code></example></remarks>
        public static ELOIXConfig FromArguments(string[] args)
        {
            return FromArguments(null, args);
        }

        /// <summary>
        /// Creates a new configuration object from command line parameters
        /// </summary>
        /// <param name="args">The arguments to read settings from. The format of an argument is -/--
        /// </param>
        /// <returns>An ELOIXConfig object with the given arguments settings applied.</returns>
        /// <remarks>
        /// Use these strings as arguments prefix:
        /// <list type="table">
        /// <item><term>/</term>
        /// <description>The arguments that follow this character are interpreted as Configuration parameters.
        /// </description></item>
        /// <item><term>-</term>
        /// <description>Alternative to the standard command line argument prefix /.</description></item>
        /// <item><term>--</term>
        /// <description>Alternative to the standard command line argument prefix /.</description></item>
        /// </list>
        /// <p>&#160;</p>
        /// Possible arguments:
        /// <list type="table">
        /// <item><term>amserverurl</term>
        /// <description>The AM Server URL used for WebDav connection.</description></item>
        /// <item><term>applicationid</term>
        /// <description>The ID of this application.</description></item>
        /// <item><term>connectiontimeout</term>
        /// <description>The timeout when connecting to the server. By default it is 10 seconds. The default value
        /// is used when this param is omitted or the the parameter is not an integer.</description></item>
        /// <item><term>usesso</term>
        /// <description>Enables/Disables Singe Sign On.</description></item>
        /// <item><term>indexserverurl</term>
        /// <description>The URL to the ELOIX interface of the IndexServer. Example:
        /// http://127.0.0.1:8080/ix-Archive</description></item>
        /// <item><term>password</term>
        /// <description>The password of the log-on user name. This configuration element has no
        /// default value and thus MUST be specified unless you want to use WindowsAuthentication for
        /// user authentication.</description></item>
        /// <item><term>pollinginterval</term>
        /// <description>The polling interval when connected to a Sormas Web Server. This is
        /// the polling intervall in miliseconds. If set to -1 server message polling is disabled.
        /// </description></item>
        /// <item><term>retrytimeout</term>
        /// <description>The timeout until a reconnect is tried.</description></item>
        /// <item><term>runas</term>
        /// <description>The Windows domain user the IndexServer performs the login authentication
        /// check.</description></item>
        /// <item><term>runascurrentuser</term>
        /// <description>Tell the IndexServer to run login authentication check as current user.
        /// </description></item>
        /// <item><term>structuremaskid</term>
        /// <description>The ELO structure mask ID which is used by some ELO Archive IndexServers.
        /// Default value of this configuration element is <b>1</b>.</description></item>
        /// <item><term>username</term>
        /// <description>The log-on user name. This configuration element has no default value and thus
        /// MUST be specified unless you want to use WindowsAuthentication for user authentication.
        /// </description></item>
        /// <item><term>ticketnumber</term>
        /// <description>The ELO SSO ticket number.</description></item>
        /// </list>
        /// <example>This piece of code reads the commandline and looks for values for the IndexServer url, etc.
        /// <code>
        /// class C
        /// {
        ///     static int Main(string[] args)
        ///     {
        ///         ELOIXConfig baseConfig = new ELOIXConfig();
        ///         ELOIXConfig finalConfig = ELOIXConfig.FromArguments(baseConfig, args);
        ///         // Save base config back to disk
        ///         baseConfig.Save("BaseConfig.xml");
        ///     }
        /// }
        /// </code></example></remarks>
        public static ELOIXConfig FromArguments(ELOIXConfig baseConfig, string[] args)
        {
            ELOIXConfig cfg;
            if (baseConfig != null)
                cfg = baseConfig;
            else
                cfg = new ELOIXConfig();
            for (int i = 0; i < args.Length; i++)
            {
                // Read ELOIXConfig arguments from command line.

                string tmpArg = args[i];
                string argName = null;
                if (tmpArg.StartsWith("--"))
                    argName = tmpArg.Substring(2);
                else if(tmpArg.StartsWith("/") || tmpArg.StartsWith("-"))
                    argName = tmpArg.Substring(1);

                if(!string.IsNullOrEmpty(argName) && i + 1 < args.Length)
                {
                    object argValue = args[++i];
                    PropertyInfo pInfo = cfg.GetType().GetProperty(argName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.SetProperty);
                    if (pInfo != null)
                    {
                        if (pInfo.PropertyType.IsEnum)
                            argValue = Enum.Parse(pInfo.PropertyType, (string)argValue, true);
                        else if (!pInfo.PropertyType.Equals(typeof(string)))
                            argValue = Convert.ChangeType(argValue, pInfo.PropertyType);
                        
                        pInfo.SetValue(cfg, argValue);
                    }
                    else
                    {
                        // Save all other arguments in other parameters list.
                        cfg.OtherParameters[argName] = Convert.ToString(argValue);
                    }
                }
            }
            return cfg;
        }

        public static ELOIXConfig FromRegistryKey(RegistryKey regKey)
        {
            return FromRegistryKey(null, regKey);
        }

        public static ELOIXConfig FromRegistryKey(ELOIXConfig baseConfig, RegistryKey regKey)
        {
            ELOIXConfig cfg;
            if (baseConfig != null)
                cfg = baseConfig;
            else
                cfg = new ELOIXConfig();

            List<string> cmdLineArgs = new List<string>();
            string[] names = regKey.GetValueNames();
            foreach(string argName in names)
            {
                object argValObj = regKey.GetValue(argName);
                if (argValObj != null)
                {
                    cmdLineArgs.Add("/" + argName);
                    cmdLineArgs.Add(argValObj.ToString());
                }
            }
            cfg = FromArguments(cfg, cmdLineArgs.ToArray());
            return cfg;
        }

        /// <summary>
        /// Reads the ELOIX configuration from a XmlNode.
        /// </summary>
        /// <param name="rootNode">
        /// The XML node containing the configuration. This must contain all elements directly.</param>
        /// <returns>An ELOIX Configuration.</returns>
        public static ELOIXConfig FromXmlNode(XmlNode rootNode)
        {
            ELOIXConfig cfg = new ELOIXConfig();
            foreach (XmlNode child in rootNode.ChildNodes)
            {
                string tagName = child.LocalName.ToLower();
                string tagValue = child.InnerText;

                switch (tagName)
                {
                    case "autoculturemode":
                        cfg.AutoCultureMode = (AutoCultureMode)Convert.ToInt32(tagValue);
                        break;
                    case "amserverurl":
                        cfg.AMServerURL = tagValue;
                        break;
                    case "applicationid":
                        cfg.ApplicationID = tagValue;
                        break;
                    case "connectiontimeout":
                        cfg.ConnectionTimeout = Convert.ToInt32(tagValue);
                        break;
                    case "country":
                        cfg.Country = tagValue;
                        break;
                    case "docserverurl":
                        cfg.DocServerURL = tagValue;
                        break;
                    case "elousername":
                    case "username":
                        cfg.UserName = tagValue;
                        break;
                    case "elopassword":
                    case "password":
                        cfg.Password = tagValue;
                        break;
                    case "indexserverurl":
                        cfg.IndexServerURL = tagValue;
                        break;
                    case "name":
                        cfg.Name = tagValue;
                        break;
                    case "default":
                        cfg.Default = Convert.ToBoolean(tagValue);
                        break;
                    case "id":
                        cfg.Id = tagValue;
                        break;
                    case "aliasnames": // handled later
                        break;
                    case "retrytimeout":
                        cfg.RetryTimeout = Convert.ToInt32(tagValue);
                        break;
                    case "pollinginterval":
                        cfg.PollingInterval = Convert.ToInt32(tagValue);
                        break;
                    case "structuremaskid":
                        cfg.StructureMaskID = tagValue;
                        break;
                    case "runas":
                        cfg.RunAs = tagValue;
                        break;
                    case "runascurrentuser":
                        cfg.RunAsCurrentUser = Convert.ToBoolean(tagValue);
                        break;
                    case "usesso":
                        cfg.UseSSO = Convert.ToBoolean(tagValue);
                        break;
                    case "useadmin":
                        cfg.UseAdmin = Convert.ToBoolean(tagValue);
                        break;
                    case "escapechar":
                        cfg.EscapeChar = tagValue;
                        break;
                    case "language":
                        cfg.Language = tagValue;
                        break;
                    case "ticketnumber":
                        cfg.TicketNumber = tagValue;
                        break;
                    default:
                        cfg.OtherParameters[tagName] = tagValue;
                        break;
                }
            }
            // Alias names
            XmlNodeList xmlAliasNames = rootNode.SelectNodes("AliasNames");
            if (xmlAliasNames != null && xmlAliasNames.Count > 0)
            {
                List<string> aliasNames = new List<string>();
                foreach (XmlNode xmlAlias in xmlAliasNames)
                {
                    aliasNames.Add(xmlAlias.InnerText);
                }
                cfg.AliasNames = aliasNames.ToArray();
            }
            return cfg;
        }

        public static string GetProfileDir()
        {
            string appData = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            return System.IO.Path.Combine(appData, "Belveza", "SylerixPS4ELO", "Profiles");
        }

        public static string[] GetProfileNames()
        {
            string profileDir = GetProfileDir();
            string[] names = new string[0];
            if (Directory.Exists(profileDir))
            {
                names = Directory.GetFiles(profileDir)
                    .Select(i => Path.GetFileNameWithoutExtension(i))
                    .ToArray();
            }
            return names;
        }

        /// <summary>
        /// Load a profile by name.
        /// </summary>
        public static ELOIXConfig LoadProfile(string profileName)
        {
            string profileDir = GetProfileDir();
            ELOIXConfig cfg = null;
            if (Directory.Exists(profileDir))
            {
                string[] baseFiles = Directory.GetFiles(profileDir, profileName + ".*");
                if (baseFiles.Length > 0)
                {
                    // Load file
                    cfg = FromFile(baseFiles[0]);
                }
            }
            return cfg;
        }

        /// <summary>
        /// Creates a new minimum ELOIXConfig
        /// </summary>
        public static ELOIXConfig New(string ixUrl = null, string userName = null, string password = null) 
        {
            ELOIXConfig cfg = new ELOIXConfig();
            cfg.IndexServerURL = ixUrl;
            cfg.UserName = userName;
            cfg.Password = password;
            return cfg;
        }
        /// <summary>
        /// Tests, if a profile exits right now.
        /// </summary>
        public static bool TestProfile(string profileName)
        {
            if (!string.IsNullOrEmpty(profileName))
            {
                var profileNames = ELOIXConfig.GetProfileNames();
                return profileNames.Contains(profileName, StringComparer.CurrentCultureIgnoreCase);
            }
            else return false;
        }

        /// <summary>
        /// Save profile settings to file. The file format is depending on the FileExtension. File extension .json will use
        /// JSON.net serializer, any other extension will save the settings as XML elements.
        /// </summary>
        public virtual void Save(string fileName)
        {
            string fileExt = Path.GetExtension(fileName);
            if (string.Compare(fileExt, ".json", true) == 0)
            {
                File.WriteAllText(fileName, ToJsonWithEncryptedPassword(), Encoding.UTF8);
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                XmlNode rootNode = doc.AppendChild(doc.CreateElement("configuration"));
                ToXmlNode(rootNode);
                doc.Save(fileName);
            }
        }

        /// <summary>
        /// The profile as JSON text with its password encrypted, as a profile file stores it.
        /// </summary>
        protected string ToJsonWithEncryptedPassword()
        {
            ELOIXConfig saved = this.Clone();
#pragma warning disable 0612
            saved.m_password = Utils.EncryptPassword(m_password);
#pragma warning restore 0612
            return saved.ToJson();
        }

        /// <summary>
        /// Save profile settings to an XmlNode as element nodes.
        /// </summary>
        /// <remarks>Use this to save the profile settings to a larger xml configuration file.</remarks>
        public void ToXmlNode(XmlNode rootNode)
        {
            XmlDocument doc = rootNode.OwnerDocument;
            if (this.m_amServerURL != String.Empty)
                rootNode.AppendChild(doc.CreateElement("amserverurl")).InnerText = m_amServerURL;
            if (this.m_applicationID != ELOIXConfigDefaults.APP_ID)
                rootNode.AppendChild(doc.CreateElement("applicationid")).InnerText = m_applicationID;
            if (this.m_connectionTimeout != ELOIXConfigDefaults.CONNECTION_TIMEOUT)
                rootNode.AppendChild(doc.CreateElement("connectiontimeout")).InnerText =
                    Convert.ToString(m_connectionTimeout);
            if (this.m_escapeChar != ELOIXConfigDefaults.ESCAPE_CHAR)
                rootNode.AppendChild(doc.CreateElement("escapechar")).InnerText = m_escapeChar;
            if (this.m_indexServerURL != String.Empty)
                rootNode.AppendChild(doc.CreateElement("indexserverurl")).InnerText = m_indexServerURL;
            if (this.m_pollingInterval != ELOIXConfigDefaults.POLLING_INTERVAL)
                rootNode.AppendChild(doc.CreateElement("pollinginterval")).InnerText =
                    m_pollingInterval.ToString();
            if (this.m_retryTimeout != ELOIXConfigDefaults.RETRY_TIMEOUT)
                rootNode.AppendChild(doc.CreateElement("retrytimeout")).InnerText =
                    m_retryTimeout.ToString();
            if (this.m_structureMaskID != ELOIXConfigDefaults.STRUCTURE_MASK_ID)
                rootNode.AppendChild(doc.CreateElement("structuremaskid")).InnerText =
                    m_structureMaskID.ToString();
            if (this.m_userName != String.Empty)
                rootNode.AppendChild(doc.CreateElement("username")).InnerText = m_userName;
            if (this.m_password != String.Empty)
#pragma warning disable 0612
                rootNode.AppendChild(doc.CreateElement("password")).InnerText = Utils.EncryptPassword(m_password);
#pragma warning restore 0612
            if (this.m_runAs != String.Empty)
                rootNode.AppendChild(doc.CreateElement("runas")).InnerText = m_runAs;
            if (this.m_runAsCurrentUser)
                rootNode.AppendChild(doc.CreateElement("runascurrentuser")).InnerText = "true";
            if (this.m_autoCultureMode != Configuration.AutoCultureMode.UseServerDefault)
                rootNode.AppendChild(doc.CreateElement("autoculturemode")).InnerText = Convert.ToString((int)m_autoCultureMode);
            if (this.m_useSSO)
                rootNode.AppendChild(doc.CreateElement("usesso")).InnerText = "true";
            if (this.m_useAdmin)
                rootNode.AppendChild(doc.CreateElement("useadmin")).InnerText = "true";
            if(!string.IsNullOrEmpty(this.m_docServerURL))
                rootNode.AppendChild(doc.CreateElement("docserverurl")).InnerText = this.m_docServerURL;
            if (!string.IsNullOrEmpty(this.m_language))
                rootNode.AppendChild(doc.CreateElement("language")).InnerText = this.m_language;
            if (!string.IsNullOrEmpty(this.m_country))
                rootNode.AppendChild(doc.CreateElement("country")).InnerText = this.m_country;
            if (!string.IsNullOrEmpty(this.m_ticketNumber))
                rootNode.AppendChild(doc.CreateElement("ticketnumber")).InnerText = this.m_ticketNumber;
            if (!string.IsNullOrEmpty(this.m_name))
                rootNode.AppendChild(doc.CreateElement("name")).InnerText = this.m_name;
            if (this.m_default)
                rootNode.AppendChild(doc.CreateElement("default")).InnerText = "true";
            if (!string.IsNullOrEmpty(this.m_id))
                rootNode.AppendChild(doc.CreateElement("id")).InnerText = this.m_id;
            if(this.m_aliasNames != null)
            {
                foreach(string aliasName in this.m_aliasNames)
                {
                    rootNode.AppendChild(doc.CreateElement("AliasNames")).InnerText = aliasName;
                }
            }
        }
        #endregion
        #region [---IELOIXConfig properties---]
        [XmlElement("amserverurl")]
        public string AMServerURL
        {
            get { return m_amServerURL; }
            set { m_amServerURL = value; }
        }

        [XmlElement("applicationid")]
        public string ApplicationID
        {
            get { return m_applicationID; }
            set { m_applicationID = value; }
        }

        [XmlElement("applicationversion")]
        public string ApplicationVersion
        {
            get { return m_applicationVersion; }
            set { m_applicationVersion = value; }
        }

        [XmlElement("autoculturemode")]
        public AutoCultureMode AutoCultureMode
        {
            get { return m_autoCultureMode; }
            set { m_autoCultureMode = value; }
        }

        public ELOIXConfig Clone()
        {
            return (ELOIXConfig)this.MemberwiseClone();
        }


        [XmlElement("connectiontimeout")]
        public int ConnectionTimeout
        {
            get { return m_connectionTimeout; }
            set { m_connectionTimeout = value; }
        }

        [XmlElement("country")]
        public string Country
        {
            get { return m_country; }
            set { m_country = value; }
        }

        [XmlElement("docserverurl")]
        public string DocServerURL
        {
            get { return m_docServerURL; }
            set { m_docServerURL = value; }
        }

        [XmlElement("escapechar")]
        public string EscapeChar
        {
            get { return m_escapeChar; }
            set { m_escapeChar = value; }
        }

        [XmlArray("extendedproperties")]
        [XmlArrayItem("property")]
        public ELOIXConfigPropertyCollection ExtendedProperties
        {
            get { return m_extendedProperties; }
            set { m_extendedProperties = value; }
        }

        [XmlElement("javaclientprofilename")]
        public string JavaClientProfileName
        {
            get { return m_javaClientProfileName; }
            set { m_javaClientProfileName = value; }
        }

        [XmlElement("indexserverurl"), DataEditor(Chapter = "IndexServer")]
        public string IndexServerURL
        {
            get { return m_indexServerURL; }
            set { m_indexServerURL = value; }
        }

        [XmlElement("language")]
        public string Language
        {
            get { return m_language; }
            set { m_language = value; }
        }

        [XmlElement("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlElement("default")]
        public bool Default
        {
            get { return m_default; }
            set { m_default = value; }
        }

        [XmlElement("id")]
        public string Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        [XmlElement("AliasNames")]
        public string[] AliasNames
        {
            get { return m_aliasNames; }
            set { m_aliasNames = value; }
        }

        public bool MatchNameOrAliasOrId(string name, bool includeAlias = true)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(this.m_id))
            {
                if (string.Compare(this.m_id, name) == 0)
                {
                    result = true;
                }
            }
            if (!string.IsNullOrEmpty(this.m_name))
            {
                if (string.Compare(name, this.m_name, true) == 0)
                {
                    result = true;
                }
            }
            if (!result && (this.m_aliasNames != null) && includeAlias)
            {
                for (int i = 0; i < this.m_aliasNames.Length; i++)
                {
                    if (string.Compare(this.m_aliasNames[i], name, true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }

        public static ELOIXConfig[] LoadAll()
        {
            List<ELOIXConfig> loadedConfigs = new List<ELOIXConfig>();
            var names = GetProfileNames();
            foreach(string profileName in names)
            {
                try
                {
                    var cfg = LoadProfile(profileName);
                    if (cfg != null)
                        loadedConfigs.Add(cfg);
                } catch (Exception) { }
            }
            return loadedConfigs.ToArray();
        }

        [Browsable(false), XmlIgnore]
        public Dictionary<string, string> OtherParameters
        {
            get { return m_otherParameters; }
            set { m_otherParameters = value; }
        }

        /// <summary>
        /// Returns true, if this profile has write access permissions to the configuration file.
        /// </summary>
        public bool HasWriteAccess()
        {
            return HasWriteAccess(this.m_fileName);
        }

        /// <summary>
        /// Returns true, if this profile has write permission to the specified file name.
        /// </summary>
        public bool HasWriteAccess(string fileName)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(fileName))
            {
                FileIOPermission p = new FileIOPermission(FileIOPermissionAccess.Write, fileName);
                if (System.Security.SecurityManager.IsGranted(p))
                {
                    result = true;
                }
            }
            return result;
        }

        [Browsable(false), XmlIgnore]
        public Type IxConnFactoryType
        {
            get { return m_ixConnFactoryType; }
            set { m_ixConnFactoryType = value; }
        }

        [XmlElement("password"), DataEditor(Chapter = "IndexServer")]
        public string Password
        {
            get { return m_password; }
            set
            {
                m_password = value;
                if(Utils.IsEncrypted(value))
                {
                    m_password = Utils.DecryptPassword(value);
                    m_passwordEncrypted = true;
                }
            }
        }

        [XmlIgnore, Browsable(false)]
        public bool PasswordEncrypted
        {
            get { return m_passwordEncrypted; }
        }

        [XmlElement("pollinginterval")]
        public int PollingInterval
        {
            get { return m_pollingInterval; }
            set { m_pollingInterval = value; }
        }

        [XmlElement("retrytimeout")]
        public int RetryTimeout
        {
            get { return m_retryTimeout; }
            set { m_retryTimeout = value; }
        }

        [XmlElement("runas")]
        public string RunAs
        {
            get { return m_runAs; }
            set { m_runAs = value; }
        }

        [XmlElement("runascurrentuser")]
        public bool RunAsCurrentUser
        {
            get { return m_runAsCurrentUser; }
            set { m_runAsCurrentUser = value; }
        }

        [XmlElement("structuremaskid")]
        public string StructureMaskID
        {
            get { return m_structureMaskID; }
            set { m_structureMaskID = value; }
        }

        [XmlElement("username"), DataEditor(Chapter = "IndexServer")]
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        [XmlElement("usesso"), DataEditor(Chapter = "IndexServer")]
        public bool UseSSO
        {
            get { return m_useSSO; }
            set { m_useSSO = value; }
        }

        [XmlElement("useadmin"), DataEditor(Chapter = "IndexServer")]
        public bool UseAdmin
        {
            get { return m_useAdmin; }
            set { m_useAdmin = value; }
        }

        [XmlElement("ticketnumber"), Browsable(false)]
        public string TicketNumber
        {
            get { return m_ticketNumber; }
            set { m_ticketNumber = value; }
        }

        [XmlElement("timezoneid")]
        public string TimeZoneID { get; set; }
        
        #endregion

        public override string ToString()
        {
            string tostring = !string.IsNullOrEmpty(this.Name) ? this.Name : this.JavaClientProfileName;
            if (string.IsNullOrEmpty(tostring)) tostring = string.Empty;
            return tostring;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }
    }

    /// <summary>
    /// Proxy for creating a serializable ELOIXConfig object
    /// </summary>
    [XmlRoot("configuration")]
    public class ELOIXConfigDB : ELOIXConfig
    {
        protected string m_connectionString = string.Empty;

        [XmlElement("connectionstring")]
        public string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value; }
        }

        public static ELOIXConfigDB Load(string fileName)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open,
                System.IO.FileAccess.Read, System.IO.FileShare.None))
            {
                return Load(fs);
            }
        }

        public static ELOIXConfigDB Load(System.IO.Stream stm)
        {
            XmlSerializer xs = new XmlSerializer(typeof(ELOIXConfigDB));
            return (ELOIXConfigDB)xs.Deserialize(stm);
        }

        public override void Save(string fileName)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create,
                System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                Save(fs);
            }
        }

        public void Save(System.IO.Stream stm)
        {
            XmlSerializer xs = new XmlSerializer(typeof(ELOIXConfigDB));
            xs.Serialize(stm, this);
        }
    }

    public class ELOIXConfigDefaults
    {
        public static string APP_ID = "ELOIXWrapper application";
        public static int CONNECTION_TIMEOUT = 10000;
        public static string ESCAPE_CHAR = "~";
        public static int POLLING_INTERVAL = -1;
        public static int RETRY_TIMEOUT = 60000;
        public static string STRUCTURE_MASK_ID = "1";
    }

    public class ELOIXConfigProperty
    {
        [XmlAttribute("name")]
        public string Name
        { get; set; }

        [XmlAttribute("value")]
        public string Value
        { get; set; }
    }

    public class ELOIXConfigPropertyCollection : BindingList<ELOIXConfigProperty>
    {
        public ELOIXConfigProperty GetByName(string name)
        {
            ELOIXConfigProperty result = null;
            foreach (ELOIXConfigProperty item in this.Items)
            {
                if (string.Compare(item.Name, name, true) == 0)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }
    }


    /// <summary>
    /// Configuration class for Xpo Persistence backend.
    /// </summary>
    public class ELOIXConfigXpo : ELOIXConfig
    {
        #region IELOIXConfig members
        /// <summary>
        /// The connection string for the Xpo Access Manager
        /// </summary>
        [DataEditor(Chapter = "Database", InfoText = "XpoProvider=MSSqlServer;data source=localhost;user id=elodb;password=<password>;initial catalog=eloam_xpo;Persist Security Info=true", ExampleValue = "XpoProvider=MSSqlServer;data source=localhost;user id=elodb;password=<password>;initial catalog=eloam_xpo;Persist Security Info=true")]
        public string ConnectionStringAccessManager
        { get; set; }

        /// <summary> 
        /// The connection string for the Xpo Archive Data
        /// </summary>
        [DataEditor(Chapter = "Database", InfoText = "XpoProvider=MSSqlServer;data source=localhost;user id=elodb;password=<password>;initial catalog=eloam_xpo;Persist Security Info=true", ExampleValue = "XpoProvider=MSSqlServer;data source=localhost;user id=elodb;password=<password>;initial catalog=eloam_xpo;Persist Security Info=true")]
        public string ConnectionStringArchive
        { get; set; }

        /// <summary>
        /// The Database schema update mode to use for upgrades.
        /// </summary>
        [DataEditor(Chapter = "Database")]
        public SchemaUpdateMode SchemaUpdate { get; set; } = SchemaUpdateMode.None;

        public string DocBasePath { get; set; }

        [DataEditor(Chapter = "Database")]
        public string ArcName { get; set; }

        public BindingList<Objects.ELODocPath> DocPaths { get; set; } = new BindingList<Objects.ELODocPath>();
        #endregion

        public static ELOIXConfigXpo FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ELOIXConfigXpo>(json);
        }

        public static ELOIXConfigXpo FromFile(string fileName)
        {
            string json = System.IO.File.ReadAllText(fileName, Encoding.UTF8);
            return FromJson(json);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
        }

        /// <summary>
        /// Saves the configuration to a JSON file 
        /// </summary>
        public void Save(string fileName)
        {
            File.WriteAllText(fileName, ToJsonWithEncryptedPassword(), Encoding.UTF8);
        }
    }

    /// <summary>
    /// Wraps a profile, can read config and retrieve its properties
    /// </summary>
    public class ELOIXProfile
    {
        private ELOIXProfileManager m_profileManager = null;

        public ELOIXProfile() { }
        public ELOIXProfile(ELOIXProfileManager profileManager) { 
            this.m_profileManager = profileManager;
        }

        public string AppName { get; set; }
        public string FileName { get; set; }
        public string BaseName { get { return Path.GetFileNameWithoutExtension(this.FileName); } }

        public IELOIXConfig GetConfig()
        {
            IELOIXConfig cfg = null;
            if (File.Exists(this.FileName))
            {
                if(this.AppName == "ELO")
                {
                    cfg = ELOIXConfig.FromFile(this.FileName);
                } else if(this.AppName == "XPO")
                {
                    cfg = ELOIXConfigXpo.FromFile(this.FileName);
                }
            }
            else
            {
                if (this.AppName == "ELO")
                {
                    cfg = new ELOIXConfig();
                }
                else if (this.AppName == "XPO")
                {
                    cfg = new ELOIXConfigXpo();
                }
            }
            return cfg;
        }

        public void SaveConfig(object configObj, ELOIXProfileDir profDir = null)
        {
            if(configObj != null)
            {
                var configType = configObj.GetType();
                var nameProp = configType.GetProperty("Name", BindingFlags.Instance | BindingFlags.Public);
                string cfgName = nameProp.GetValue(configObj) as string;

                string fileName = this.FileName;
                if(string.IsNullOrEmpty(fileName))
                {
                    // Create new
                    if(string.IsNullOrEmpty(cfgName))
                    {
                        cfgName = "Profile_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    }
                    if (profDir != null)
                    {
                        string fileDir = Path.Combine(profDir.FullName, this.AppName);
                        if (!Directory.Exists(fileDir)) Directory.CreateDirectory(fileDir);
                        fileName = Path.Combine(fileDir, cfgName + ".json");
                    }
                    this.FileName = fileName;
                }

                MethodInfo saveMI = configType.GetMethod("Save", BindingFlags.Instance | BindingFlags.Public, null, CallingConventions.Any, 
                    new Type[] { typeof(string) }, null);
                if (saveMI != null)
                {
                    saveMI.Invoke(configObj, new object[] { fileName });
                }
            }
        }

        public override string ToString()
        {
            return this.BaseName + " (" + this.AppName + ")";
        }
    }

    /// <summary>
    /// Wraps a profile directory, can look for profile names there.
    /// </summary>
    public class ELOIXProfileDir
    {
        public bool ContainsAppNames { get; set; }
        public string FullName { get; set; }
        public bool Default { get; set; }
        public string BaseName { get { return Path.GetFileNameWithoutExtension(this.FullName); } }

        public override string ToString()
        {
            return this.FullName;
        }
    }
}
