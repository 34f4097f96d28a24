// Stand-in: the "search" part of an automation-service ruleset XML, as ELOASRulesetBase.Search
// deserializes it. Reconstructed from its siblings (ELOASRule, ELOASInclude) and ELOASConstants
// (SEARCH_DIRECT / SEARCH_TREEWALK); not taken from any published definition.
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService
{
    public class ELOASSearch
    {
        private String m_name;
        private String m_value;
        private String m_mask;
        private String m_max;
        private String m_mode;

        /// <summary>Index field the search looks at.</summary>
        [XmlElement("name")]
        public String Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>Value the index field must have.</summary>
        [XmlElement("value")]
        public String Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        /// <summary>Keywording form (mask) the found entries must use, if any.</summary>
        [XmlElement("mask")]
        public String Mask
        {
            get
            {
                return m_mask;
            }
            set
            {
                m_mask = value;
            }
        }

        /// <summary>Maximum number of entries one run processes.</summary>
        [XmlElement("max")]
        public String Max
        {
            get
            {
                return m_max;
            }
            set
            {
                m_max = value;
            }
        }

        /// <summary>Search mode: ELOASConstants.SEARCH_DIRECT or ELOASConstants.SEARCH_TREEWALK.</summary>
        [XmlElement("mode")]
        public String Mode
        {
            get
            {
                return m_mode;
            }
            set
            {
                m_mode = value;
            }
        }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }
}
