/*
 * Carries the options for exporting repository content to the file system or a zip archive, and
 * turns collected metadata into CSV. ELOFileSystemExportOptions creates its own
 * ELOExportToZipContext pointing back at itself, so the context reads the CSV quote and delimiter
 * settings from those options. The context's DataSet is written one CSV per table, either as
 * entries of a ZipOutputStream or as Metadata_ files in a folder, and both routes share
 * ExportTableToWriter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Ionic.Zip;

using EloixClient.IndexServer;
using System.Diagnostics;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOExportToZipContext
    {
        public ELOExportToZipContext(ELOFileSystemExportOptions options)
        {
            this.Metadata = new DataSet();
            this.Options = options;
        }

        public DataSet Metadata { get; set; }
        public ELOFileSystemExportOptions Options { get; set; }

        /// <summary>
        /// Each table becomes a zip entry named after it. The CSV is rendered into memory first and
        /// copied into the entry once the writer has flushed.
        /// </summary>
        public void ExportMetadata(ZipOutputStream zos)
        {
            foreach (DataTable qtable in this.Metadata.Tables)
            {
                zos.PutNextEntry(qtable.TableName + ".csv");

                using (var qmemStream = new MemoryStream())
                {
                    using (var qwriter = new StreamWriter(qmemStream, Encoding.UTF8))
                    {
                        this.ExportTableToWriter(qwriter, qtable);

                        qmemStream.Seek(0, SeekOrigin.Begin);
                        zos.Write(qmemStream.ToArray(), 0, (int)qmemStream.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Files are named Metadata_&lt;table&gt;.csv and overwritten. An empty exportDir leaves
        /// the name relative to the current directory.
        /// </summary>
        public void ExportMetadata(string exportDir)
        {
            foreach (DataTable qtable in this.Metadata.Tables)
            {
                var qcsvfile = "Metadata_" + qtable.TableName + ".csv";

                if (!string.IsNullOrEmpty(exportDir)) qcsvfile = Path.Combine(exportDir, qcsvfile);

                using (var qwriter = new StreamWriter(qcsvfile, false, Encoding.UTF8))
                {
                    this.ExportTableToWriter(qwriter, qtable);
                }
            }
        }

        /// <summary>
        /// Puts a CSV value in the export's quotes; a quote inside the value is doubled, so the row stays whole.
        /// </summary>
        private String QuoteCSVValue(String value)
        {
            return this.Options.CSVQuotes + value.Replace(this.Options.CSVQuotes, this.Options.CSVQuotes + this.Options.CSVQuotes) + this.Options.CSVQuotes;
        }

        /// <summary>
        /// Column captions form the header line, and the qcols array is reused for each row.
        /// Quoting applies only when CSVQuotes is non-empty; without it a value containing the
        /// delimiter is written unchanged.
        /// </summary>
        public void ExportTableToWriter(StreamWriter writer, DataTable table)
        {
            var qcols = new String[table.Columns.Count];

            for (int qi = 0; qi < qcols.Length; qi += 1)
            {
                qcols[qi] = table.Columns[qi].Caption;

                if (!string.IsNullOrEmpty(this.Options.CSVQuotes))
                {
                    qcols[qi] = QuoteCSVValue(qcols[qi]);
                }
            }

            writer.WriteLine(
                        String.Join(this.Options.CSVDelimiter, qcols)
                        );

            foreach (DataRow qrow in table.Rows)
            {
                for (int qi = 0; qi < qcols.Length; qi += 1)
                {
                    var qvalue = qrow[qi];

                    // Null and DBNull become empty text, and DateTime keeps only the day in
                    // dd.MM.yyyy form. Everything else goes through Convert.ToString with the
                    // current culture.
                    if (qvalue == null) qvalue = string.Empty;
                    else if (Convert.IsDBNull(qvalue)) qvalue = string.Empty;
                    else if (qvalue is DateTime) qvalue = ((DateTime)qvalue).ToString("dd.MM.yyyy");
                    else qvalue = Convert.ToString(qvalue);

                    qcols[qi] = (string)qvalue;

                    if (!string.IsNullOrEmpty(this.Options.CSVQuotes))
                    {
                        qcols[qi] = QuoteCSVValue(qcols[qi]);
                    }
                }

                writer.WriteLine(
                    String.Join(this.Options.CSVDelimiter, qcols)
                    );
            }

            // Required for the zip route, which reads the MemoryStream before the writer is
            // disposed; without it the entry could be missing buffered text.
            writer.Flush();
        }
    }

    public class ELOFileSystemExportOptions
    {
        public List<string> RootObjectIDs { get; set; } = new List<string>();

        public bool ExportSubFolders { get; set; } = true;

        public bool ExportObjIdInFileName { get; set; } = false;

        public string ZipPassword { get; set; } = null;

        public ELOFileSystemExportOptions()
        {
            // The context is created here with a reference back to these options, so changing
            // CSVQuotes or CSVDelimiter later still affects CSV output.
            this.Context = new ELOExportToZipContext(this);
            this.CSVQuotes = "\"";
            this.CSVDelimiter = ";";
            this.NameFilterDocuments = true;
            this.NameFilterFolders = false;
            this.IncludeObjectList = false;
            this.IncludeMetadata = false;
            // Keys compare case-insensitively under the current culture.
            this.AdditionalFiles = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        }

        public Dictionary<string, string> AdditionalFiles { get; set; }

        /// <summary>
        /// Reads the first root or null when there is none. Setting it replaces the whole list with
        /// that single value, even null.
        /// </summary>
        public string RootObjectID
        {
            get { return this.RootObjectIDs.Count > 0 ? this.RootObjectIDs[0] : null; }
            set
            {
                this.RootObjectIDs.Clear();
                this.RootObjectIDs.Add(value);
            }
        }
        public string ExportFileName { get; set; }

        public bool IncludeMetadata { get; set; }

        public bool IncludeObjectList { get; set; }

        internal ELOExportToZipContext Context { get; set; }

        public string CSVDelimiter { get; set; }
        public string CSVQuotes { get; set; }


        public object StateObject { get; set; }
        public HandleFileSystemExport Handler { get; set; }
        public HandleExportFunction ExportFunction { get; set; }

        public HandleFilterFunction FilterFunction { get; set; }

        public Regex NameFilter { get; set; }
        public bool ExcludeFilter { get; set; }
        public bool NameFilterDocuments { get; set; }
        public bool NameFilterFolders { get; set; }
        public string SearchId { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool? m_useZip64 = null;

        public bool? UseZip64 { get => m_useZip64; set => m_useZip64 = value; }
    }
}
