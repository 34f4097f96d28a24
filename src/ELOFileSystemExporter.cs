/*
 * Moves documents between the ELO indexserver and local storage in both directions. For export, a
 * Prepare method builds an options object that holds the root IDs, the target and two delegates: a
 * per-item Handler (HandleFSExport or HandleZipExport) and the ExportFunction that drives the run.
 * Export resets the result and calls that function, which walks each root through ExportInternal
 * and hands every document to the Handler under a relative '/'-separated name, then writes the
 * additional files and metadata. For ZIP export, the open ZipOutputStream reaches the handler
 * through options.StateObject. Import walks a folder tree or a ZIP archive, creates repository
 * folders and passes each file stream to HandleImport, which updates an existing document or
 * creates a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using EloixClient.IndexServer;

using Ionic.Zip;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System.Data;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// This class implements the operations for importing or exporting 
    /// objects from or to the ELO indexserver
    /// </summary>
    public class ELOFileSystemExporter
    {
        /// <summary>
        /// Logger named after the declaring type; used by ExportToZip for debug tracing and by
        /// ExportToZip and ExportInternal for error reporting.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Every import and export path depends on this wrapper for the indexserver connection,
        /// downloads, uploads, the mask cache and repository path creation; the constructor sets
        /// it.
        /// </summary>
        private ELOIXWrapper m_ixWrapper = null;

        /// <summary>
        /// Replaced by a new instance on each Export call, and ExportInternal adds failed objects
        /// to it; the initial instance keeps Result non-null before the first export.
        /// </summary>
        private ELOFileSystemExporterResult m_result = new ELOFileSystemExporterResult();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ixWrapper">Parent ELOIXWrapper object</param>
        public ELOFileSystemExporter(ELOIXWrapper ixWrapper)
        {
            m_ixWrapper = ixWrapper;
        }

        /// <summary>
        /// The result of the last export operation
        /// </summary>
        public ELOFileSystemExporterResult Result
        {
            get { return m_result; }
        }

        #region "Export operation"

        /// <summary>
        /// Handler for exporting to a ZIP file
        /// </summary>
        /// <param name="item">Sord object to export</param>
        /// <param name="fileName">The resulting file name</param>
        /// <param name="options">The export options</param>
        protected void HandleZipExport(object item, string fileName,
                                       ELOFileSystemExportOptions options, ref string ext)
        {
            // ExportToZip stores the open archive stream in StateObject before walking the
            // objects, so this handler only works during that call; any other state object makes
            // the cast throw.
            ZipOutputStream outStream = (ZipOutputStream)options.StateObject;

            // Each call opens a new archive entry, and the writes below go into it; forward
            // slashes in fileName keep the folder structure inside the ZIP.
            ZipEntry entry = outStream.PutNextEntry(fileName);

            if (item is Sord)
            {
                Sord sord = (Sord)item;

                // Order matters: the update date is set first, and if a creation date exists it
                // overwrites LastModified, so an entry with both dates ends with LastModified
                // equal to the creation date.
                if (!String.IsNullOrEmpty(sord.docVersion.updateDateIso))
                {
                    // A date that fails to convert is ignored, so a bad timestamp never stops the
                    // entry from being written.
                    try
                    {
                        entry.LastModified = ELOTools.ConvertISODate(sord.docVersion.updateDateIso);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (!String.IsNullOrEmpty(sord.docVersion.createDateIso))
                {
                    try
                    {
                        entry.CreationTime = ELOTools.ConvertISODate(sord.docVersion.createDateIso);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        entry.LastModified = ELOTools.ConvertISODate(sord.docVersion.createDateIso);
                    }
                    catch (Exception)
                    {
                    }
                }

                // The document content is streamed straight into the current entry; ext is passed
                // by reference so the download can change it.
                m_ixWrapper.DownloadDocument(sord.guid, outStream, ref ext, new ELOTransferStatus());
            }
            else
            {
                // String items are local file paths that ExportAdditionalFiles passes in; their
                // bytes are copied into the current entry in 16 KB chunks.
                if (item is String)
                {
                    byte[] buffer = new byte[16 * 1024];
                    using (FileStream stream = new FileStream((String)item, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        int readBytes;
                        // Read returns 0 at the end of the file, which ends the copy loop.
                        while ((readBytes = stream.Read(buffer, 0, buffer.Length)) > 0)
                            outStream.Write(buffer, 0, readBytes);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up a child of parentId by its name through the FSPATH path syntax; any exception,
        /// including a missing object, yields null, which HandleImport treats as "create a new
        /// document".
        /// </summary>
        protected Sord FindSingleEntryByName(String name, String parentId, bool document)
        {
            Sord foundSord = null;
            try
            {
                // For example, parentId "123" and name "a.txt" give the path "FSPATH[123]:/a.txt".
                string path = "FSPATH[" + parentId + "]:/" + name;
                foundSord = m_ixWrapper.IndexServer.checkoutSord(path, EditInfoC.mbSordDoc.sordZ, LockC.NO);
            }
            catch (System.Exception)
            {
            }
            return foundSord;
        }

        /// <summary>
        /// A search-based lookup that lists the direct children of parentId with an exact name
        /// match and the requested type, reading results in pages of 10.
        /// </summary>
        protected Sord FindSingleEntryByNameOld(String name, String parentId, bool document)
        {
            FindChildren fc = new FindChildren();
            FindByIndex fi = new FindByIndex();
            FindByType ft = new FindByType();
            Sord foundSord = null;

            fc.parentId = parentId;
            fc.endLevel = 0;

            // HandleImport stores document names without their extension, so the search strips it,
            // and the extension is compared on its own below.
            fi.name = document ? Path.GetFileNameWithoutExtension(name) : name;
            fi.exactName = true;

            ft.typeDocuments = document;
            ft.typeStructures = !document;

            FindInfo fndinf = new FindInfo { findChildren = fc, findByIndex = fi, findByType = ft };

            FindResult fres = m_ixWrapper.IndexServer.findFirstSords(fndinf, 10, EditInfoC.mbSordDoc.sordZ);
            int idx = 0;

            while (true)
            {
                if (fres.sords != null && fres.sords.Length > 0)
                {
                    foreach (Sord sord in fres.sords)
                    {
                        if (document && sord.docVersion != null)
                        {
                            String pathExtension = Path.GetExtension(name);
                            String sordExtension = sord.docVersion.ext;
                            // The stored extension may lack the dot, while Path.GetExtension
                            // includes it; the case-insensitive comparison makes "PDF" match
                            // ".pdf" once the dot is added.
                            if (!sordExtension.StartsWith(".")) sordExtension = "." + sordExtension;
                            if (string.Compare(sordExtension, pathExtension, true) == 0)
                            {
                                foundSord = sord;
                                break;
                            }
                        }
                    }
                    // idx counts the results read so far and serves as the start index for the
                    // next page.
                    idx += fres.sords.Length;
                }

                if (foundSord != null) break;

                if (!fres.moreResults) break;

                fres = m_ixWrapper.IndexServer.findNextSords(fres.searchId, idx, 10, SordC.mbLean);
            }

            // The search is closed once paging ends, whether or not a match was found.
            m_ixWrapper.IndexServer.findClose(fres.searchId);

            return foundSord;
        }

        /// <summary>
        /// Imports one file stream into folder parentId. An existing document with the same size
        /// and a matching timestamp is left alone. Otherwise the document is checked out with a
        /// lock, or a new one is created, and then its name, its ELO_FNAME key and one new version
        /// are set before the content is uploaded.
        /// </summary>
        protected void HandleImport(String fileName, Int64 fileSize, DateTime lastModified, String parentId, Stream stm)
        {
            Sord foundSord = FindSingleEntryByName(fileName, parentId, true);
            String ext = Path.GetExtension(fileName);
            EditInfo editInfo = null;
            LockZ lck = LockC.NO;

            // The trailing "00" is copied literally, so seconds are dropped: a file last written
            // at 14:05:37 yields a value ending in "140500".
            String lastModifiedIso = lastModified.ToString("yyyyMMddHHmm00");

            if (foundSord != null)
            {
                bool checkOut = true;
                if (foundSord.docVersion != null)
                {
                    // A prefix match lets a stored XDateIso that is shorter than the full
                    // timestamp, such as an eight-digit date-only value, match any time on that
                    // day.
                    if (foundSord.docVersion.size == fileSize && lastModifiedIso.StartsWith(foundSord.XDateIso))
                    {
                        // editInfo stays null in this case, so the upload block below is skipped
                        // entirely.
                        checkOut = false;
                    }
                }
                if (checkOut)
                {
                    // lck is assigned inside the argument list, so checkinDocEnd later receives
                    // LockC.YES for checked-out documents and LockC.NO for newly created ones.
                    editInfo = m_ixWrapper.IndexServer.checkoutDoc(foundSord.guid, null, EditInfoC.mbSordDoc, lck = LockC.YES);
                }
            }
            else
            {
                // No match was found, so a new document object is prepared under parentId.
                editInfo = m_ixWrapper.IndexServer.createDoc(parentId, null, null, EditInfoC.mbSordDoc);

                String orgExt = Path.GetExtension(fileName);

                // Files with a .js or .vbs extension, matched case-insensitively, get the
                // ELOScripts mask from the wrapper's mask cache.
                if (string.Compare(orgExt, ".js", true) == 0 || string.Compare(orgExt, ".vbs", true) == 0)
                {
                    ELODocMask docMask = m_ixWrapper.MaskCache["ELOScripts"];
                    editInfo.sord.mask = docMask.Number;
                    editInfo.sord.maskName = docMask.Name;
                }
            }

            if (editInfo != null)
            {
                var sord = editInfo.sord;

                // Storing the file timestamp here is what lets the size and date check above skip
                // the file on a later import if it has not changed.
                sord.XDateIso = lastModifiedIso;

                // The repository name drops the extension; the full file name is kept in the
                // ELO_FNAME key below.
                sord.name = Path.GetFileNameWithoutExtension(fileName);

                ObjKey objKey = null;

                // An existing ELO_FNAME key is found by a case-insensitive name comparison and
                // reused, so the sord never gets a second copy of it.
                if (sord.objKeys != null)
                {
                    foreach (ObjKey key in sord.objKeys)
                    {
                        if (key.name.ToUpper().Equals("ELO_FNAME"))
                        {
                            objKey = key;
                            break;
                        }
                    }
                }
                if (objKey == null)
                {
                    // When the key is missing it is added with id 51, appended after any keys the
                    // sord already has.
                    objKey = new ObjKey { name = "ELO_FNAME", id = 51 };
                    if (sord.objKeys == null)
                        sord.objKeys = new ObjKey[] { objKey };
                    else
                        sord.objKeys = sord.objKeys.Concat(new ObjKey[] { objKey }).ToArray();
                }

                // The key holds the file name with its extension, e.g. "report.pdf" while
                // sord.name is "report".
                objKey.data = new String[] { Path.GetFileName(fileName) };

                var document = editInfo.document;
                // The document gets exactly one new version carrying the extension;
                // checkinDocBegin returns the document with the upload URL in docs[0].url.
                document.docs = new DocVersion[] { new DocVersion { createDateIso = lastModifiedIso, updateDateIso = lastModifiedIso, ext = ext } };
                document = m_ixWrapper.IndexServer.checkinDocBegin(document);
                // The dates are set again on the object returned by checkinDocBegin, because that
                // object, not the one sent, is passed to checkinDocEnd.
                document.docs[0].updateDateIso = lastModifiedIso;
                document.docs[0].createDateIso = lastModifiedIso;
                // The stream is uploaded to the URL given by checkinDocBegin; for ZIP imports
                // fileSize is the entry's uncompressed size.
                document.docs[0].uploadResult = m_ixWrapper.Upload(document.docs[0].url,
                                                                    Path.GetFileName(fileName),
                                                                    stm,
                                                                    new ELOTransferStatus(),
                                                                    null,
                                                                    fileSize,
                                                                    null);

                // Completes the check-in with the updated sord, the uploaded version and the lock
                // state chosen above.
                m_ixWrapper.IndexServer.checkinDocEnd(sord, EditInfoC.mbSordDoc.sordZ, document, lck);
            }
        }

        /// <summary>
        /// Handler for exporting to a regular filesystem folder
        /// </summary>
        /// <param name="item">Sord object to export</param>
        /// <param name="fileName">The resulting file name</param>
        /// <param name="options">The export options</param>
        protected void HandleFSExport(object item, String fileName,
                                      ELOFileSystemExportOptions options, ref String ext)
        {
            // ExportInternal builds names with '/', so they are converted to the platform
            // separator for the local path.
            String outfile = fileName.Replace('/', Path.DirectorySeparatorChar);
            // The download goes into a ".tmp" file that is renamed afterwards, so the final name
            // appears only once the download has completed.
            String tempFile = outfile + ".tmp";

            String fileDir = Path.GetDirectoryName(fileName);

            // CreateDirectory also creates any missing intermediate folders.
            if (!Directory.Exists(fileDir))
            {
                Directory.CreateDirectory(fileDir);
            }

            if (File.Exists(outfile))
            {
                // Attributes are reset first so that a read-only file can be deleted.
                File.SetAttributes(outfile, FileAttributes.Normal);
                File.Delete(outfile);
            }

            if (item is Sord)
            {
                Sord sord = (Sord)item;
                using (FileStream outStream = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                {
                    m_ixWrapper.DownloadDocument(sord.guid, outStream, ref ext, new ELOTransferStatus());
                }

                // File.Move fails when the target exists, which is why any old file was deleted
                // above.
                File.Move(tempFile, outfile);

                // The creation date sets both the creation time and the last-write time; the
                // update date then overrides the last-write time. The result is the update date
                // when one exists and the creation date otherwise, which is the reverse of the ZIP
                // handler's order.
                if (!String.IsNullOrEmpty(sord.docVersion.createDateIso))
                {
                    try
                    {

                        File.SetCreationTime(outfile, ELOTools.ConvertISODate(sord.docVersion.createDateIso));
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {

                        File.SetLastWriteTime(outfile, ELOTools.ConvertISODate(sord.docVersion.createDateIso));
                    }
                    catch (Exception)
                    {
                    }
                }

                if (!String.IsNullOrEmpty(sord.docVersion.updateDateIso))
                {
                    try
                    {

                        File.SetLastWriteTime(outfile, ELOTools.ConvertISODate(sord.docVersion.updateDateIso));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            else
            {
                if (item is String)
                {
                    // Additional files are copied from their source path, overwriting any existing
                    // file.
                    File.Copy((String)item, outfile, true);
                }
            }
        }

        /// <summary>
        /// Replaces all invalid filename characters in a string with underscores
        /// </summary>
        /// <param name="strin">The string to examine</param>
        /// <returns></returns>
        protected String EscapeFileName(String strin)
        {
            // Each character that is invalid in file names becomes '_'; on Windows, "a/b:c"
            // becomes "a_b_c".
            foreach (char chr in Path.GetInvalidFileNameChars())
            {
                strin = strin.Replace(chr, '_');
            }
            return strin;
        }

        public void Import(ELOFileSystemImportOptions options)
        {
            // Runs whichever import routine the options carry as their ImportFunction delegate.
            options.ImportFunction(options);
        }

        public void ImportFromFileSystem(ELOFileSystemImportOptions options)
        {
            // Starts the recursive import at the configured folder and repository parent.
            ImportFromFileSystemInternal(options, options.ImportPath, options.ParentID);
        }

        /// <summary>
        /// Imports the files of importPath into parentId first, then creates one repository folder
        /// per subdirectory and recurses into it, so the local tree is mirrored in the repository.
        /// </summary>
        protected void ImportFromFileSystemInternal(ELOFileSystemImportOptions options, String importPath, String parentId)
        {
            String[] files = Directory.GetFiles(importPath);

            foreach (String file in files)
            {
                FileInfo fi = new FileInfo(file);

                // Each file is opened for reading with shared read access and closed as soon as
                // its import finishes.
                using (FileStream stm = fi.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    HandleImport(fi.Name, fi.Length, fi.LastWriteTime, parentId, stm);
                }
            }

            String[] dirs = Directory.GetDirectories(importPath);
            foreach (String dir in dirs)
            {
                // create the corresponding objects folder
                String newFolderId = m_ixWrapper.CreateRepositoryPath(Path.GetFileName(dir),
                                                                       "¶", null, null, parentId);

                // The ID of the newly created folder becomes the parent for everything in that
                // subdirectory.
                ImportFromFileSystemInternal(options, dir, newFolderId);
            }
        }

        /// <summary>
        /// Reads the archive entries in order; entries in subfolders have their folder chain
        /// created under ParentID, and directory entries only create folders.
        /// </summary>
        public void ImportFromZip(ELOFileSystemImportOptions options)
        {
            Dictionary<String, String> subFolders = new Dictionary<string, string>();

            using (ZipInputStream inStream = new ZipInputStream(options.ImportPath))
            {
                while (true)
                {
                    ZipEntry entry = inStream.GetNextEntry();
                    if (entry == null) break;

                    // Every entry starts again from the root parent, so the folder path below is
                    // always resolved relative to ParentID.
                    String newParentId = options.ParentID;

                    // create the resulting folder path
                    if (entry.FileName.Contains("/") || entry.FileName.Contains("\\"))
                    {
                        // On Windows, the entry "a/b/c.txt" gives the directory "a\b" and the
                        // folder path "¶a¶b", which always begins with the separator ¶.
                        String folderPath = "¶" +
                                             Path.GetDirectoryName(entry.FileName.Replace('/', Path.DirectorySeparatorChar)).Replace(Path.DirectorySeparatorChar, '¶');
                        // The first character of folderPath, ¶, is passed as the second argument,
                        // the same separator ImportFromFileSystemInternal passes.
                        newParentId = m_ixWrapper.CreateRepositoryPath(folderPath, folderPath.Substring(0, 1), null, null, newParentId);
                    }

                    // HandleImport reads the current entry's content from the archive stream
                    // itself, using the entry's uncompressed size and modification time.
                    if (!entry.IsDirectory) HandleImport(Path.GetFileName(entry.FileName), entry.UncompressedSize, entry.LastModified, newParentId, inStream);
                }
            }
        }

        /// <summary>
        /// Prepares the export options parameter for exporting a specific object to the file system
        /// </summary>
        /// <param name="objectId">The object to export</param>
        /// <param name="exportPath">The folder to export to</param>
        /// <returns></returns>
        public ELOFileSystemExportOptions PrepareExportToFileSystem(String objectId,
                                                                    String exportPath)
        {
            // Wraps the single ID in an array and uses the list overload.
            return PrepareExportToFileSystem(new[] { objectId }, exportPath);
        }

        /// <summary>
        /// Prepares the export options parameter for exporting a list of objects to the file system
        /// </summary>
        /// <param name="objectIdList">The objects to export</param>
        /// <param name="exportPath">The folder to export to</param>
        /// <returns></returns>
        public ELOFileSystemExportOptions PrepareExportToFileSystem(String[] objectIdList,
                                                                    String exportPath)
        {
            // Pairs the file-system handler, which writes one item, with ExportToFileSystem, which
            // walks the objects; Export later runs ExportFunction.
            return new ELOFileSystemExportOptions
            {
                RootObjectIDs = new List<String>(objectIdList),
                ExportFileName = exportPath,
                Handler = new HandleFileSystemExport(HandleFSExport),
                ExportFunction = new HandleExportFunction(ExportToFileSystem)
            };
        }

        /// <summary>
        /// Prepares the export options parameter for exporting a specific object to a ZIP file
        /// </summary>
        /// <param name="objectId">The object to export</param>
        /// <param name="fileName">The ZIP file to export to</param>
        /// <returns></returns>
        public ELOFileSystemExportOptions PrepareExportToZip(String objectId,
                                                             String fileName)
        {
            return PrepareExportToZip(new[] { objectId }, fileName);
        }

        /// <summary>
        /// Prepares the export options parameter for exporting a list of objects to a ZIP file
        /// </summary>
        /// <param name="objectIdList">The objects to export</param>
        /// <param name="fileName">The ZIP file to export to</param>
        /// <returns></returns>
        public ELOFileSystemExportOptions PrepareExportToZip(String[] objectIdList,
                                                             String fileName)
        {
            // Same pairing for ZIP output; StateObject is left empty here and filled by
            // ExportToZip when the archive is opened.
            return new ELOFileSystemExportOptions
            {
                RootObjectIDs = new List<String>(objectIdList),
                ExportFileName = fileName,
                Handler = new HandleFileSystemExport(HandleZipExport),
                ExportFunction = new HandleExportFunction(ExportToZip)
            };
        }

        /// <summary>
        /// Each call starts a fresh result, so errors from an earlier export are dropped; callers
        /// check IsError or ErrorObjects on the returned object.
        /// </summary>
        public ELOFileSystemExporterResult Export(ELOFileSystemExportOptions options)
        {
            m_result = new ELOFileSystemExporterResult { Options = options };
            options.ExportFunction(options);
            return Result;
        }

        /// <summary>
        /// Exports the specified object to the given folder
        /// </summary>
        /// <param name="options">The export options</param>
        /// <exception cref="Exception">Any error that might occur</exception>
        public void ExportToFileSystem(ELOFileSystemExportOptions options)
        {
            // Each root object is exported into its own subfolder, named after its escaped short
            // description, under the export folder.
            foreach (String rootObjId in options.RootObjectIDs)
            {
                String currentFolder = options.ExportFileName;

                if (options.RootObjectIDs.Count > 0)
                {
                    currentFolder = Path.Combine(currentFolder,
                                                EscapeFileName(m_ixWrapper.GetShortDescription(rootObjId, false, false)));
                }

                ExportInternal(rootObjId, currentFolder, options);
            }

            // Additional files and metadata go into the export root after all roots have been
            // walked.
            ExportAdditionalFiles(options);

            if (options.IncludeMetadata) options.Context.ExportMetadata(options.ExportFileName);
        }

        /// <summary>
        /// Hands each additional file of the export to the export's handler, once per export
        /// </summary>
        /// <param name="options">The export options</param>
        private void ExportAdditionalFiles(ELOFileSystemExportOptions options)
        {
            // The key is the target name and the value the source file path: the handler receives
            // the path as the item and the key as the file name; the extension argument starts out
            // empty.
            foreach (KeyValuePair<String, String> kp in options.AdditionalFiles)
            {
                String s = String.Empty;
                options.Handler(kp.Value, kp.Key, options, ref s);
            }
        }

        /// <summary>
        /// Exports the specified object to the given ZIP file
        /// </summary>
        /// <param name="options">The export options</param>
        /// <exception cref="Exception">Any error that might occur, after it is logged</exception>
        public void ExportToZip(ELOFileSystemExportOptions options)
        {
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ExportToZip([{0}], {1}) entering", String.Join(", ", options.RootObjectIDs), options.ExportFileName);

            // The archive is built in a ".tmp" file beside the target; the existing target is
            // removed and replaced only after the archive has been closed successfully, so a
            // failure leaves any previous archive untouched.
            String tempFile = options.ExportFileName + ".tmp";

            // lock the IndexServer because we can reioperate only one thread on the connection
            lock (m_ixWrapper.IndexServer)
            {
                try
                {
                    // A leftover temporary file from an earlier run is deleted first, with its
                    // attributes reset so that read-only files can go too.
                    if (File.Exists(tempFile))
                    {
                        File.SetAttributes(tempFile, FileAttributes.Normal);
                        File.Delete(tempFile);
                    }
                    using (ZipOutputStream outStream = new ZipOutputStream(tempFile))
                    {
                        // Zip64 is forced only when UseZip64 is explicitly true; a null or false
                        // value lets the library use it only when sizes require it.
                        if (options.UseZip64.HasValue && options.UseZip64.Value)
                            outStream.EnableZip64 = Ionic.Zip.Zip64Option.Always;
                        else
                            outStream.EnableZip64 = Ionic.Zip.Zip64Option.AsNecessary;
                        // An empty or null password leaves the entries unencrypted.
                        if (!String.IsNullOrEmpty(options.ZipPassword)) outStream.Password = options.ZipPassword;

                        // This must be set before ExportInternal runs, because HandleZipExport
                        // casts StateObject to the archive stream.
                        options.StateObject = outStream;

                        foreach (String rootObjId in options.RootObjectIDs)
                        {
                            String currentFolder = String.Empty;
                            if (options.RootObjectIDs.Count > 0)
                            {
                                // Inside the archive, each root's entries are placed under a top
                                // folder named after the root's escaped short description.
                                currentFolder = EscapeFileName(m_ixWrapper.GetShortDescription(rootObjId, false, false));
                            }

                            ExportInternal(rootObjId, currentFolder, options);
                        }
                        // Metadata and additional files are written while the archive stream is
                        // still open, before the using block closes it.
                        if (options.IncludeMetadata) options.Context.ExportMetadata(outStream);

                        ExportAdditionalFiles(options);
                    }
                    // The using block has closed the archive here, so the temporary file is
                    // complete before it replaces the target.
                    if (File.Exists(options.ExportFileName))
                    {
                        File.SetAttributes(options.ExportFileName, FileAttributes.Normal);
                        File.Delete(options.ExportFileName);
                    }

                    File.Move(tempFile, options.ExportFileName);
                }
                catch (Exception ex)
                {
                    // The error is logged and rethrown unchanged, so callers still see the
                    // original exception.
                    if (log.IsErrorEnabled) log.Error("ExportToZip error occured: ", ex);
                    throw;
                }
            }

            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ExportToZip() leaving");
        }

        /// <summary>
        /// Exports one object: a folder (type below LBT_DOCUMENT) has its direct children listed in
        /// pages of 100, while a document is checked out on its own. Documents pass through the
        /// name filter and FilterFunction before the Handler is called with a relative path.
        /// Folders are collected and recursed into after the listing, and a failure on one sord is
        /// recorded in the result while the walk continues.
        /// </summary>
        protected void ExportInternal(String objectId, String parentFolderName, ELOFileSystemExportOptions options)
        {
            // Subfolders are gathered here by guid and name, so the recursion below starts only
            // after this level's listing has been read and its search closed.
            Dictionary<String, String> folderList = new Dictionary<string, string>();

            FindResult fres = null;
            FindInfo fndinf = null;

            if (m_ixWrapper.GetSordType(objectId) < SordC.LBT_DOCUMENT)
            {
                fndinf = new FindInfo();
                fndinf.findChildren = new FindChildren { parentId = objectId, endLevel = 0 };
            }

            try
            {
                int idx = 0;
                // The member mask for the listed sords; the block below adds further members when
                // metadata or a filter function needs more data.
                SordZ childrenSordZ = new SordZ(SordC.mbOnlyId.bset | 32L | 8L | 18014398509481984L);
                List<String> resultFiles = new List<String>();

                if (options.IncludeMetadata || options.FilterFunction != null)
                {
                    childrenSordZ.bset |= 8192L;
                    childrenSordZ.bset |= 9007199254740992L;
                }

                bool processSingle = false;

                // the search gives a root object's entries; subfolders list their own children
                if (!String.IsNullOrEmpty(options.SearchId) && options.RootObjectIDs.Contains(objectId))
                {
                    fres = m_ixWrapper.IndexServer.findNextSords(options.SearchId, 0, 100, childrenSordZ);
                }
                else
                {
                    if (fndinf != null)
                    {
                        fres = m_ixWrapper.IndexServer.findFirstSords(fndinf, 100, childrenSordZ);
                    }
                    else
                    {
                        // A single document is wrapped in a FindResult with moreResults left at
                        // its default, so the paging loop runs once.
                        FindResult res = new FindResult();
                        res.sords = new Sord[]
                        {
                            m_ixWrapper.IndexServer.checkoutSord(objectId, new EditInfoZ(0, childrenSordZ), LockC.NO).sord
                        };
                        fres = res;
                        processSingle = true;
                    }
                }

                while (true)
                {
                    if (fres.sords != null)
                    {
                        foreach (Sord sord in fres.sords)
                        {
                            try
                            {
                                bool isFile = (sord.type >= SordC.LBT_DOCUMENT);
                                bool isFolder = !isFile;

                                bool? excluded = null;

                                // The name filter applies when NameFilterDocuments equals isFile
                                // or NameFilterFolders equals isFolder; with both flags true it
                                // applies to every sord.
                                if (options.NameFilter != null &&
                                    (
                                    (options.NameFilterDocuments == isFile) ||
                                    (options.NameFilterFolders == isFolder)
                                    ))
                                {
                                    if (options.NameFilter.IsMatch(sord.name))
                                        excluded = true;
                                    else
                                        excluded = false;
                                }

                                // A sord is skipped when the match result equals ExcludeFilter:
                                // with ExcludeFilter true, matching names are dropped, and with it
                                // false, only matching names are kept. Sords the filter does not
                                // apply to always pass.
                                if (excluded != null && options.ExcludeFilter == excluded.Value)
                                {
                                    continue;
                                }

                                if (options.FilterFunction != null)
                                {
                                    // A node wrapper is built for the filter; an excluded folder
                                    // never reaches folderList, so its whole subtree is skipped.
                                    ELORepositoryNode nd = new ELORepositoryNode(sord, childrenSordZ, m_ixWrapper);
                                    FilterMode mode = options.FilterFunction(nd);
                                    if (mode == FilterMode.Exclude)
                                    {
                                        continue;
                                    }
                                }

                                // process the document
                                if (isFile)
                                {
                                    // Documents without a current version produce no file.
                                    if (sord.docVersion != null)
                                    {
                                        String fileExt = sord.docVersion.ext;
                                        if (!fileExt.StartsWith(".")) fileExt = "." + fileExt;

                                        String fileName = EscapeFileName(sord.name);

                                        // Appends the object ID, e.g. "Report" with id 4711
                                        // becomes "Report_4711.pdf".
                                        if (options.ExportObjIdInFileName)
                                            fileName = fileName + "_" + sord.id.ToString();

                                        fileName = fileName + fileExt;

                                        // Names are tracked in lower case, so uniqueness is
                                        // case-insensitive within one call of this method, i.e.
                                        // one folder level.
                                        if (!resultFiles.Contains(fileName.ToLower()))
                                        {
                                            resultFiles.Add(fileName.ToLower());
                                        }
                                        else
                                        {
                                            // file exists, try something with a counter
                                            int counter = 1;
                                            while (true)
                                            {
                                                // A clash is resolved with a counter: a second
                                                // "Report.pdf" becomes "Report_1.pdf" and a third
                                                // "Report_2.pdf"; this name drops the object ID
                                                // suffix.
                                                fileName = EscapeFileName(sord.name) + "_" + counter.ToString() + fileExt;
                                                if (!resultFiles.Contains(fileName.ToLower()))
                                                {
                                                    resultFiles.Add(fileName.ToLower());
                                                    break;
                                                }
                                                counter++;
                                            }
                                        }

                                        // The relative path uses '/'; for file-system export the
                                        // root level's parentFolderName already holds the full
                                        // export path.
                                        if (!String.IsNullOrEmpty(parentFolderName))
                                        {
                                            fileName = parentFolderName + "/" + fileName;
                                        }

                                        // The handler writes the content; fileExt is passed by
                                        // reference so the download can adjust it.
                                        options.Handler(sord, fileName, options, ref fileExt);

                                        if (options.IncludeMetadata)
                                        {
                                            // One DataTable is kept per mask name and built on the
                                            // first document that uses that mask: columns L0, L1,
                                            // … follow the mask lines, ISODate lines become
                                            // DateTime columns, all others strings, and each
                                            // caption is the line name.
                                            DataTable tbl = options.Context.Metadata.Tables[sord.maskName];
                                            if (tbl == null)
                                            {
                                                tbl = new DataTable();
                                                tbl.TableName = sord.maskName;

                                                DocMask docMask = m_ixWrapper.IndexServer.checkoutDocMask(sord.maskName, new DocMaskZ(2251799813685248L), LockC.NO);
                                                Int32 lineIndex = 0;

                                                foreach (DocMaskLine line in docMask.lines)
                                                {
                                                    System.Type columnType = typeof(String);
                                                    String columnName = "L" + lineIndex.ToString();

                                                    switch (line.type)
                                                    {
                                                        case (int)LineType.ISODate:
                                                            columnType = typeof(DateTime);
                                                            break;
                                                    }
                                                    DataColumn column = tbl.Columns.Add(columnName, columnType);
                                                    column.Caption = line.name;
                                                    lineIndex++;
                                                }

                                                options.Context.Metadata.Tables.Add(tbl);
                                            }

                                            DataRow dr = tbl.NewRow();
                                            Int32 columnIndex = 0;

                                            while (columnIndex < tbl.Columns.Count)
                                            {
                                                DataColumn column = tbl.Columns[columnIndex];
                                                // Values are matched by position, column Lk taking
                                                // sord.objKeys[k]; a missing key or an empty first
                                                // value gives DBNull.
                                                ObjKey key = columnIndex < sord.objKeys.Length ? sord.objKeys[columnIndex] : null;
                                                System.Object val = DBNull.Value;
                                                String kname = "L" + columnIndex.ToString();
                                                if (key != null && key.data != null && key.data.Length > 0 && key.data[0] != null && key.data[0].Length > 0)
                                                {
                                                    // Multiple values of one key are joined with ¶.
                                                    val = String.Join("¶", key.data);

                                                    if (column.DataType.Equals(typeof(DateTime)))
                                                    {
                                                        DateTime dt;
                                                        // Only an exact eight-digit "yyyyMMdd" value parses;
                                                        // anything longer, including joined multiple values,
                                                        // becomes DBNull.
                                                        if (DateTime.TryParseExact((String)val, "yyyyMMdd", null, System.Globalization.DateTimeStyles.None, out dt))
                                                            val = dt;
                                                        else
                                                            val = DBNull.Value;
                                                    }
                                                }
                                                dr[kname] = val;
                                                columnIndex++;
                                            }
                                            tbl.Rows.Add(dr);
                                        }
                                    }
                                }
                                else
                                {
                                    // Folders are only recorded here; a duplicate guid would make
                                    // Add throw, and the catch below would record it as an error.
                                    folderList.Add(sord.guid, sord.name);
                                }
                            }
                            catch (Exception ex)
                            {
                                // The failing sord is recorded with its exception and the loop
                                // continues with the next sord.
                                m_result.ErrorObjects.Add(sord.guid, ex);
                                if (log.IsErrorEnabled) log.Error("Error exporting sord " + sord.guid + " --> ", ex);
                            }
                        }
                        // idx advances past the sords just read, giving the start index for the
                        // next page.
                        idx += fres.sords.Length;
                    }

                    if (!fres.moreResults) break;

                    fres = m_ixWrapper.IndexServer.findNextSords(fres.searchId, idx, 100, childrenSordZ);
                }

                // The folder search is closed here, and fres is cleared so the finally block does
                // not close it again.
                if (fres != null && fndinf != null)
                {
                    m_ixWrapper.IndexServer.findClose(fres.searchId);
                    fres = null;
                }

                // process subfolders
                if (options.ExportSubFolders)
                {
                    foreach (KeyValuePair<String, String> kp in folderList)
                    {
                        // The subfolder path is this level's path plus '/' and the escaped folder
                        // name; the recursion shares the same options, so the filters and handler
                        // apply at every depth.
                        String newFolder = parentFolderName;
                        if (!String.IsNullOrEmpty(newFolder)) newFolder += "/";
                        newFolder += EscapeFileName(kp.Value);
                        ExportInternal(kp.Key, newFolder, options);
                    }
                }
            }
            finally
            {
                // Closes a search left open when an exception escaped the paging loop.
                if (fres != null)
                {
                    m_ixWrapper.IndexServer.findClose(fres.searchId);
                }
            }
        }

        #endregion
    }

}
