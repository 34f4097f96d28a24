/*
 * Models a base folder read from or written to XML: a name, its localized captions and the
 * document types it may contain.
 */
using System;
using System.Xml.Serialization;
using System.Data.SqlTypes;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [XmlRoot("basefolder"), Serializable]
    public class ELOBaseFolder
    {
        private ELOCaptionCollection m_captions = new ELOCaptionCollection();
        private ELODocTypeRefCollection m_mayContain = new ELODocTypeRefCollection();
        private string m_name = string.Empty;


        /// <summary>
        /// Get-only, so XmlSerializer adds items to the collection created here instead of
        /// assigning a new one.
        /// </summary>
        [XmlArray("captions"), XmlArrayItem("caption")]
        public ELOCaptionCollection Captions
        {
            get
            {
                return m_captions;
            }
        }

        /// <summary>
        /// Returns the caption whose Language matches langCode ignoring case; otherwise the value
        /// taken while the result was still empty, normally the first caption's, or empty when
        /// there are none. With captions en "Folder" and de "Ordner", "DE" gives "Ordner" and "fr"
        /// gives "Folder".
        /// </summary>
        public string GetCaption(string langCode)
        {
            var result = string.Empty;
            // Search for lang
            foreach (var oneCaption in m_captions)
            {
                if (result == string.Empty) result = oneCaption.Value;
                if (string.Compare(oneCaption.Language, langCode, true) == 0)
                {
                    result = oneCaption.Value;
                    break;
                }
            }
            return result;
        }

        [XmlArray("maycontain"), XmlArrayItem("doctyperef")]
        public ELODocTypeRefCollection MayContain
        {
            get
            {
                return m_mayContain;
            }
        }

        [XmlElement("name")]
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
    }
}
