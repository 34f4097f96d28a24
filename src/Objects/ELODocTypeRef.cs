/*
 * Refers to a document type by class name and file extension, both read from attributes of a
 * doctyperef element.
 */
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [XmlRoot("doctyperef")]
    public class ELODocTypeRef
    {
        /// <summary>
        /// Both fields start empty, so an attribute missing from the XML reads back as an empty
        /// string, not null.
        /// </summary>
        string m_className = string.Empty;
        string m_extension = string.Empty;

        [XmlAttribute("classname")]
        public string ClassName
        {
            get
            {
                return m_className;
            }
            set
            {
                m_className = value;
            }
        }

        [XmlAttribute("extension")]
        public string Extension
        {
            get
            {
                return m_extension;
            }
            set
            {
                m_extension = value;
            }
        }
    }
}
