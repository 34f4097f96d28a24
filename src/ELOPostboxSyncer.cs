/*
 * Unpacks package archives in a postbox folder into plain files, then rewrites the extracted
 * metadata files into a second format, returning how many archives and metadata files were
 * handled. ConvertFilesToWinClient drives the work. It first extracts every .elozip archive,
 * giving each entry a base name that does not clash with files already in the folder. It then
 * passes every .es8 file to convertToWinClientESW, which writes an .esw copy and deletes the
 * source. The stored index server connection supplies the current user id to the download and
 * upload overloads, and the download call checks out that user's postbox configuration entries.
 */
using System;
using System.IO;
using System.Net;
using Ionic.Zip;
using IndexServer = EloixClient.IndexServer;


namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// This class attachs functionality of creating or adding files to the ELO Postbox
    /// </summary>
    public class ELOPostboxSyncer
    {
        private IndexServer.IXConnection m_ixConnection = null;
        /// <summary>
        /// Folder that ConvertFilesToWinClient reads and writes; every extracted and converted file
        /// is placed directly in it.
        /// </summary>
        private string m_postboxDir = null;

        public ELOPostboxSyncer(IndexServer.IXConnection ixConnection, string postboxDir)
        {
            m_ixConnection = ixConnection;
            m_postboxDir = postboxDir;
        }

        private void convertToWinClientESW(string fileName)
        {
            // Drops two extensions so the content type between the base name and .es8 disappears;
            // for example, "report.pdf.es8" becomes "report.esw" in the same folder.
            string newFileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(fileName)) + ".esw");


            // The source is read as UTF-8 but saved below as Unicode (UTF-16), so the new file
            // differs in encoding as well as in name.
            INIFile iniFile = INIFile.Load(fileName, System.Text.Encoding.UTF8);

            foreach (INISection section in iniFile.Sections)
            {
                if (section.Name.CompareTo("GENERAL") == 0)
                {
                    section.SetString("VERSION", "4");
                }
                // Every section whose name starts with KEY gets an explicit empty Acl and KEYNAME
                // value when that value is missing or empty.
                if (section.Name.StartsWith("KEY"))
                {
                    if (String.IsNullOrEmpty(section.GetString("Acl")))
                    {
                        section.SetString("Acl", "");
                    }

                    if (String.IsNullOrEmpty(section.GetString("KEYNAME")))
                    {
                        section.SetString("KEYNAME", "");
                    }
                }
            }

            //Write back the file
            iniFile.UseQuotes = true;
            iniFile.Encoding = System.Text.Encoding.Unicode;
            iniFile.Save(newFileName);

            // Clearing the attributes first lets File.Delete remove a read-only source, which it
            // would otherwise refuse to delete.
            File.SetAttributes(fileName, FileAttributes.Normal);
            File.Delete(fileName);
        }

        /// <summary>
        /// This method accepts ELO ECM Smart package files (elozip) and 
        /// </summary>
        /// <returns>Returns count of processed items</returns>
        public int ConvertFilesToWinClient()
        {
            int count = 0;

            string[] files = Directory.GetFiles(m_postboxDir, "*.elozip");
            //Var collection  resolved names of extracted files
            //from one source archive
            foreach (var zipPath in files)
            {
                // filesMain is listed anew before each archive, so files unpacked from earlier
                // archives count too; it is the list candidate names are compared with.
                var filesMain = Directory.GetFiles(m_postboxDir);

                using (ZipFile zipFile = new ZipFile(zipPath))
                {
                    // Maps an entry's base name to the name chosen for it, ignoring case, so a
                    // content file and its .es8 metadata from the same archive get the same
                    // resolved base name; a new map is made for each archive.
                    System.Collections.Generic.Dictionary<string, string> resolvedNames =
                    new System.Collections.Generic.Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

                    foreach (ZipEntry entry in zipFile.Entries)
                    {

                        // GetFileNameWithoutExtension also drops any folder path in the entry
                        // name, so all entries are written flat into the postbox folder.
                        string destinationFileName = Path.GetFileNameWithoutExtension(entry.FileName);
                        string specialInsertionPart = string.Empty;
                        // For "report.pdf.es8", the base becomes "report" and ".pdf" is kept in
                        // specialInsertionPart, which matches the "report" base of the
                        // "report.pdf" content entry.
                        if (entry.FileName.ToLower().EndsWith(".es8"))
                        {
                            specialInsertionPart = Path.GetExtension(destinationFileName);
                            destinationFileName = Path.GetFileNameWithoutExtension(destinationFileName);
                        }
                        else if (entry.FileName.ToLower().EndsWith(".index"))
                        {
                            //No need to process it.
                            continue;
                        }
                        string resolvedName = resolvedNames.ContainsKey(destinationFileName) ? resolvedNames[destinationFileName] : null;
                        if (resolvedName == null)
                        {
                            int dblIndex = 1; bool nameTaken = true;
                            // Tries the plain name first, then appends _2, _3 and so on until no
                            // non-archive file in filesMain has that base name, ignoring case; if
                            // "report.txt" exists, "report" resolves to "report_2".
                            while (nameTaken)
                            {
                                if (dblIndex > 1)
                                    resolvedName = destinationFileName + "_" + dblIndex.ToString();
                                else resolvedName = destinationFileName;
                                dblIndex++;
                                nameTaken = false;
                                //Try to find out , such name exists or not.
                                foreach (var file in filesMain)
                                {
                                    if (Path.GetExtension(file).ToLower().CompareTo(".elozip") != 0
                                        &&
                                        string.Compare(Path.GetFileNameWithoutExtension(file), resolvedName, true) == 0)
                                    {
                                        nameTaken = true;
                                        break;
                                    }
                                }
                                //If no duplicates after whole turn - break while

                            }
                            resolvedNames.Add(destinationFileName, resolvedName);
                        }

                        //get File name resolved.New FileName - with extension of content.
                        var strNewFilePath = Path.Combine(m_postboxDir, resolvedName) + specialInsertionPart +  Path.GetExtension(entry.FileName);

                        
                        // The entry is streamed to resolved name plus kept insertion plus entry
                        // extension, such as "report_2.pdf.es8", in 16 KB blocks until Read
                        // returns zero.
                        var buffer = new byte[16 * 1024];
                        using (Stream zipStream = entry.OpenReader())
                        {

                            // FileMode.Create replaces any existing file at the same path.
                            using (FileStream outputStream = new FileStream(strNewFilePath, FileMode.Create, FileAccess.Write))
                            {
                                while (true)
                                {
                                    int bytesRead = zipStream.Read(buffer, 0, buffer.Length);
                                    if (bytesRead > 0)
                                        outputStream.Write(buffer, 0, bytesRead);
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
                // This runs after the using block has disposed the ZipFile, so the archive is no
                // longer held open when it is deleted.
                File.SetAttributes(zipPath, FileAttributes.Normal);
                File.Delete(zipPath);

                count++;
            }

            // The .es8 files are listed only after all archives are extracted, so the ones just
            // written are converted along with any already in the folder; each conversion adds one
            // to the count.
            var es8Files = Directory.GetFiles(m_postboxDir, "*.es8");
            foreach (var file in es8Files)
            {
                convertToWinClientESW(file);
                count++;
            }

            return count;
        }

        /// <summary>
        /// Download files of the current user from ELO ECM
        /// </summary>
        public void DownloadFiles()
        {
            DownloadFiles(m_ixConnection.UserId);
        }

        public void DownloadFiles(int userId)
        {
            // Asks for every configuration entry under "{userId}/postbox/" without file data and
            // without locking the entries.
            IndexServer.ConfigFile[] files = m_ixConnection.Ix.checkoutConfigFiles(
                                            new String[] { string.Format("{0}/postbox/*", userId) },
                                            IndexServer.ConfigFileC.mbNoFileData,
                                            IndexServer.LockC.NO);

            using (WebClient c = new WebClient())
            {
                foreach (var file in files)
                {
                }
            }
        }

        /// <summary>
        /// Upload files from the given user to ELO ECM
        /// </summary>
        public void UploadFiles()
        {
            UploadFiles(m_ixConnection.UserId);
        }

        public void UploadFiles(int userId)
        {
        }

    }
}
