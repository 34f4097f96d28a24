/*
 * Maps a doctype XML element: its name, class name, whether it is localizable, its keys and the
 * document types it may contain.
 */
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [XmlRoot(ElementName = "doctype")]
    public class ELODocType
    {
        private string m_name = string.Empty;
        private string m_className = string.Empty;
        private ELODocKeyCollection m_keys = new ELODocKeyCollection();
        /// <summary>
        /// Defaults to true, so a document without a localizable element yields a localizable type.
        /// </summary>
        private bool m_isLocalizable = true;
        private ELODocTypeRefCollection m_mayContain = new ELODocTypeRefCollection();

        [XmlElement(ElementName = "name")]
        public string Name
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

        [XmlElement(ElementName = "classname")]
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

        [XmlElement(ElementName = "localizable")]
        public bool IsLocalizable
        {
            get
            {
                return m_isLocalizable;
            }
            set
            {
                m_isLocalizable = value;
            }
        }

        /// <summary>
        /// Keys and MayContain have only getters; XmlSerializer adds to the collections created
        /// here rather than assigning new ones, so these properties are never null.
        /// </summary>
        [XmlArray(ElementName = "keys"), XmlArrayItem(ElementName = "key")]
        public ELODocKeyCollection Keys
        {
            get
            {
                return m_keys;
            }
        }

        [XmlArray(ElementName = "maycontain"), XmlArrayItem(ElementName = "doctyperef")]
        public ELODocTypeRefCollection MayContain
        {
            get
            {
                return m_mayContain;
            }
        }
    }
}
