// The "search" part of an automation-service ruleset XML, as ELOASRulesetBase.Search reads it.
using System;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService
{
    public class ELOASSearch
    {
        private String m_mode;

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
    }
}
