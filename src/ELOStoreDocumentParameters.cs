/*
 * Carries the inputs for storing a document: content and signature file names or streams, naming,
 * dates, keywording form name with index and value arrays, free metadata, parent, ACL text,
 * version data, checksum and full-text flags, and a transfer status. Instances come from the
 * parameterless constructor with initialisers, from the positional constructor, or from
 * NewFileUpload, which fills only file name, parent and short name. The constructors differ in
 * their defaults: only the positional one makes Metadata keys ignore case.
 */
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System;
using System.Collections.Generic;
using System.IO;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELOStoreDocumentParameters
    {

        private string m_altFileName = null;
        public string AltFileName
        {
            get { return m_altFileName; }
            set { m_altFileName = value; }
        }

        /// <summary>
        /// Starts as Undefined rather than any concrete mode.
        /// </summary>
        private ArchivingMode m_archivingMode = ArchivingMode.Undefined;
        public ArchivingMode ArchivingMode
        {
            get { return m_archivingMode; }
            set { m_archivingMode = value; }
        }

        private string m_arcPath = null;
        public string ArcPath
        {
            get { return m_arcPath; }
            set { m_arcPath = value; }
        }

        private bool m_buildCheckSum = false;
        public bool BuildCheckSum
        {
            get { return m_buildCheckSum; }
            set { m_buildCheckSum = value; }
        }

        private string m_versionComment = null;

        public string VersionComment
        {
            get { return m_versionComment; }
            set { m_versionComment = value; }
        }

        private string m_versionNumber = null;

        public string VersionNumber
        {
            get { return m_versionNumber; }
            set { m_versionNumber = value; }
        }

        private string m_docFileName = "";
        public string DocFileName
        {
            get { return m_docFileName; }
            set { m_docFileName = value; }
        }

        private Stream m_docFileStream = null;
        public Stream DocFileStream
        {
            get { return m_docFileStream; }
            set { m_docFileStream = value; }
        }

        private string m_docPathID = null;
        public string DocPathID
        {
            get { return m_docPathID; }
            set { m_docPathID = value; }
        }

        private DateTime? m_expiryDate = null;
        public DateTime? ExpiryDate
        {
            get { return m_expiryDate; }
            set { m_expiryDate = value; }
        }

        /// <summary>
        /// FullText, FullTextDone and TruncateFields have a third state, null, meaning not set,
        /// which is distinct from false.
        /// </summary>
        private bool? m_fullText = null;
        public bool? FullText
        {
            get { return m_fullText; }
            set { m_fullText = value; }
        }

        private bool? m_fullTextDone = null;
        public bool? FullTextDone
        {
            get { return m_fullTextDone; }
            set { m_fullTextDone = value; }
        }

        private string m_md5CheckSum = null;
        public string MD5CheckSum
        {
            get
            {
                return m_md5CheckSum;
            }
            set
            {
                m_md5CheckSum = value;
            }
        }

        private string m_sigFileName = "";
        public string SigFileName
        {
            get { return m_sigFileName; }
            set { m_sigFileName = value; }
        }


        private Stream m_sigFileStream = null;
        public Stream SigFileStream
        {
            get { return m_sigFileStream; }
            set { m_sigFileStream = value; }
        }

        private string m_shortName = "";
        public string ShortName
        {
            get { return m_shortName; }
            set { m_shortName = value; }
        }

        private string m_spaceGUID = null;
        public string SpaceGUID
        {
            get { return m_spaceGUID; }
            set { m_spaceGUID = value; }
        }

        private string m_memoText = "";
        public string MemoText
        {
            get { return m_memoText; }
            set { m_memoText = value; }
        }


        /// <summary>
        /// DateTime.Now is read as each instance is built, so InsertDate and ExternalDate default
        /// to local creation time and may differ slightly from each other.
        /// </summary>
        private DateTime m_insertDate = DateTime.Now;
        public DateTime InsertDate
        {
            get { return m_insertDate; }
            set { m_insertDate = value; }
        }


        private DateTime m_externalDate = DateTime.Now;
        public DateTime ExternalDate
        {
            get { return m_externalDate; }
            set { m_externalDate = value; }
        }


        private string m_keywordingFormName = "";
        public string KeywordingFormName
        {
            get { return m_keywordingFormName; }
            set { m_keywordingFormName = value; }
        }


        /// <summary>
        /// Both keywording arrays start empty so their length can be read without a null check. The
        /// setters accept null.
        /// </summary>
        private string[] m_keywordingFormIndexes = new string[]{};
        public string[] KeywordingFormIndexes
        {
            get { return m_keywordingFormIndexes; }
            set { m_keywordingFormIndexes = value; }
        }


        private string[] m_keywordingFormValues = new string[]{};
        public string[] KeywordingFormValues
        {
            get { return m_keywordingFormValues; }
            set { m_keywordingFormValues = value; }
        }

        /// <summary>
        /// With the parameterless constructor, keys compare exactly, so "Title" and "title" are
        /// separate entries.
        /// </summary>
        private Dictionary<string, object> m_metaData = new Dictionary<string, object>();

        public Dictionary<string, object> Metadata
        {
            get { return m_metaData; }
            set { m_metaData = value; }
        }

        private bool m_keywordingMultiDataValues = false;
        public bool KeywordingMultiDataValues
        {
            get { return m_keywordingMultiDataValues; }
            set { m_keywordingMultiDataValues = value; }
        }



        private string m_parentGuid = "";
        public string ParentGuid
        {
            get { return m_parentGuid; }
            set { m_parentGuid = value; }
        }


        private string m_aclItems = "";
        public string AclItems
        {
            get { return m_aclItems; }
            set { m_aclItems = value; }
        }

        ELORepositoryNode m_repNodePrototype = null;
        public ELORepositoryNode RepNodePrototype
        {
            get { return m_repNodePrototype; }
            set { m_repNodePrototype = value; }
        }


        /// <summary>
        /// Each instance gets its own status object unless one is assigned.
        /// </summary>
        private ELOTransferStatus m_transferStatus = new ELOTransferStatus();
        public ELOTransferStatus TransferStatus
        {
            get { return m_transferStatus; }
            set { m_transferStatus = value; }
        }

        private bool? m_truncateFields = null;
        public bool? TruncateFields
        {
            get { return m_truncateFields; }
            set { m_truncateFields = value; }
        }

        private string m_userID = null;
        public string UserID
        {
            get { return m_userID; }
            set { m_userID = value; }
        }

        /// <summary>
        /// Keeps every initialiser default, including the case-sensitive Metadata dictionary.
        /// </summary>
        public ELOStoreDocumentParameters()
        {
            // nothing to do here
        }

        /// <summary>
        /// Assigns the given values, nulls included, over the defaults. Fields not in the list,
        /// such as streams, checksum, version and flags, keep their initialisers. Metadata is
        /// replaced by an empty dictionary that ignores case by the current culture.
        /// </summary>
        public ELOStoreDocumentParameters(string docFileName, string sigFileName, string shortName, string memoText,
                                          DateTime insertDate, DateTime externalDate, string keywordingFormName,
                                          string[] keywordingFormIndexes, string[] keywordingFormValues, string parentGuid,
                                          string aclItems, ELOTransferStatus transferStatus)
        {
            m_docFileName = docFileName;
            m_sigFileName = sigFileName;
            m_shortName = shortName;
            m_memoText = memoText;
            m_insertDate = insertDate;
            m_externalDate = externalDate;
            m_keywordingFormName = keywordingFormName;
            m_keywordingFormIndexes = keywordingFormIndexes;
            m_keywordingFormValues = keywordingFormValues;
            m_parentGuid = parentGuid;
            m_aclItems = aclItems;
            m_transferStatus = transferStatus;
            m_metaData = new Dictionary<string, object>(StringComparer.CurrentCultureIgnoreCase);
        }
        
        /// <summary>
        /// Throws for a null or empty fileName. For example, "C:\docs\report.pdf" gives ShortName
        /// "report". A null second argument is stored as ParentGuid, replacing the empty default.
        /// This uses the parameterless constructor, so Metadata stays case-sensitive.
        /// </summary>
        public static ELOStoreDocumentParameters NewFileUpload(string fileName, string arcPathOrParentId = null)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName is null");
            return new ELOStoreDocumentParameters
            {
                DocFileName = fileName,
                ParentGuid = arcPathOrParentId,
                ShortName = Path.GetFileNameWithoutExtension(fileName)
            };
        }

    }
}
