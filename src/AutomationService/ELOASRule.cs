/*
 * Models one rule of a ruleset for XmlSerializer. The name, condition and script properties each
 * map to a child element with the same lower-case name, and an element that is absent leaves its
 * property null.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.AutomationService
{
    public class ELOASRule
    {
        private String m_name;
        private String m_condition;
        private String m_script;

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
        [XmlElement("condition")]
        public String Condition
        {
            get
            {
                return m_condition;
            }
            set
            {
                m_condition = value;
            }
        }
        /// <summary>
        /// Holds the element's text content. XmlSerializer decodes entities and CDATA, so the
        /// script can contain markup characters.
        /// </summary>
        [XmlElement("script")]
        public String Script
        {
            get
            {
                return m_script;
            }
            set
            {
                m_script = value;
            }
        }
    }
}
