/*
 * Abstract base for the index server wrapper. It holds the active user's state and offers
 * convenience overloads that fill in default arguments and forward to abstract members a subclass
 * implements. It also does some work itself: building archive link text, downloading files over
 * HTTP into a file or stream in chunks while updating an ELOTransferStatus, and exporting a
 * keyword group as CSV. UserProfile is loaded lazily from the active user id on first read and
 * cached afterwards. Download errors reach the caller, while CSV export only logs them.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Web;
using System.Net;
using System.Text;
using System.Reflection;
using Microsoft.Win32;

using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public abstract class ELOIXWrapperBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Public delcarations and properties

        /// <summary>
        /// The cached profile, which stays null until UserProfile is first read or assigned.
        /// </summary>
        protected ELOUserProfile m_userProfile = null;
        /// <summary>
        /// Stays -1 until a subclass sets the active user.
        /// </summary>
        protected int m_activeUserId = -1;
        protected string m_activeUserName = null;

        public string ActiveUserName { get { return m_activeUserName; } }

        protected bool m_includeDeleted = false;
        public bool IncludeDeleted
        {
            get { return m_includeDeleted; }
            set { m_includeDeleted = value; }
        }

        /// <summary>
        /// Only subclasses can set this value, through the protected field.
        /// </summary>
        protected ELODocVersion m_lastDocVersion = null;
        public ELODocVersion LastDocVersion
        {
            get { return m_lastDocVersion; }
        }

        public ELOUserProfile UserProfile
        {
            get
            {
                // Loads the profile once, passing the active user id as text; with no user set,
                // that text is "-1". Assigning null through the setter makes the next read load it
                // again.
                if (m_userProfile == null)
                {
                    m_userProfile = ReadUserProfile(m_activeUserId.ToString());
                }
                return m_userProfile;
            }
            set { m_userProfile = value; }
        }
        #endregion

        #region Protected constructor (used by subclasses)
        protected ELOIXWrapperBase()
        {
        }
        #endregion

        #region AddAttachment
        public void AddAttachment(string targetId, string fileName)
        {
            AddAttachment(targetId, fileName, string.Empty, string.Empty);
        }

        public void AddAttachment(string targetId, string fileName, string comment, string version)
        {
            // Opens the file read-only with FileShare.Read. The using block closes it when the
            // stream overload returns, even if that overload throws.
            using (FileStream inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                AddAttachment(targetId, fileName, inputStream, comment, version);
            }
        }

        public void AddAttachment(string targetId, string fileName, Stream inputStream)
        {
            AddAttachment(targetId, fileName, inputStream, string.Empty, string.Empty);
        }

        public abstract void AddAttachment(string targetId, string fileName, Stream inputStream, string comment, string version);
        #endregion

        #region CreateECDLink
        public string CreateECDLink(ELORepositoryNode repNode)
        {
            return CreateECDLink(repNode.GUID, repNode.ID);
        }

        /// <summary>
        /// Builds the link as text lines, each a one-letter tag followed by a value and ending with
        /// Environment.NewLine. A null or empty arcName falls back to GetArcName, so for an archive
        /// named "Main" the second line reads "AMain".
        /// </summary>
        public string CreateECDLink(string guid, int id, string arcName = null)
        {
            if (string.IsNullOrEmpty(arcName))
                arcName = GetArcName();

            StringBuilder ecd = new StringBuilder();
            ecd.AppendLine("EP");
            ecd.AppendLine(string.Format("A{0}", arcName));
            ecd.AppendLine(string.Format("G{0}", guid));
            ecd.AppendLine(string.Format("I{0}", id));
            ecd.AppendLine("WTOP");
            ecd.AppendLine("T");
            return ecd.ToString();
        }
        #endregion

        #region CreateRepositoryPath
        public string CreateRepositoryPath(string arcPath, string delimiter)
        {
            return CreateRepositoryPath(arcPath, delimiter, null, null);
        }

        public string CreateRepositoryPath(string arcPath, string delimiter, string sortOrder)
        {
            return CreateRepositoryPath(arcPath, delimiter, sortOrder, null);
        }

        public string CreateRepositoryPath(string arcPath, string delimiter, string sortOrder, string arcIndex)
        {
            return CreateRepositoryPath(arcPath, delimiter, sortOrder, arcIndex, null);
        }

        /// <summary>
        /// Works like LookupRepositoryPath with create set to true and folderCheck always true.
        /// </summary>
        public string CreateRepositoryPath(string arcPath, string delimiter, string sortOrder, string arcIndex, string startParent)
        {
            return LookupRepositoryPath(arcPath, delimiter, true, sortOrder, arcIndex, startParent);
        }
        #endregion

        #region DeleteNote
        /// <summary>
        /// Forwards a single-element array to the abstract batch delete.
        /// </summary>
        public void DeleteNote(string noteId)
        {
            DeleteNotes(new string[] { noteId });
        }

        public abstract void DeleteNotes(string[] noteIds);
        #endregion

        #region DownloadConfigFiles
        /// <summary>
        /// Downloads the configuration files filtered by * to the specified directory
        /// </summary>
        public int DownloadConfigFiles(ConfigFileType fileType, string dirName)
        {
            return DownloadConfigFiles(fileType, dirName, "*");
        }

        public abstract int DownloadConfigFiles(ConfigFileType fileType, string dirName, string filter);
        #endregion

        #region DownloadFile
        /// <summary>
        /// FileMode.Create truncates any existing file, and FileShare.None keeps other handles from
        /// opening it during the download. If the download fails or is cancelled, the partly
        /// written file remains.
        /// </summary>
        private void downloadFile(string downloadURL, string fileName, ELOTransferStatus transferStatus)
        {
            // Create new file
            using (FileStream docStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                downloadFile(downloadURL, docStream, transferStatus);
                docStream.Flush();
                docStream.Close();
            }
        }


        /// <summary>
        /// downloads the file
        /// </summary>
        /// <param name="downloadURL">URL to download from</param>
        /// <param name="docStream">target stream</param>
        /// <param name="transferStatus">contains transfer status information</param>
        public void DownloadFile(string downloadURL, Stream docStream, ELOTransferStatus transferStatus)
        {
            downloadFile(downloadURL, docStream, transferStatus);
        }

        /// <summary>
        /// Reads the response in 4096-byte chunks, writes each chunk to docStream and adds its byte
        /// count to transferStatus. TotalBytes comes from ContentLength, which is -1 when the
        /// server sends no length, so progress calculations must allow for that.
        /// </summary>
        private void downloadFile(string downloadURL, Stream docStream, ELOTransferStatus transferStatus)
        {
            HttpWebResponse httpWebResp = null;
            Stream respStream = null;
            try
            {
                HttpWebRequest httpWebReq = (HttpWebRequest)WebRequest.Create(downloadURL);
                httpWebReq.Method = "GET";
                // A value of -1 means no timeout, so GetResponse waits for as long as the server
                // takes.
                httpWebReq.Timeout = -1;

                httpWebResp = (HttpWebResponse)httpWebReq.GetResponse();

                respStream = httpWebResp.GetResponseStream();

                // Download document
                int tickCount = Environment.TickCount;
                transferStatus.BytesTransferred = 0;
                transferStatus.TotalBytes = httpWebResp.ContentLength;

                while (true)
                {
                    byte[] buffer = new byte[0x1000];
                    int bytes = respStream.Read(buffer, 0, buffer.Length);
                    transferStatus.BytesTransferred += bytes;
                    // Read returns 0 only at the end of the response, which ends the loop; adding
                    // that 0 first leaves the count unchanged.
                    if (bytes <= 0) break;
                    docStream.Write(buffer, 0, bytes);

                    // Cancel is checked after each chunk is written, so up to one chunk arrives in
                    // docStream after the request and before the exception is thrown.
                    if (transferStatus.Cancel)
                        throw new Exception("Transfer was cancelled by transferStatus.Cancel flag");
                }
                GC.Collect();
                tickCount = Environment.TickCount - tickCount;
                respStream.Close();
                httpWebResp.Close();
                httpWebResp = null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Closes the response and its stream if the try block ended before it could close
                // them.
                if (respStream != null) { respStream.Close(); respStream = null; }
                if (httpWebResp != null) { httpWebResp.Close(); httpWebResp = null; }
            }
        }
        #endregion

        #region ExportKeywordsCSV
        public void ExportKeywordsCSV(string groupName, string fileName)
        {
            // The default separator is a semicolon.
            ExportKeywordsCSV(groupName, fileName, ";");
        }

        /// <summary>
        /// Exports the structure of a keyword group to a CSV file suitable to import into MS Excel.
        /// </summary>
        /// <param name="groupName">The keyword group to export</param>
        /// <param name="fileName">The name of the file to export to.</param>
        /// <param name="separator">The CSV separator to use.</param>
        public void ExportKeywordsCSV(string groupName, string fileName, string separator)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ExportKeywordsCSV() entering");
            try
            {
                // Reads the keyword tree without the cache, flattens it into a DataTable and
                // writes that as CSV. Any failure is only logged, and the method returns normally.
                ELOKeyword kw = GetKeyword(groupName);
                DataTable dt = kw.FlattenKeywords();
                dt.ExportDataTableCSV(fileName, separator);
            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled) log.Error("ExportKeywordsCSV error occured: ", ex);
            }
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ExportKeywordsCSV() leaving");
        }
        #endregion

        #region GetArcPath
        public string GetArcPath(string guidObject, string delimiter)
        {
            // By default the object itself is left out of the returned path.
            return GetArcPath(guidObject, delimiter, false);
        }

        public abstract string GetArcPath(string guidObject, string delimiter, bool includeLast);
        #endregion

        #region GetArcName
        public abstract string GetArcName();
        #endregion

        #region GetFulltextContent
        public string GetFulltextContent(string guid, string docId)
        {
            // The EditInfo that the abstract overload fills in is discarded here.
            EditInfo einfo = null;
            return GetFulltextContent(guid, docId, ref einfo);
        }

        public abstract string GetFulltextContent(string guid, string docId, ref EditInfo einfo);
        #endregion

        #region GetKeyword
        public ELOKeyword GetKeyword(string groupName)
        {
            // By default the keyword cache is bypassed.
            return GetKeyword(groupName, false);
        }

        public abstract ELOKeyword GetKeyword(string groupName, bool useCache);
        #endregion

        #region GetKeywordingFormNames

        public Hashtable GetKeywordingFormNames()
        {
            // By default the list includes document and structure forms and leaves out search
            // forms.
            return GetKeywordingFormNames(true, true);
        }

        public Hashtable GetKeywordingFormNames(bool documentForms, bool structureForms)
        {
            return GetKeywordingFormNames(documentForms, structureForms, false);
        }

        public abstract Hashtable GetKeywordingFormNames(bool documentForms, bool structureForms, bool searchForms);

        #endregion

        #region GetGroupMembers

        public ELOUserInfo[] GetGroupMembers(string groupName)
        {
            // Wraps the single group in an array and does not descend into nested groups.
            return GetGroupMembers(new string[] { groupName }, false);
        }

        public ELOUserInfo[] GetGroupMembers(string groupName, bool recursive)
        {
            return GetGroupMembers(new string[] { groupName }, recursive);
        }

        public abstract ELOUserInfo[] GetGroupMembers(string[] groupNames, bool recursive);
        #endregion

        #region LookupRepositoryPath
        public string LookupRepositoryPath(string arcPath, string delimiter)
        {
            // Only looks the path up without creating anything; sortOrder, arcIndex and
            // startParent stay null.
            return LookupRepositoryPath(arcPath, delimiter, false, null);
        }

        public string LookupRepositoryPath(string arcPath, string delimiter, bool create, string sortOrder)
        {
            return LookupRepositoryPath(arcPath, delimiter, create, sortOrder, null, null);
        }

        public string LookupRepositoryPath(string arcPath, string delimiter, bool create, string sortOrder, string arcIndex, string startParent)
        {
            return LookupRepositoryPath(arcPath, delimiter, create, sortOrder, arcIndex, startParent, true);
        }

        public abstract string LookupRepositoryPath(string arcPath, string delimiter, bool create, string sortOrder, string arcIndex, string startParent, bool folderCheck);
        #endregion

        #region MoveObject
        public void MoveObject(string guidObject, string guidParent)
        {
            // Passes -1 as the manual sort index.
            MoveObject(guidObject, guidParent, -1);
        }

        public abstract void MoveObject(string guidObject, string guidParent, int manSortIndex);
        #endregion

        #region StoreDocument

        public string StoreDocument(string docFileName, string sigFileName, string shortName, string memoText, DateTime insertDate, DateTime externalDate, string keywordingFormName, string[] keywordingFormIndexes, string[] keywordingFormValues, string parentGuid, string aclItems)
        {
            // Uses a fresh ELOTransferStatus, so callers of this overload cannot observe the
            // transfer or cancel it.
            return StoreDocument(docFileName, sigFileName, shortName, memoText, insertDate, externalDate, keywordingFormName, keywordingFormIndexes, keywordingFormValues, parentGuid, aclItems, new ELOTransferStatus());
        }

        public string StoreDocument(string docFileName, string sigFileName, string shortName, string memoText, DateTime insertDate, DateTime externalDate, string keywordingFormName, string[] keywordingFormIndexes, string[] keywordingFormValues, string parentGuid, string aclItems, ELOTransferStatus transferStatus)
        {
            // Packs all arguments into one ELOStoreDocumentParameters for the abstract overload.
            return StoreDocument(new ELOStoreDocumentParameters(
                docFileName, sigFileName, shortName, memoText, insertDate, externalDate, keywordingFormName, keywordingFormIndexes, keywordingFormValues, parentGuid, aclItems, transferStatus
            ));
        }

        public abstract string StoreDocument(ELOStoreDocumentParameters parameters);
        #endregion

        #region StoreDocumentVersion

        public string StoreDocumentVersion(string guidObject, string docFileName, string sigFileName)
        {
            // Uses a fresh status object, so progress and Cancel are out of the caller's reach.
            return StoreDocumentVersion(guidObject, docFileName, sigFileName, new ELOTransferStatus());
        }

        public string StoreDocumentVersion(string guidObject, string docFileName, string sigFileName, ELOTransferStatus transferStatus)
        {
            // Sets only the file name, the target object and the signature file; every other
            // option keeps its default.
            ELOStoreDocumentOptions options = new ELOStoreDocumentOptions();
            options.FileName = docFileName;
            options.ObjectID = guidObject;
            options.SigFileName = sigFileName;

            return StoreDocumentVersion(options, transferStatus);
        }

        public abstract string StoreDocumentVersion(ELOStoreDocumentOptions options, ELOTransferStatus transferStatus);
        #endregion

        #region ReadUserProfile

        public abstract ELOUserProfile ReadUserProfile(string userId);

        #endregion

    }
}
