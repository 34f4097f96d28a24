/*
 * Holds string constants for automation-service work: three semicolon-separated lists of library
 * include names (a basic set, a larger set and a document-import set) and two search-mode tokens.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService
{
    public class ELOASConstants
    {
        public const string BASIC_INCLUDES = "lib_Class;lib_sol.common.IxUtils;lib_sol.common.ExceptionUtils";
        public const string ADVANCED_INCLUDES = "lib_Class;lib_handlebars;lib_moment;lib_sol.common.Cache;lib_sol.common.Config;lib_sol.common.IxUtils;lib_sol.common.Template;lib_sol.common.SordUtils;lib_sol.common.RepoUtils;lib_sol.common.FileUtils;lib_sol.common.StringUtils;lib_sol.common.UserUtils;lib_sol.common.WfUtils;lib_sol.common.ObjectUtils;lib_sol.common.ExceptionUtils;lib_sol.common.ObjectFormatter;lib_sol.common.Template;lib_sol.connector_xml.Utils;lib_sol.connector_xml.Converter";
        public const string DOCIMPORTER_INCLUDES = "lib_sol.connector_xml.DocumentImporter;lib_sol.invoice.as.InvoiceXmlImporter";

        /// <summary>
        /// ELOASRuleset.FromStream compares the ruleset's search mode with this exact,
        /// case-sensitive value to set Direct; TREEWALK, a lower-case "direct" or a missing mode
        /// all give Direct false.
        /// </summary>
        public const string SEARCH_DIRECT = "DIRECT";
        public const string SEARCH_TREEWALK = "TREEWALK";
    }
}
