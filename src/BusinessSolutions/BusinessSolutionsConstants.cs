/*
 * Holds display strings grouped by solution (invoice, contract, personnel file, correspondence),
 * two upper-case correspondence key names and two prefixes. HRPersonnelFileHelper passes the
 * personnel-file strings as its own literals rather than these constants, so changing a value here
 * does not affect it.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    public class BusinessSolutionsConstants
    {
        // Invoice constants
        public const string INVOICE_DOCUMENT_MASK = "Invoice document";
        public const string INVOICE_FOLDER_MASK = "Incoming Invoice";
        // Contract constants
        public const string CONTRACT_FOLDER_MASK = "Contract";
        public const string CONTRACT_DOCUMENT_MASK = "Contract document";
        // Human Resources
        public const string PERSONNEL_FILE_MASK = "Personnel file";
        public const string PERSONNEL_FILE_DOCUMENT = "Personnel file document";

        // Correspondence
        public const string CORRESPONDENCE_MASK = "Correspondence";
        public const string CORRESPONDENCE_SENDER = "CORRESPONDENCE_SENDER";
        public const string CORRESPONDENCE_SUBJECT = "CORRESPONDENCE_SUBJECT";

        public const string INVOICE_ITEMS_PREFIX = "INVI_";
        public const string INVOICE_PREFIX = "INVOICE_";
    }
}
