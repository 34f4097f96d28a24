/*
 * ELOIXWrapper: documents, versions, attachments, downloads and configuration files.
 * Content is checked in in three steps: checkinDocBegin hands out an upload URL, Upload posts the
 * file there, and checkinDocEnd takes the upload's answer and makes the new version current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EloixClient.IndexServer;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        /// <summary>
        /// Stores a new document under ParentGuid with the short name, memo, dates, keywording form and
        /// index values of the parameters; returns its GUID. BuildCheckSum puts the file's MD5 into MD5CheckSum.
        /// </summary>
        public override string StoreDocument(ELOStoreDocumentParameters parameters)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::StoreDocument({0}, {1}) entering", parameters.DocFileName, parameters.ParentGuid);
            try
            {
                // The IndexServer getter logs in first when there is no session outside
                // background-login mode, and the lock serializes calls on the interface that
                // m_eloix then holds. If the getter returns null, lock throws
                // ArgumentNullException, which the catch below logs and rethrows.
                lock (IndexServer)
                {
                    // A null or empty form name falls back to the mask id "0".
                    string maskId = string.IsNullOrEmpty(parameters.KeywordingFormName) ? "0" : parameters.KeywordingFormName;
                    EditInfo editInfo = m_eloix.createDoc(parameters.ParentGuid, maskId, null, EditInfoC.mbSordDoc);
                    Sord sord = editInfo.sord;
                    sord.name = parameters.ShortName;
                    sord.desc = parameters.MemoText;
                    sord.IDateIso = ELOTools.GetISODate(parameters.InsertDate);
                    sord.XDateIso = ELOTools.GetISODate(parameters.ExternalDate);
                    // The ACL is only replaced when given; otherwise the sord keeps the ACL that
                    // createDoc filled in.
                    if (!string.IsNullOrEmpty(parameters.AclItems))
                        sord.acl = parameters.AclItems;
                    // A null name list counts as no index values.
                    string[] names = parameters.KeywordingFormIndexes ?? new string[0];
                    // Collects each requested name that has no case-insensitive match among the
                    // sord's index fields; with null objKeys every name is missing. Example: names
                    // {"Invoice", "Date"} against fields {"INVOICE"} gives {"Date"} and the
                    // message "Missing index names: Date".
                    string[] missing = names.Where(n => sord.objKeys == null || !sord.objKeys.Any(k => string.Compare(k.name, n, true) == 0)).ToArray();
                    // The check runs before any value is assigned and before any content is
                    // uploaded.
                    if (missing.Length > 0)
                        throw new Exception("Missing index names: " + string.Join(";", missing));
                    // KeywordingFormValues is read in parallel with the names, so it needs at
                    // least as many entries. First cannot fail here because every name was matched
                    // above; when two fields match one name, only the first gets the value.
                    for (int i = 0; i < names.Length; i++)
                        sord.objKeys.First(k => string.Compare(k.name, names[i], true) == 0).data = ConvertToMultiValueArray(parameters.KeywordingFormValues[i]);

                    // The hash object is passed on to the upload only when a checksum was asked
                    // for; otherwise MD5CheckSum is left untouched.
                    ELOMD5Hash md5Hash = parameters.BuildCheckSum ? new ELOMD5Hash() : null;
                    // Path.GetExtension keeps the dot, so "report.pdf" gives ".pdf"; AltFileName,
                    // when not null, wins over DocFileName.
                    DocVersion docVersion = new DocVersion { ext = Path.GetExtension(parameters.AltFileName ?? parameters.DocFileName), comment = parameters.VersionComment, version = parameters.VersionNumber };
                    // LockC.NO is handed to checkinDocEnd, since a new document is not checked
                    // out.
                    checkinVersion(editInfo, docVersion, parameters.DocFileName, parameters.DocFileStream, parameters.TransferStatus, md5Hash, LockC.NO);
                    if (md5Hash != null)
                        parameters.MD5CheckSum = md5Hash.MD5;
                    // Calls the poller's SetOmitFlag after a successful write; without a poller
                    // this does nothing.
                    setIxOmitFlag();
                    if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::StoreDocument() leaving");
                    return sord.guid;
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::StoreDocument() error occured: ", exc);
                // Asks the poller to reconnect when one runs and the session is no longer alive;
                // throw then rethrows the original exception with its stack.
                checkException(exc);
                throw;
            }
        }

        /// <summary>Adds the file as a new current version of the document ObjectID; returns the version id.</summary>
        public override string StoreDocumentVersion(ELOStoreDocumentOptions options, ELOTransferStatus transferStatus)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::StoreDocumentVersion({0}, {1}) entering", options.ObjectID, options.FileName);
            try
            {
                lock (IndexServer)
                {
                    // The document is checked out with LockC.YES, and LockC.YES is also what
                    // checkinVersion passes to checkinDocEnd.
                    EditInfo editInfo = m_eloix.checkoutDoc(options.ObjectID, null, EditInfoC.mbSordDoc, LockC.YES);
                    // Create and update dates may be null; the nullable ISO conversion is used for
                    // them.
                    DocVersion docVersion = new DocVersion
                    {
                        ext = Path.GetExtension(options.FileName), comment = options.Comment, version = options.Version,
                        createDateIso = ELOTools.GetISODateNullable(options.CreateDate), updateDateIso = ELOTools.GetISODateNullable(options.UpdateDate)
                    };
                    Document document = checkinVersion(editInfo, docVersion, options.FileName, options.FileStream, transferStatus, null, LockC.YES);
                    setIxOmitFlag();
                    // docs[0] is the version that checkinDocEnd returned, so its id is the id of
                    // the stored version.
                    return document.docs[0].id.ToString();
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::StoreDocumentVersion() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        /// <summary>Adds the stream as the (new current) attachment of the document targetId.</summary>
        public override void AddAttachment(string targetId, string fileName, Stream inputStream, string comment, string version)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::AddAttachment({0}, {1}) entering", targetId, fileName);
            try
            {
                lock (IndexServer)
                {
                    // mbSordDocAtt makes the checkout include the attachment part of the document.
                    EditInfo editInfo = m_eloix.checkoutDoc(targetId, null, EditInfoC.mbSordDocAtt, LockC.YES);
                    editInfo.document.atts = new DocVersion[] { new DocVersion { ext = Path.GetExtension(fileName), comment = comment, version = version } };
                    // Emptying docs makes checkinDocBegin hand out an upload URL for the
                    // attachment only, so no new document version is created.
                    editInfo.document.docs = new DocVersion[0];
                    Document document = m_eloix.checkinDocBegin(editInfo.document);
                    // The upload's answer is stored in the attachment entry, where checkinDocEnd
                    // takes it to make the attachment current.
                    document.atts[0].uploadResult = Upload(document.atts[0].url, fileName, inputStream);
                    m_eloix.checkinDocEnd(editInfo.sord, EditInfoC.mbSordDocAtt.sordZ, document, LockC.YES);
                    setIxOmitFlag();
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::AddAttachment() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        /// <summary>The full text of the document version docId (null: the current one); einfo, when null, is checked out and given back.</summary>
        public override string GetFulltextContent(string guid, string docId, ref EditInfo einfo)
        {
            try
            {
                // Passing back a checked-out einfo lets repeated calls skip the checkout; then
                // guid and docId are only used in the error message of firstVersion.
                if (einfo == null)
                {
                    lock (IndexServer)
                    {
                        // Checked out without a lock; a null docId gives the current version.
                        einfo = m_eloix.checkoutDoc(guid, docId, EditInfoC.mbSordDoc, LockC.NO);
                    }
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    DownloadFile(firstVersion(einfo, guid).fulltextUrl, ms);
                    // The full text is always decoded as UTF-8.
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::GetFulltextContent() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        public void DownloadDocument(string objectId, Stream stream, ref string extension)
        {
            // Uses a fresh ELOTransferStatus, so the caller gets no progress.
            DownloadDocument(objectId, stream, ref extension, new ELOTransferStatus());
        }

        /// <summary>Writes the current version of the document into the stream and gives its extension (without dot).</summary>
        public void DownloadDocument(string objectId, Stream stream, ref string extension, ELOTransferStatus transferStatus)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::DownloadDocument({0}) entering", objectId);
            try
            {
                DocVersion docVersion = currentVersion(objectId);
                // Because extension is a ref parameter, the caller already holds the value when
                // the download fails afterwards.
                extension = docVersion.ext;
                DownloadFile(docVersion.url, stream, transferStatus);
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::DownloadDocument() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        public string DownloadDocumentAsString(string objectId, Encoding encoding)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                string extension = null;
                DownloadDocument(objectId, ms, ref extension);
                // Without rewinding, the reader would start at the end of the written data and
                // return an empty string.
                ms.Position = 0;
                // This StreamReader constructor still detects a byte order mark, which then
                // overrides the given encoding.
                using (StreamReader reader = new StreamReader(ms, encoding))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public void DownloadFile(string url, Stream stream)
        {
            DownloadFile(url, stream, new ELOTransferStatus());
        }

        /// <summary>Writes the configuration files of the type whose names match filter into dirName; returns their count.</summary>
        public override int DownloadConfigFiles(ConfigFileType fileType, string dirName, string filter)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::DownloadConfigFiles({0}, {1}, {2}) entering", fileType, dirName, filter);
            try
            {
                ConfigFile[] files;
                lock (IndexServer)
                {
                    // The pattern is the lower-case folder name, a slash and the filter;
                    // ConfigFileType.Script with "init.js" gives "script/init.js".
                    files = m_eloix.checkoutConfigFiles(new string[] { castConfigFileType(fileType) + "/" + filter }, ConfigFileC.mbAll, LockC.NO);
                }
                // Creates the directory even when no file matches; an existing directory is kept.
                Directory.CreateDirectory(dirName);
                foreach (ConfigFile cf in files)
                {
                    string path = Path.Combine(dirName, cf.name);
                    // An existing file of the same name is overwritten.
                    File.WriteAllBytes(path, cf.fileData.data);
                    // When the server gives no modification time, the file keeps the time of the
                    // write.
                    if (!string.IsNullOrEmpty(cf.lastModifiedISO))
                        File.SetLastWriteTime(path, ELOTools.ConvertISODate(cf.lastModifiedISO));
                }
                // The count is the number of files the server returned, all of which were written
                // above.
                return files.Length;
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::DownloadConfigFiles() error occured: ", exc);
                checkException(exc);
                throw;
            }
        }

        /// <summary>The server folder of a kind of configuration file.</summary>
        private static string castConfigFileType(ConfigFileType fileType)
        {
            // For example ConfigFileType.Script gives "script".
            return fileType.ToString().ToLowerInvariant();
        }

        private static byte[] readAllBytes(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>Uploads one new version of editInfo's document and checks it in; returns the stored document.</summary>
        private Document checkinVersion(EditInfo editInfo, DocVersion docVersion, string fileName, Stream stream, ELOTransferStatus transferStatus, ELOMD5Hash md5Hash, LockZ lockZ)
        {
            // Only the one new version is sent; any versions that came with the checkout are left
            // out of the check-in.
            editInfo.document.docs = new DocVersion[] { docVersion };
            // checkinDocBegin returns the document with an upload URL in each version entry.
            Document document = m_eloix.checkinDocBegin(editInfo.document);
            // The upload's answer has to sit in the version entry, since checkinDocEnd reads it
            // from there.
            document.docs[0].uploadResult = Upload(document.docs[0].url, fileName, stream, transferStatus, md5Hash);
            // document is replaced by checkinDocEnd's result, so docs[0] below is the stored
            // version that StoreDocumentVersion reports.
            document = m_eloix.checkinDocEnd(editInfo.sord, EditInfoC.mbSordDoc.sordZ, document, lockZ);
            // Kept as the last checked-in version of this wrapper; each check-in overwrites it.
            m_lastDocVersion = new ELODocVersion(document.docs[0]);
            return document;
        }

        private DocVersion currentVersion(string objectId)
        {
            EditInfo editInfo;
            // The checkout uses LockC.NO, so reading the current version does not lock the
            // document.
            lock (IndexServer)
            {
                editInfo = m_eloix.checkoutDoc(objectId, null, EditInfoC.mbSordDoc, LockC.NO);
            }
            return firstVersion(editInfo, objectId);
        }

        private static DocVersion firstVersion(EditInfo editInfo, string objectId)
        {
            // A null document, null docs or empty docs all end in the same exception naming
            // objectId.
            if (editInfo.document == null || editInfo.document.docs == null || editInfo.document.docs.Length == 0)
                throw new Exception("Object " + objectId + " has no document version");
            // The first entry is taken as the version; later entries are ignored.
            return editInfo.document.docs[0];
        }
    }
}
