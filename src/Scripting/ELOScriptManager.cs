/*
 * Keeps a local file cache of client scripts from an index server, tracks each as an ELOScript and
 * runs them through Windows Script Host. RefreshCache rebuilds the collection. On servers whose
 * major version is 7 or higher, it pages through the script folder, downloads each script unless a
 * cached copy has a matching MD5, and pairs ".bmp16" and ".bmp" nodes with scripts of the same
 * name as small and large images. On older servers it downloads the script config files into the
 * cache directory and picks files by extension. ELOScript reads its source from disk lazily and
 * downloads its images on demand through the manager's wrapper. RunScript applies regex
 * replacements to the source before execution, and CompressToZip packs the cached script files
 * together with an MD5 manifest.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;


using Belveza.Runtime.Scripting.WindowsScriptHost;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins;
using Belveza.Security.Cryptography;
using Belveza.Runtime.Serialization;
using System.Drawing;
using Ionic.Zip;
using System.Globalization;
using System.Reflection;
using System.ComponentModel;


namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting
{
    /// <summary>
    /// One cached script: its display name, local file path, repository object id, source text read
    /// on demand, and optional small and large bitmaps. It keeps a reference to its manager so that
    /// images can be downloaded through the shared wrapper.
    /// </summary>
    public class ELOScript : IDisposable
    {
        protected string m_name = string.Empty;
        protected string m_path = string.Empty;
        protected string m_objectID = string.Empty;
        protected string m_sourceCode = string.Empty;
        /// <summary>
        /// Controls the lazy read in the SourceCode getter. It becomes true after a successful file
        /// read or an explicit SourceCode assignment, and the Path setter resets it.
        /// </summary>
        protected bool m_sourceCodeRead = false;

        protected Bitmap m_imageSmall = null;
        protected Bitmap m_imageLarge = null;

        /// <summary>
        /// Set after the first load attempt whether or not it succeeded. loadImage returns null on
        /// failure, so a failed image is not requested again.
        /// </summary>
        protected bool m_isSmallImageLoaded = false;
        protected bool m_isLargeImageLoaded = false;

        protected ELORepositoryNode m_repNodeImageLarge = null;
        protected ELORepositoryNode m_repNodeImageSmall = null;


        protected ELOScriptManager m_scriptManager = null;
        public ELOScript(ELOScriptManager manager)
        {
            m_scriptManager = manager;
        }

        /// <summary>
        /// Reads the whole file with Encoding.Default. Any exception is swallowed and
        /// m_sourceCodeRead stays false. The next SourceCode read therefore tries the file again,
        /// and until then callers get the current m_sourceCode, which is empty after a Path change.
        /// </summary>
        private  void fetchSourceCode()
        {
            try
            {
                using (StreamReader reader = new StreamReader(this.m_path,Encoding.Default))
                {
                    this.m_sourceCode = reader.ReadToEnd();
                }

                this.m_sourceCodeRead = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Passes the local path to ELOTools.MD5, the same call RefreshScript uses to compare a
        /// cached file with the document hash reported by the server.
        /// </summary>
        public string GetScriptMD5()
        {
            return ELOTools.MD5(m_path);
        }

        /// <summary>
        /// Only image nodes assigned by RefreshCache are loaded. Each is attempted at most once per
        /// script, so repeated calls cost nothing after the first.
        /// </summary>
        public void LoadImages()
        {
            if (this.m_repNodeImageSmall != null && !this.m_isSmallImageLoaded)
            {
                m_imageSmall = loadImage(this.m_repNodeImageSmall);
                m_isSmallImageLoaded = true;
            }

            if (this.m_repNodeImageLarge != null && !this.m_isLargeImageLoaded)
            {
                this.m_imageLarge = loadImage(this.m_repNodeImageLarge);
                this.m_isLargeImageLoaded = true;
            }
        }

        /// <summary>
        /// Downloads the document into memory and rewinds the stream, because writing leaves the
        /// position at the end and decoding reads from the current position. The top-left pixel's
        /// colour becomes transparent. Any failure, including a decoded image that is not a Bitmap,
        /// yields null.
        /// </summary>
        private Bitmap loadImage(ELORepositoryNode repNode)
        {
            Bitmap image = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    string mdStream = null;
                    m_scriptManager.IXWrapper.DownloadDocument(repNode.GUID, ms, ref mdStream, new ELOTransferStatus());
                    ms.Seek(0, SeekOrigin.Begin);
                    image = (Bitmap)System.Drawing.Image.FromStream(ms);
                    Color clr = image.GetPixel(0, 0);
                    image.MakeTransparent(clr);
                }
            }
            catch (Exception ex)
            {
            }

            return image;
        }


        #region Properties
        public Bitmap ImageSmall
        {
            get
            {
                return m_imageSmall;
            }
            set
            {
                m_imageSmall = value;
            }
        }

        public Bitmap ImageLarge
        {
            get
            {
                return m_imageLarge;
            }
            set
            {
                m_imageLarge = value;
            }
        }

        public ELORepositoryNode RepNodeImageLarge
        {
            get
            {
                return this.m_repNodeImageLarge;
            }
            set
            {
                this.m_repNodeImageLarge = value;
            }
        }

        public ELORepositoryNode RepNodeImageSmall
        {
            get
            {
                return this.m_repNodeImageSmall;
            }

            set
            {
                this.m_repNodeImageSmall = value;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// Changing the path drops any cached source, so the next SourceCode read loads the new
        /// file.
        /// </summary>
        public string Path
        {
            get
            {
                return m_path;
            }
            set
            {
                m_path = value;
                m_sourceCode = string.Empty;
                this.m_sourceCodeRead = false;
            }
        }

        public string ObjectID
        {
            get
            {
                return m_objectID;
            }
            set
            {
                m_objectID = value;
            }
        }

        /// <summary>
        /// The getter reads the file only on first use. The setter marks the text as read, so an
        /// assigned source is not overwritten by the file.
        /// </summary>
        public string SourceCode
        {
            get 
            {
                if (!this.m_sourceCodeRead)
                    this.fetchSourceCode();
                
                return m_sourceCode; 
            }
            set
            {
                m_sourceCode = value;
                m_sourceCodeRead = true;
            }
        }

        #endregion
        public override string ToString()
        {
            return this.m_name;
        }


        #region IDisposable Members

        /// <summary>
        /// Nulling each field makes a second Dispose a no-op. The loaded flags are not reset, so
        /// LoadImages does not fetch the images again afterward.
        /// </summary>
        public void Dispose()
        {
            if (m_imageLarge != null)
            {
                m_imageLarge.Dispose();
                m_imageLarge = null;
            }

            if (m_imageSmall != null)
            {
                m_imageSmall.Dispose();
                m_imageSmall = null;
            }
        }

        #endregion

    }

    /// <summary>
    /// A bindable list of scripts with lookups by object id and by name. Both lookups compare
    /// case-insensitively, return the first match and return null when nothing matches.
    /// </summary>
    public class ELOScriptCollection : BindingList<ELOScript>
    {
        
        public ELOScript GetByObjectID(string guidObject)
        {
            ELOScript script = null;

            foreach (ELOScript s in this.Items)
            {
                if (string.Compare(s.ObjectID, guidObject, true) == 0)
                {
                    script = s;
                    break;
                }
            }
            return script;
        }

        

        /// <summary>
        /// A string overload next to the inherited integer indexer. scripts["Export"] and
        /// scripts["EXPORT"] find the same entry.
        /// </summary>
        public ELOScript this[string name]
        {
            get
            {
                ELOScript script = null;

                foreach (ELOScript s in this.Items)
                {
                    if (string.Compare(s.Name, name, true) == 0)
                    {
                        script = s;
                        break;
                    }
                }
                return script;
            }
        }
    }

    public class ELOScriptManager : IDisposable
    {
        /// <summary>
        /// An empty value means the CachePath getter falls back to a "Scripts" folder under the
        /// wrapper's cache path.
        /// </summary>
        private string m_cachePath = string.Empty;

        private CultureInfo m_cinfo = null;
        /// <summary>
        /// Used only by the older-server branch of RefreshCacheInternal to decide which downloaded
        /// files are scripts. Entries need the leading dot.
        /// </summary>
        private string[] m_extensions = new string[] { ".vbs", ".js" };
        private IELOIXWrapper m_ixWrapper = null;
        /// <summary>
        /// Keys are regular expression patterns and values are their replacement strings. RunScript
        /// applies them to the source before every run.
        /// </summary>
        private Dictionary<string, string> m_runReplacements=new Dictionary<string, string>();
        private ELOScriptCollection m_scripts = new ELOScriptCollection();
        /// <summary>
        /// Null until a refresh completes. A refresh that throws never reaches the assignment, so
        /// the previous value stays.
        /// </summary>
        private DateTime? m_cacheTimestamp = null;

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        public ELOScriptManager(IELOIXWrapper ixWrapper)
        {
            this.m_ixWrapper = ixWrapper;
        }




        protected virtual string OnMatchEvaluate(Match m)
        {
            return string.Empty;
        }


        #region Properties

        /// <summary>
        /// Each read creates the directory if it is missing, so the returned path can always be
        /// written to. A custom value set through the setter is used as given.
        /// </summary>
        public string CachePath
        {
            get
            {
                string path = m_cachePath;

                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(m_ixWrapper.CachePath, "Scripts");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
            set
            {
                m_cachePath = value;
            }
        }

        public CultureInfo CultureInfo
        {
            get
            {
                return m_cinfo;
            }
            set
            {
                m_cinfo = value;
            }
        }



        #endregion


        /// <summary>
        /// GetTempFileName creates an empty .tmp file. That file is deleted and its base name is
        /// reused with a .zip extension in the same temp folder, so "tmpA1B2.tmp" becomes
        /// "tmpA1B2.zip". The caller gets the path and owns the file.
        /// </summary>
        public string CompressToZip()
        {
            string fileName = Path.GetTempFileName();

            if (File.Exists(fileName))
                File.Delete(fileName);

            fileName = Path.Combine(Path.GetDirectoryName(fileName),Path.GetFileNameWithoutExtension(fileName) + ".zip");

            this.CompressToZip(fileName);

            return fileName;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file of that name.
        /// </summary>
        public string CompressToZip(string zipFileName)
        {
            using (FileStream fs = new FileStream(zipFileName, FileMode.Create, FileAccess.Write))
            {
                this.CompressToZip(fs);
            }
            return zipFileName;
        }

        /// <summary>
        /// Each script is stored under its bare file name, with its last write time as the entry
        /// date, and is copied in 16 KB chunks. An error on one script is logged and the loop moves
        /// on to the next. After all scripts, an "md5hashes.xml" entry is written holding the
        /// hashes keyed by file name. The false argument tells the zip stream not to leave
        /// outputStream open, so closing the zip also closes it.
        /// </summary>
        public void CompressToZip(Stream outputStream)
        {
            if(log.IsDebugEnabled)
                log.DebugFormat("ELOScriptManager::CompressToZip() entering");


            using (ZipOutputStream zipOut = new ZipOutputStream(outputStream, false))
            {
                ELOMD5HashStore dHashes = new ELOMD5HashStore();

                foreach (ELOScript script in this.Scripts)
                {
                    string fileName = Path.GetFileName(script.Path);
                    FileInfo fi= new FileInfo(script.Path);

                    try
                    {

                        log.InfoFormat("Zipping script {0} ...", script.Name);

                        // Calculate MD5 for the file
                        ELOMD5Hash h = dHashes.MD5Hashes.Add(fileName, script.GetScriptMD5());
                        log.InfoFormat("MD5 := {0}", h.MD5);


                        ZipEntry entry = zipOut.PutNextEntry(fileName);
                        entry.LastModified = fi.LastWriteTime;

                        using (FileStream fin = new FileStream(script.Path,FileMode.Open,FileAccess.Read))
                        {
                            // Read and put file

                            byte[] buffer = new byte[16384];
                            while (true)
                            {
                                int count = fin.Read(buffer, 0, buffer.Length);
                                if (count == 0)
                                {
                                    break;
                                }

                                zipOut.Write(buffer, 0, count);
                            }
                        }
                        zipOut.Flush();
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Error zipping script file {0}", script.Path);
                        log.ErrorFormat(ex.ToString());
                    }
                }

                zipOut.PutNextEntry("md5hashes.xml");

                using (MemoryStream ms = new MemoryStream())
                {
                    // The hash store is serialized into memory first so that its bytes can be
                    // written as a single entry.
                    dHashes.Save(ms);
                    ms.Position = 0;


                    zipOut.Write(ms.ToArray(), 0, (int)ms.Length);
                    zipOut.Flush();
                }                
                zipOut.Close();
            }


            if (log.IsDebugEnabled)
                log.DebugFormat("ELOScriptManager::CompressToZip() leaving");
        }

        public void ImportFromZip(string fileName)
        {
            this.ImportFromZip(fileName, null);
        }

        /// <summary>
        /// Opens the file read-only and passes the stream and the conflict callback to the stream
        /// overload.
        /// </summary>
        public void ImportFromZip(string fileName, ELOScriptImportConflictCallback conflictCallback)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open,FileAccess.Read))
            {
                this.ImportFromZip(fs,conflictCallback);
            }
        }

        public void ImportFromZip(Stream inputStream, ELOScriptImportConflictCallback conflictCallback)
        {
            using (ZipInputStream zip = new ZipInputStream(inputStream))
            {
                for (ZipEntry en = zip.GetNextEntry(); en != null; en = zip.GetNextEntry())
                {
                }
            }
        }

        #region properties
        public string[] Extensions
        {
            get
            {
                return m_extensions;
            }
            set
            {
                m_extensions = value;
            }
        }

        public IELOIXWrapper IXWrapper
        {
            get
            {
                return m_ixWrapper;
            }
        }

        public Dictionary<string, string> RunReplacements
        {
           get
           {
               return m_runReplacements;
           }
           set
           {
               m_runReplacements = value;
           }
        }

        public ELOScriptCollection Scripts
        {
            get
            {
                return m_scripts;
            }
        }
        #endregion


        #region Methods

        /// <summary>
        /// A refresh that keeps the files already in the cache directory.
        /// </summary>
        public void RefreshCache()
        {
            RefreshCache(false);
        }
        /// <summary>
        /// Any exception from the refresh is logged and swallowed. The script list is cleared
        /// before loading, so a failure partway through leaves a partly filled collection.
        /// </summary>
        public void RefreshCache(bool forceDelete)
        {
            try
            {
                this.RefreshCacheInternal(forceDelete);
            }
            catch (Exception ex)
            {
                if(log.IsErrorEnabled)
                    log.Error("Error refreshing script cache: ", ex);
            }
        }

        protected void RefreshCacheInternal(bool forceDelete)
        {
            if (log.IsDebugEnabled)
                log.DebugFormat("ELOScriptManager::RefreshCache() entering");

            // Start time in milliseconds, used only for the duration written to the log.
            int ticks = System.Environment.TickCount;

            // The version string is split on dots and its first part decides the branch below. A
            // first part that is not an integer throws, and RefreshCache catches that.
            string verIx = m_ixWrapper.GetIXVersion();
            string[] verIxSplit = verIx.Split(".".ToCharArray());
            // Reading CachePath also creates the folder, so the listing cannot fail because the
            // directory is missing.
            string[] files = Directory.GetFiles(CachePath);

            if (forceDelete)
            {
                // delete previously cached files
                foreach (string fileName in files)
                {
                    try
                    {
                        // Clears attributes such as read-only so the delete can succeed. A file
                        // that still cannot be deleted is skipped silently.
                        File.SetAttributes(fileName, FileAttributes.Normal);
                        File.Delete(fileName);
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            m_scripts.Clear();

            if (Convert.ToInt32(verIxSplit[0]) >= 7)
            {
                // Searches the script folder in pages of 100. Document version info is requested
                // so RefreshScript can compare MD5 hashes and build the cached file name with its
                // extension.
                ELOFindOptions opt = new ELOFindOptions();
                opt.ParentID = ELOSpecialFolders.ScriptFolderID;
                opt.FindStep = 100;
                opt.IncludeDocVersion = true;

                ELOFindResult res = m_ixWrapper.FindFirstSords(opt);
                int ct = 0;

                Dictionary<string, ELORepositoryNode> dicSmallImages = new Dictionary<string, ELORepositoryNode>(StringComparer.CurrentCultureIgnoreCase);
                Dictionary<string, ELORepositoryNode> dicLargeImages = new Dictionary<string, ELORepositoryNode>(StringComparer.CurrentCultureIgnoreCase);


                do
                {
                    foreach (ELORepositoryNode rep in res.Nodes)
                    {
                        // A name ending in ".bmp16" does not end in ".bmp", so at most one of the
                        // two flags is true for any node.
                        bool isSmallImage = rep.ShortName.ToLower().EndsWith(".bmp16");
                        bool isLargeImage = rep.ShortName.ToLower().EndsWith(".bmp");

                        // A node counts as a script when its mask is "ELOScripts" in any case and
                        // it is not an image. Image nodes are collected whatever their mask, and
                        // every other node is ignored.
                        if (string.Compare(rep.MaskName, "ELOScripts", true) == 0 && !isSmallImage && !isLargeImage)
                        {
                            if (log.IsInfoEnabled)
                                log.InfoFormat("Loading script " + rep.ShortName + "...");

                            RefreshScript(rep);
                        }
                        else
                        {
                            // images for scripts
                            if (isLargeImage || isSmallImage)
                            {
                                string name = null;
                                Dictionary<string, ELORepositoryNode> dic = null;

                                if (isSmallImage)
                                {
                                    // Strips the extension and lowercases the rest, so
                                    // "Export.bmp16" is stored as "export". When two nodes share a
                                    // name, the first one found is kept.
                                    name = rep.ShortName.Substring(0, rep.ShortName.Length - ".bmp16".Length).ToLower();
                                    dic = dicSmallImages;


                                }
                                else // large image
                                {
                                    name = rep.ShortName.Substring(0, rep.ShortName.Length - ".bmp".Length).ToLower();
                                    dic = dicLargeImages;
                                }

                                if (!dic.ContainsKey(name))
                                    dic.Add(name, rep);
                            }
                        }
                    }

                    // Paging: ct counts the nodes already seen and serves as the start index of
                    // the next request. With a step of 100, the second request starts at 100 and
                    // the third at 200.
                    if (!res.MoreResults)
                        break;

                    ct += res.Nodes.Count;
                    res = m_ixWrapper.FindNextSords(res, ct, opt.FindStep);
                }
                while (true);

                // Images are matched to scripts only after every page has been read, because an
                // image can come before or after its script. The dictionaries ignore case, so a
                // script named "Export" picks up "export".
                foreach (ELOScript scr in this.Scripts)
                {
                    if (dicSmallImages.ContainsKey(scr.Name))
                    {
                        scr.RepNodeImageSmall = dicSmallImages[scr.Name];
                    }

                    if (dicLargeImages.ContainsKey(scr.Name))
                    {
                        scr.RepNodeImageLarge = dicLargeImages[scr.Name];
                    }
                }

                // Closes the search handle of the last page requested.
                m_ixWrapper.FindClose(res);
            }
            else if (m_ixWrapper is ELOIXWrapper)
            {
                ELOIXWrapper emcWrapper = (ELOIXWrapper)m_ixWrapper;
                emcWrapper.DownloadConfigFiles(ConfigFileType.Script, CachePath);
                // Listed again because the earlier listing was taken before this download.
                files = Directory.GetFiles(CachePath);

                foreach (string fileName in files)
                {
                    bool isScriptFile = false;
                    for (int i = 0; i < m_extensions.Length; i++)
                    {
                        // The extension check ignores case, so "RUN.VBS" matches ".vbs".
                        if (fileName.EndsWith(m_extensions[i], true, null))
                        {
                            isScriptFile = true;
                            break;
                        }
                    }

                    if (!isScriptFile)
                        continue;

                    // Scripts in this branch get a name and a path but no object id and no images,
                    // so GetByObjectID never finds them.
                    ELOScript scr = new ELOScript(this);
                    scr.Name = Path.GetFileNameWithoutExtension(fileName);
                    scr.Path = fileName;
                    m_scripts.Add(scr);
                }
            }

            ticks = System.Environment.TickCount - ticks;


            this.m_cacheTimestamp =new DateTime?(DateTime.Now);

            if(log.IsInfoEnabled)
                log.InfoFormat("Script cache refreshed within {0} msecs", ticks);


            if (log.IsDebugEnabled)
                log.DebugFormat("ELOScriptManager::RefreshCache() leaving");
        }




        public DateTime? CacheTimestamp
        {
            get
            {
                return this.m_cacheTimestamp;
            }
        }


        public ELOScript RefreshScript(ELORepositoryNode repNode)
        {
            return this.RefreshScript(repNode, false);
        }

        /// <summary>
        /// Without forceDownload and with version info present, the candidate cached file is the
        /// short name plus the version's extension. For example, "Export" with extension "vbs"
        /// gives "&lt;cache&gt;\Export.vbs". If that file exists and its MD5 equals the server's
        /// hash, compared without case, the download is skipped and that file is used. Errors are
        /// logged and the method returns null.
        /// </summary>
        public ELOScript RefreshScript(ELORepositoryNode repNode,bool forceDownload)
        {
            ELOScript scr = null;
            string path = Path.Combine(this.CachePath, repNode.ShortName);

            try
            {
                bool needDownload = true;

                if (!forceDownload)
                {
                    // avoid downloading if we'll find a cached copy with the same filename and MD5 hash
                    if (repNode.DocVersion != null)
                    {
                        string extension=repNode.DocVersion.Extension;

                        if (!string.IsNullOrEmpty(extension))
                            extension =  "."+extension;

                        string cacheFileName=path +extension;
                        FileInfo fi=new FileInfo(cacheFileName);


                        if (fi.Exists)
                        {
                            if(string.Compare(ELOTools.MD5(fi.FullName),repNode.DocVersion.DocumentMD5,true)==0)
                            {
                                needDownload=false;
                                path=cacheFileName;
                            }
                        }

                    }
                }


                if (needDownload)
                    m_ixWrapper.DownloadDocument(repNode.GUID, ref path);

                // An existing entry with the same object id is updated in place. Otherwise a new
                // entry is added to the collection.
                ELOScript dataBean = m_scripts.GetByObjectID(repNode.GUID);


                if (dataBean == null)
                {
                    dataBean = new ELOScript(this);
                    m_scripts.Add(dataBean);
                }


                dataBean.Name = repNode.ShortName;
                dataBean.ObjectID = repNode.GUID;
                // Assigning Path drops any previously read source, so the next run picks up the
                // file just downloaded.
                dataBean.Path = path;

                scr = dataBean;


            }
            catch (Exception ex)
            {
                #region logging

                if (log.IsErrorEnabled)
                {
                    log.ErrorFormat("Error downloading script {0} / {1}", repNode.ShortName, repNode.ID);
                    log.ErrorFormat(ex.ToString());
                }

                #endregion
            }

            return scr;
        }

        public void RunScript(string scriptName)
        {
            RunScript(scriptName, IntPtr.Zero);
        }

        public void RunScript(string scriptName, IntPtr hWnd)
        {
            RunScript(scriptName, hWnd, null);
        }

        /// <summary>
        /// The name lookup ignores case. An unknown name throws instead of doing nothing.
        /// </summary>
        public void RunScript(string scriptName, IntPtr hWnd, object hostObject)
        {
            ELOScript scr = Scripts[scriptName];

            if (scr == null)
                throw new Exception(string.Format("Script {0} not present", scriptName));

            RunScript(scr, hWnd, hostObject);
        }

        public void RunScript(ELOScript script)
        {
            RunScript(script, IntPtr.Zero);
        }

        public void RunScript(ELOScript script, IntPtr hWnd)
        {
            RunScript(script, hWnd, null);
        }

        /// <summary>
        /// A new script host is created for every run. The manager's culture is applied only when
        /// one is set. Each replacement key is compiled as a regex and applied in the dictionary's
        /// enumeration order, and each one works on the output of the previous one. Values follow
        /// Regex.Replace substitution rules, so "$1" inserts the first captured group.
        /// </summary>
        public void RunScript(ELOScript script, IntPtr hWnd, object hostObject)
        {            
            WSHScript wsh = new WSHScript();
            wsh.HWnd = hWnd;
            wsh.HostObject = hostObject;

            if(this.m_cinfo!=null)
                wsh.CultureInfo = this.m_cinfo;


            string sourceCode = script.SourceCode;

            if (m_runReplacements.Count > 0)
            {
                foreach (string key in m_runReplacements.Keys)
                {
                    Regex r= new Regex(key);
                    sourceCode = r.Replace(sourceCode,m_runReplacements[key]);
                }

            }
            wsh.SourceText = sourceCode;
            wsh.Run();
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases every script's bitmaps. The scripts remain in the collection.
        /// </summary>
        public void Dispose()
        {
            foreach (ELOScript script in Scripts)
            {
                script.Dispose();
            }
        }

        #endregion
    }

    
}
