/*
 * Installs plugin jars into an Index Server, either by copying them into the server's plugin
 * directories on disk or by uploading them through the plugin service. Install(pluginDir) lets
 * ELOPluginSearcher collect the jars, and Install(list) runs InstallSinglePlugin for each plugin,
 * gathering one ELOPluginInstallationResult. InstallSinglePlugin picks a file, reads its version
 * from the file name and then takes the path chosen by InstallMethod. The service path asks the
 * server for the installed version through GetInstalledPluginVersion and uploads only when nothing
 * is installed or the new version is higher. Both paths use the wrapper given to the constructor,
 * and only the file system path reads UseHotfix.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using log4net;
using EloixClient.IndexServer;
using EloixClient.IndexServer.plugin;
using System.Net;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    /// <summary>
    /// High level object for installing ELO Plugins into a system
    /// </summary>
    public class ELOPluginInstaller
    {
        // Fields
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Chooses the path in InstallSinglePlugin: FileSystem copies jars into directories, and
        /// any other value goes through the plugin service.
        /// </summary>
        private ELOPluginInstallMethod m_installMethod = ELOPluginInstallMethod.FileSystem;
        /// <summary>
        /// Supplies the server connection, its configuration and the plugin service; the
        /// constructor stores it as given and both install paths dereference it.
        /// </summary>
        private ELOIXWrapper m_ixWrapper = null;

        /// <summary>
        /// Read only on the file system path, where it makes a new jar overwrite the first jar of
        /// the same plugin name already present in a directory.
        /// </summary>
        private bool m_useHotfix = true;

        /// <summary>
        /// Installs ELO plugins from the specified source
        /// </summary>
        /// <param name="ixWrapper">The ELO index server wrapper.</param>
        /// <param name="installMethod">The installation method.</param>
        /// <param name="useHotfix">If <c>true</c> hotfixes will be applied.</param>
        public ELOPluginInstaller(ELOIXWrapper ixWrapper, ELOPluginInstallMethod installMethod = ELOPluginInstallMethod.FileSystem, bool useHotfix = true)
        {
            m_ixWrapper = ixWrapper;
            m_installMethod = installMethod;
            m_useHotfix = useHotfix;
        }

        /// <summary>
        /// Gets or sets the installation method.
        /// </summary>
        /// <value>
        /// The install method.
        /// </value>
        public ELOPluginInstallMethod InstallMethod
        {
            // Can be changed between calls; InstallSinglePlugin reads it once at the start of each
            // install.
            get { return m_installMethod; }
            set { m_installMethod = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether hotfixes will be applied
        /// </summary>
        /// <value>
        ///   <c>true</c> if use hotfix; otherwise, <c>false</c>.
        /// </value>
        public bool UseHotfix
        {
            get { return m_useHotfix; }
            set { m_useHotfix = value; }
        }
        /// <summary>
        /// Installs all plugins on the specified path.
        /// </summary>
        /// <param name="pluginDir">The plugin directory.</param>
        /// <returns></returns>
        public ELOPluginInstallationResult Install(string pluginDir)
        {
            // The searcher scans the directory while it is built, so Plugins holds every jar named
            // name_version with a parseable version, grouped by name.
            ELOPluginSearcher searcher = new ELOPluginSearcher(pluginDir);
            return this.Install(searcher.Plugins);
        }
        /// <summary>
        /// Installs the specified plugins
        /// </summary>
        /// <param name="plugins">The plugins.</param>
        /// <returns></returns>
        public ELOPluginInstallationResult Install(IList<ELOPlugin> plugins)
        {
            // One result collects all plugins of this call; each InstallSinglePlugin call adds to
            // it directly.
            ELOPluginInstallationResult res = new ELOPluginInstallationResult();

            foreach (ELOPlugin elp in plugins)
            {
                // No file is given, so each plugin is installed from its highest version; an
                // exception from one plugin ends the loop and propagates, and the result is then
                // not returned.
                this.InstallSinglePlugin(elp, null, null, null, res);
            }

            return res;
        }

        /// <summary>
        /// Takes the part after the first underscore of the bare file name, e.g.
        /// "myplugin_1.2.3.jar" gives "1.2.3" and "a_b_2.0.jar" gives "b_2.0"; a name without an
        /// underscore, null or empty gives null.
        /// </summary>
        private string getVersionFromFileName(string fileName)
        {
            if (!string.IsNullOrEmpty(fileName))
            {
                string fl= System.IO.Path.GetFileNameWithoutExtension(fileName);
                string[] parts = fl.Split(new char[] { '_' }, 2);
                return parts.Length > 1 ? parts[1] : null;
            }
            return null;
        }

        /// <summary>
        /// Asks the server for the jar file names it holds for the plugin and returns the highest
        /// version parsed from them, or null when none parse.
        /// </summary>
        public Version GetInstalledPluginVersion(ELOPlugin plugin)
        {
            Version ret = null;
            try
            {
                PluginParameters pars= new PluginParameters() { Name = plugin.Name };
                // The request body is the camel-cased JSON of the parameters, so the registered
                // function receives a name property holding the plugin name.
                string result = ((IXServicePortIFAuth)this.m_ixWrapper.IndexServer).executeRegisteredFunctionString("RF_GarteLor_OSGI_getPluginJARNames", pars.ToJson());
                SimpleListResult jarNames= SimpleListResult.FromJson(result);

                // Non-string entries are skipped; e.g. jars p_1.0.jar and p_1.2.jar yield 1.2,
                // while p.jar contributes nothing because it has no version part.
                foreach (string jarName in jarNames.Result.OfType<string>())
                {
                    string versionText = getVersionFromFileName(jarName);
                    if (!string.IsNullOrEmpty(versionText))
                    {                        
                        Version version;
                        if (System.Version.TryParse(versionText,out version))
                        {
                            if (ret == null || ret < version)
                                ret = version;
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
            // Any failure of the call or of the parsing is swallowed and ends with the best
            // version found so far, often null, which InstallSinglePlugin treats as not installed.
            return ret;
        }

        /// <summary>
        /// Installs the single plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <param name="fileOrUrl">Either a URL or a location on the file system</param>
        /// <param name="installVersion">The install version.</param>
        /// <param name="stm">The stm.</param>
        /// <param name="res">The res.</param>
        /// <exception cref="ELOPluginInstallException">
        /// Cannot stop/uninstall plugin  + plugin.Name + :  + ex.Message, or
        /// Cannot install plugin  + plugin.Name + :  + ex.Message
        /// </exception>
        public void InstallSinglePlugin(ELOPlugin plugin, string fileOrUrl=null, string installVersion = null, Stream stm = null, ELOPluginInstallationResult res = null)
        {

            // Without an explicit file, the highest registered version is chosen and its path is
            // taken from Versions; for a plugin with no versions the key is null and the
            // dictionary lookup throws.
            if (string.IsNullOrEmpty(fileOrUrl))
            {
                installVersion = plugin.GetMaxVersion();
                fileOrUrl = plugin.Versions[installVersion];
            }
            bool needDispose = false;
            // Only an http: or https: prefix, in any letter case, counts as a URL; everything else
            // is treated as a local path.
            bool isUrl = fileOrUrl.ToLower().StartsWith("http:") || fileOrUrl.ToLower().StartsWith("https:");
            // For local files the version always comes from the file name, overriding any
            // installVersion passed in or chosen above; for URLs the given or chosen value stays.
            if (!isUrl)
                installVersion = this.getVersionFromFileName(fileOrUrl);
            try { 





                if (m_installMethod == ELOPluginInstallMethod.FileSystem)
                {
                    if (isUrl)
                        throw new Exception("Direct installation does not support URLs");

                    // Reads the server options map without locking and keeps the values of every
                    // entry whose key ends with osgiPluginDirectories, compared
                    // case-insensitively.
                    var mapData = ((IXServicePortIFAuth)this.m_ixWrapper.IndexServer).checkoutMap("eloixopt", null, null, LockC.NO); 
                    var osgiPluginDirs  = mapData.items.Where(i => i.key.EndsWith("osgiPluginDirectories", StringComparison.CurrentCultureIgnoreCase)).Select(i => i.value).ToList();
                    List<string> validDirs = new List<string>();
                    foreach  (var dir in osgiPluginDirs)
                    {
                        Uri uri = new Uri(m_ixWrapper.Config.IndexServerURL);
                        string remoteFile = uri.Host;                        
                        // The directories are tested on the local file system, so only paths
                        // reachable from this machine are used; others are dropped silently.
                        if  (System.IO.Directory.Exists(dir))
                        {
                            validDirs.Add(dir);
                        }
                    }

                    // copied records that at least one copy succeeded, and replaced records that
                    // at least one of them overwrote an existing file.
                    bool copied = false, replaced = false;
                    foreach (var validDir in validDirs)
                    {
                        // By default the target keeps the source file name inside each directory.
                        var targetFile = System.IO.Path.Combine(validDir, System.IO.Path.GetFileName(fileOrUrl));

                        var fl = System.IO.Path.GetFileNameWithoutExtension(fileOrUrl);
                        var flparts = fl.Split('_');
                        // Uses the text before the first underscore; e.g. "myplugin_1.3.jar" gives
                        // "myplugin" and the search pattern myplugin_*.jar.
                        string justName = flparts[0];
                        if(m_useHotfix)
                        {
                            // In hotfix mode the first matching jar already in the directory
                            // becomes the target, so the new content is written under the old file
                            // name instead of being added beside it.
                            var files = Directory.GetFiles(validDir, justName + "_*.jar");
                            if (files.Length > 0)
                            {
                                WriteVerbose("Hotfix mode patching the file " + files[0]);
                                targetFile = files[0];
                            }
                        }
                        try
                        { 
                            // Existence is checked before the copy, because afterwards the file
                            // always exists and replaced could no longer tell an update from a
                            // fresh install.
                            bool exists = System.IO.File.Exists(targetFile);
                            if  (exists)
                            {
                                // Before the overwrite, a copy is kept with the suffix .backup
                                // followed by the current time to the second; if that copy throws,
                                // the catch below skips this directory.
                                System.IO.File.Copy(targetFile, targetFile + ".backup" + System.DateTime.Now.ToString("yyyyMMddHHmmss"));
                            }
                            WriteVerbose("Copying file " + fileOrUrl + " --> " + targetFile);
                            System.IO.File.Copy(fileOrUrl, targetFile, true);
                            copied = true;
                            replaced |= exists;
                        }
                        catch  (Exception x)
                        { 
                            // A failing directory is only logged, so the loop goes on with the
                            // next one and copy errors never make this method throw.
                            WriteWarning("Error copying file " + fileOrUrl + " --> " + targetFile + ": " + x.Message);
                               
                        }

                    }
                    // Nothing is recorded when no copy succeeded, including when no directory was
                    // found; if any existing file was overwritten, the plugin is listed as
                    // updated, and in every recorded case a restart is flagged.
                    if (copied && res != null)
                    {
                        (replaced ? res.PluginsUpdated : res.PluginsInstalled).Add(plugin);
                        res.RestartRequired = true;
                    }
                }
                else
                {

                    Version targetVersion = null;
                    Version installedVersion = null;
                    if (!string.IsNullOrEmpty(installVersion))
                        targetVersion = new Version(installVersion);
                    // An empty installVersion leaves targetVersion null, and new Version throws on
                    // text it cannot parse.
                    installedVersion = this.GetInstalledPluginVersion(plugin);   
                    
                    ELOPluginInstallAction installAction = ELOPluginInstallAction.NoAction;
                    // Install when the server reports no version, Update only when the target is
                    // strictly higher; an equal or lower target leaves NoAction, and the method
                    // then returns without touching the server or the result.
                    if (installedVersion == null)
                        installAction = ELOPluginInstallAction.Install;
                    else
                    {
                        if (targetVersion > installedVersion)
                            installAction = ELOPluginInstallAction.Update;
                    }
                    if (installAction == ELOPluginInstallAction.Install || installAction == ELOPluginInstallAction.Update)
                    {
                        if (!isUrl)

                        {
                            // The file is opened read-only with read sharing; needDispose makes
                            // the finally block close it whatever happens next.
                            stm = new FileStream(fileOrUrl, FileMode.Open, FileAccess.Read, FileShare.Read);
                            needDispose = true;
                        }
                        else if (isUrl)
                        {
                            using (var client = new WebClient())
                            {
                                // The whole download is held in memory before the upload; the
                                // WebClient is disposed at once, and the stream later in finally.
                                stm = new MemoryStream(client.DownloadData(fileOrUrl));
                                needDispose = true;
                            }
                        }

                        try
                        {
                            // An existing plugin of the same name is stopped when active and then
                            // uninstalled before the upload; a failure there is wrapped and
                            // rethrown, so the new version is never uploaded.
                            var installedPlugin = this.m_ixWrapper.Connection.bclient.PluginService.getPlugin(plugin.Name);
                            //uninstall, wenn Version höher
                            if (installedPlugin != null)
                            {
                                try
                                {
                                    if (installedPlugin.state == PluginState.ACTIVE)
                                        this.m_ixWrapper.Connection.bclient.PluginService.stop(installedPlugin.id);
                                    this.m_ixWrapper.Connection.bclient.PluginService.uninstall(installedPlugin.id);
                                    WriteVerbose("Existing plugin " + plugin.Name + " uninstalled");
                                }
                                catch (Exception ex)
                                {
                                    throw new ELOPluginInstallException("Cannot stop/uninstall plugin " + plugin.Name + ": " + ex.Message);
                                }
                            }

                            //Update
                            long pluginId = this.m_ixWrapper.Connection.bclient.PluginService.upload(stm);
                            // The uploaded plugin is started at once, using the id the upload
                            // returned.
                            this.m_ixWrapper.Connection.bclient.PluginService.start(pluginId);



                            // The result lists are filled only after both upload and start have
                            // succeeded.
                            if (installAction == ELOPluginInstallAction.Install)
                            {
                                WriteVerbose("Plugin with id (" + pluginId.ToString() + ") installed");
                                if (res != null)
                                    res.PluginsInstalled.Add(plugin);

                            }
                            else if (installAction == ELOPluginInstallAction.Update)
                            {
                                WriteVerbose("Plugin with id (" + pluginId.ToString() + ") updated");
                                if (res != null)
                                    res.PluginsUpdated.Add(plugin);

                            }
                        }
                        catch (Exception ex)
                        {
                            // Exceptions that are already of the install type pass through
                            // unchanged; all others are wrapped with the plugin name, keeping only
                            // their message.
                            if (ex is ELOPluginInstallException)
                                throw;
                            throw new ELOPluginInstallException("Cannot install plugin " + plugin.Name + ": " + ex.Message);
                        }
                    }
                }
            }
            finally
            {
                // Closes only streams opened in this method; a stream handed in by the caller is
                // left open when no upload is needed.
                if (needDispose)
                {
                    stm.Dispose();
                }

            }
        }
        /// <summary>
        /// Writes the verbose.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        protected void WriteVerbose(string msg)
        {
        }
        /// <summary>
        /// Writes the warning.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        protected void WriteWarning(string msg)
        {
            // Warnings go to the class logger at warn level, while verbose messages produce no
            // output.
            log.Warn(msg);
        }

    }

    /// <summary>
    /// Exception of the plugin install process.
    /// </summary>
    /// <seealso cref="System.Exception" />
    public class ELOPluginInstallException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ELOPluginInstallException"/> class.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        public ELOPluginInstallException(string msg)
            : base(msg)
        { }
    }
}
