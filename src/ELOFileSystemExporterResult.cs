using System;
using System.Collections.Generic;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// Classes of this type are returned from ELOFileSystemExporter::Export() function.
    /// </summary>
    public class ELOFileSystemExporterResult
    {
        /// <summary>
        /// The options which were given to the export operation.
        /// </summary>
        public ELOFileSystemExportOptions Options { get; set; }

        /// <summary>
        /// Erases all previous results.
        /// </summary>
        public void Clear()
        {
            ErrorObjects.Clear();
        }

        /// <summary>
        /// true if an error occured while performing the export operation.
        /// </summary>
        public bool IsError
        {
            get
            {
                if (ErrorObjects.Count > 0) return true;
                return false;
            }
        }

        /// <summary>
        /// A list of all objects which could not be exported as well as the exceptions which were thrown.
        /// </summary>
        public Dictionary<String, Exception> ErrorObjects { get; set; } = new Dictionary<string, Exception>();
    }
}
