/*
 * Wraps an ELO index server client ConfigRecord behind read/write properties. Every property reads
 * and writes the wrapped record directly, so changes made here and changes made through
 * InnerRecord act on the same object. HasClientInfo is a plain text test on the record's value.
 */
using System;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    public class ELOConfigRecord
    {
        /// <summary>
        /// Every property goes through this record, so it must be non-null before any of them is
        /// used; otherwise the access throws a NullReferenceException.
        /// </summary>
        private de.elo.ix.client.config.ConfigRecord m_innerRecord;

        public ELOConfigRecord(de.elo.ix.client.config.ConfigRecord cr)
        {
            m_innerRecord = cr;
        }
        /// <summary>
        /// This is a case-sensitive substring test on Value. A value containing "clientInfo"
        /// anywhere returns true, while null, empty or "ClientInfo" return false.
        /// </summary>
        public bool HasClientInfo()
        {
            if (!string.IsNullOrEmpty(Value))
            {
                if (Value.Contains("clientInfo"))
                {
                    return true;
                }
            }
            return false;
        }
        public string Component
        {
            get
            {
                return m_innerRecord.component;
            }
            set
            {
                m_innerRecord.component = value;
            }
        }
        public string GroupId
        {
            get
            {
                return m_innerRecord.groupId;
            }
            set
            {
                m_innerRecord.groupId = value;
            }
        }

        public string Key
        {
            get
            {
                return m_innerRecord.key;
            }
            set
            {
                m_innerRecord.key = value;
            }
        }

        public int Level
        {
            get
            {
                return m_innerRecord.level;
            }
            set
            {
                m_innerRecord.level = value;
            }
        }

        public string PackageName
        {
            get
            {
                return m_innerRecord.packageName;
            }
            set
            {
                m_innerRecord.packageName = value;
            }
        }

       

        public string Value
        {
            get
            {
                return m_innerRecord.value;
            }
            set
            {
                m_innerRecord.value = value;
            }
        }

        /// <summary>
        /// Setting this points every other property at the newly assigned record.
        /// </summary>
        public de.elo.ix.client.config.ConfigRecord InnerRecord
        {
            get
            {
                return m_innerRecord;
            }
            set
            {
                m_innerRecord = value;
            }
        }


    }
}
