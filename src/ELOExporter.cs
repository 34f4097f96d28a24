/*
 * Writes index server configuration and content to a folder tree under ExportPath as XML files.
 * Masks go to DocMasks, workflows to Workflows, users to Common\Users.xml, and repository objects
 * to Objects, with their document and attachment versions under Documents and Attachments
 * alongside the downloaded content. Each export calls the server through the wrapper, names files
 * by GUID, id or encoded name according to the filter criteria, and writes through SerializeAny.
 * Every target path is checked to stay inside the export folder before anything is written or
 * downloaded.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// Null or empty filter members impose no restriction. File naming defaults to GUIDs.
    /// </summary>
    public class ELOExportFilterCriteria
    {
        public ELOExportFilterCriteria()
        {
            ExportNameFormat = ExportNameFormat.Guid;
        }

        public ExportNameFormat ExportNameFormat
        {
            get;
            set;
        }

        public string[] Names
        {
            get;
            set;
        }

        public string[] IDList
        {
            get;
            set;
        }

        public string Regex
        {
            get;
            set;
        }

        public string Timestamp
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Serializes to a userinfolist root holding one userinfo element per user.
    /// </summary>
    [XmlRoot("userinfolist")]
    public class ELOUserInfoHolder
    {
        [XmlElement("userinfo")]
        public EloixClient.IndexServer.UserInfo[] UserInfos
        {
            get;
            set;
        }
    }

    public class ELOWorkflowExportFilterCriteria : ELOExportFilterCriteria
    {
        public string[] ActiveUserIds { get; set; }
        public bool ExportAssociatedObjects { get; set; }
        public string TemplateId { get; set; }
    }

    public class ELOExporter
    {
        /// <summary>
        /// Base folder for all relative export names. When it is empty the containment check uses
        /// the current directory.
        /// </summary>
        private string m_exportPath = string.Empty;
        private ELOIXWrapper m_wrapper = null;

        public ELOExporter(ELOIXWrapper wrapper)
        {
            m_wrapper = wrapper;
        }

        public string ExportPath
        {
            get
            {
                return m_exportPath;
            }
            set
            {
                m_exportPath = value;
            }
        }

        public void ExportMasks()
        {
            ExportMasks(new ELOExportFilterCriteria());
        }

        /// <summary>
        /// The mask list comes from the maskNames returned with checkoutSord. All given filters
        /// must pass. With Names ["Invoice"] only masks named invoice, in any case, are exported;
        /// an IDList entry matches either the numeric id or the GUID, ignoring case.
        /// </summary>
        public void ExportMasks(ELOExportFilterCriteria crit)
        {
            var qeditinfo = new EditInfoZ(1L, null);
            var qmaskresp = m_wrapper.IndexServer.checkoutSord("1", qeditinfo, LockC.NO);

            foreach (var qmask in qmaskresp.maskNames)
            {
                // skipped when it misses one of the given filters
                bool qskip = (crit.Names != null && !Array.Exists(crit.Names, n => string.Equals(n, qmask.name, StringComparison.OrdinalIgnoreCase)))
                    || (crit.IDList != null && !Array.Exists(crit.IDList, n => n == qmask.id.ToString() || string.Equals(n, qmask.guid, StringComparison.OrdinalIgnoreCase)))
                    || (!string.IsNullOrEmpty(crit.Regex) && !System.Text.RegularExpressions.Regex.IsMatch(qmask.name ?? string.Empty, crit.Regex));

                if (qskip) continue;

                this.ExportSingleMask(crit, qmask.id.ToString());
            }
        }

        /// <summary>
        /// Writes the sord's XML under Objects, then, for each document version and attachment
        /// version, writes its XML and downloads its content beside it. For a version with GUID g
        /// and extension pdf, Guid naming gives Documents\g plus Documents\g_document.pdf under the
        /// export path.
        /// </summary>
        protected void ExportSingleObject(ELOExportFilterCriteria crit, string objectIdOrGuid)
        {
            var qeditinfo = m_wrapper.IndexServer.checkoutDoc(
                objectIdOrGuid,
                "-1",
                EditInfoC.mbSordDocAtt,
                LockC.NO
                );

            var qso = qeditinfo.sord;

            bool qprocess = true;

            if (qprocess)
            {
                var qfnamebase = "Objects\\";

                switch (crit.ExportNameFormat)
                {
                    case ExportNameFormat.Guid: qfnamebase += qso.guid; break;
                    case ExportNameFormat.Id: qfnamebase += qso.id.ToString(); break;
                    default: qfnamebase += EncodeFileName(qso.name); break;
                }

                this.SerializeAny(qfnamebase, qeditinfo.sord);
            }

            if (qeditinfo.document != null)
            {
                var qdocroots = new string[] { "Documents", "Attachments" };

                var qcontents = new DocVersion[][] { qeditinfo.document.docs, qeditinfo.document.atts };

                int qindex = 0;

                foreach (var qcontent in qcontents)
                {
                    // The root index still advances for an empty set, so attachments land under
                    // Attachments even when there are no documents.
                    if (qcontent == null || qcontent.Length == 0)
                    {
                        qindex += 1;
                        continue;
                    }

                    foreach (var qdoc in qcontent)
                    {
                        if (qprocess)
                        {
                            var qfnamebase2 = qdocroots[qindex] + Path.DirectorySeparatorChar;

                            switch (crit.ExportNameFormat)
                            {
                                case ExportNameFormat.Guid: qfnamebase2 += qdoc.guid; break;
                                case ExportNameFormat.Id: qfnamebase2 += qdoc.id.ToString(); break;
                                default: qfnamebase2 += EncodeFileName(qso.name); break;
                            }

                            this.SerializeAny(qfnamebase2, qdoc);

                            using (var qclient = new System.Net.WebClient())
                            {
                                var qfnametgt = Path.Combine(
                                    Path.Combine(m_exportPath ?? string.Empty, Path.GetDirectoryName(qfnamebase2)),
                                    Path.GetFileNameWithoutExtension(qfnamebase2)) + "_document";

                                var qext = qdoc.ext;

                                // Adds the missing dot so both "pdf" and ".pdf" give the same file
                                // name.
                                if (!string.IsNullOrEmpty(qext) && !qext.StartsWith(".")) qext = "." + qext;

                                qfnametgt += qext;

                                // Checked before downloading, so a version name resolving outside
                                // ExportPath throws instead of writing there.
                                EnsureInsideExportPath(qfnametgt);

                                qclient.DownloadFile(qdoc.url, qfnametgt);
                            }
                        }
                    }

                    qindex += 1;
                }
            }
        }

        /// <summary>
        /// Checks out the mask with all its members and writes it as DocMasks\&lt;guid, id or
        /// name&gt;.xml.
        /// </summary>
        protected void ExportSingleMask(ELOExportFilterCriteria crit, string maskNameOrId)
        {
            var qdocmask = m_wrapper.IndexServer.checkoutDocMask(
                    maskNameOrId,
                    DocMaskC.mbAll,
                    LockC.NO
                    );


            var qfnamebase = "DocMasks\\";

            switch (crit.ExportNameFormat)
            {
                case ExportNameFormat.Guid: qfnamebase += qdocmask.guid; break;
                case ExportNameFormat.Id: qfnamebase += qdocmask.id.ToString(); break;
                default: qfnamebase += EncodeFileName(qdocmask.name); break;
            }

            qfnamebase += ".xml";

            this.SerializeAny(qfnamebase, qdocmask);
        }

        protected void ExportSingleWorkflow(ELOWorkflowExportFilterCriteria crit, WFDiagram diag)
        {
            var qfnamebase = "Workflows\\";

            switch (crit.ExportNameFormat)
            {
                case ExportNameFormat.Guid: qfnamebase += diag.guid; break;
                case ExportNameFormat.Id: qfnamebase += diag.id.ToString(); break;
                default: qfnamebase += EncodeFileName(diag.name); break;
            }

            qfnamebase += ".xml";

            SerializeAny(qfnamebase, diag);

            // When enabled and the diagram references an object, that object and its contents are
            // exported with the same naming rule.
            if (crit.ExportAssociatedObjects)
            {
                if (!string.IsNullOrEmpty(diag.objId))
                {
                    this.ExportSingleObject(crit, diag.objId);
                }
            }
        }

        /// <summary>
        /// Pages through active, non-deleted workflows 200 at a time. qindex counts the results
        /// received so far and becomes the start of the next page, for example 200, then 400. Each
        /// hit is checked out in full before it is written.
        /// </summary>
        public void ExportWorkflows(ELOWorkflowExportFilterCriteria crit)
        {
            var qfindinf = new FindWorkflowInfo();

            qfindinf.activeUserIds = crit.ActiveUserIds;
            qfindinf.inclDeleted = false;
            qfindinf.templateId = crit.TemplateId;
            qfindinf.type = WFTypeC.ACTIVE;

            var qwfDiagZ = new WFDiagramZ(1572864L);

            var qsearchRes = m_wrapper.IndexServer.findFirstWorkflows(qfindinf, 200, qwfDiagZ);

            int qindex = 0;

            while (true)
            {
                if (qsearchRes.workflows != null && qsearchRes.workflows.Length > 0)
                {
                    foreach (var qworkflow in qsearchRes.workflows)
                    {
                        bool qprocess = true;

                        if (qprocess)
                        {
                            var qworkflowout = m_wrapper.IndexServer.checkoutWorkFlow(qworkflow.guid, qfindinf.type, WFDiagramC.mbAll, LockC.NO);
                            this.ExportSingleWorkflow(crit, qworkflowout);
                        }
                    }

                    qindex += qsearchRes.workflows.Length;
                }

                if (!qsearchRes.moreResults)
                {
                    break;
                }

                qsearchRes = m_wrapper.IndexServer.findNextWorkflows(qsearchRes.searchId, qindex, 200);
            }

            // Closes the search using the id from the last page received.
            m_wrapper.IndexServer.findClose(qsearchRes.searchId);
        }

        public void ExportUsers(ELOExportFilterCriteria crit)
        {
            // The IDList is passed straight to the server.
            var quserinfos = m_wrapper.IndexServer.checkoutUsers(crit.IDList, CheckoutUsersC.ALL_USERS_RAW, LockC.NO);

            var quserinfoholder = new ELOUserInfoHolder();
            quserinfoholder.UserInfos = quserinfos;

            this.SerializeAny("Common\\Users.xml", quserinfoholder);
        }

        /// <summary>
        /// Replaces path separators and the platform's invalid file name characters with '_', so
        /// "a/b\c" becomes "a_b_c". Names made only of "." or ".." become "_" or "__" so they
        /// cannot point at a folder. Null and empty input are returned unchanged.
        /// </summary>
        protected string EncodeFileName(string fileNameIn)
        {
            if (string.IsNullOrEmpty(fileNameIn)) return fileNameIn;

            var qinvalid = Path.GetInvalidFileNameChars();
            var qchars = fileNameIn.ToCharArray();

            for (int qi = 0; qi < qchars.Length; qi += 1)
            {
                if (qchars[qi] == '\\' || qchars[qi] == '/' || Array.IndexOf(qinvalid, qchars[qi]) >= 0) qchars[qi] = '_';
            }

            var qfilename = new string(qchars);

            if (qfilename == "." || qfilename == "..") qfilename = qfilename.Replace('.', '_');

            return qfilename;
        }

        private void EnsureInsideExportPath(string path)
        {
            var qbase = Path.GetFullPath(string.IsNullOrEmpty(m_exportPath) ? "." : m_exportPath);
            // The trailing separator stops a sibling such as "export2" from passing as inside
            // "export". The comparison also ignores case.
            if (!qbase.EndsWith(Path.DirectorySeparatorChar.ToString())) qbase += Path.DirectorySeparatorChar;

            var qfull = Path.GetFullPath(path);

            if (!qfull.StartsWith(qbase, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Export file '" + path + "' lies outside the export folder");
            }
        }

        /// <summary>
        /// The export name uses backslashes as separators, which are mapped to the platform
        /// separator before combining. Missing folders are created, and an existing file is
        /// replaced because of FileMode.Create.
        /// </summary>
        protected void SerializeAny(string exportFileName, object obj)
        {
            var qserializer = new XmlSerializer(obj.GetType());

            var qexportPath = Path.Combine(m_exportPath, exportFileName.Replace('\\', Path.DirectorySeparatorChar));
            EnsureInsideExportPath(qexportPath);
            var qdir = Path.GetDirectoryName(qexportPath);

            if (!Directory.Exists(qdir))
            {
                Directory.CreateDirectory(qdir);
            }

            using (var qstream = new System.IO.FileStream(qexportPath, System.IO.FileMode.Create, System.IO.FileAccess.Write))
            {
                qserializer.Serialize(qstream, obj);
            }
        }
    }
}
