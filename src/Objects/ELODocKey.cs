/*
 * Describes one key of a document type as loaded from XML, with a caption attribute, optional
 * localized captions and a name that may carry an index in brackets. The helper methods split such
 * a name, so "ADDRESS[2]" gives inner name "ADDRESS" and part "2", and they choose which caption
 * to show.
 */
using System;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [XmlRoot(ElementName = "key")]
    public class ELODocKey
    {
        string m_caption = string.Empty;
        private ELOCaptionCollection m_captions = new ELOCaptionCollection();
        string m_name = string.Empty;
        string m_groupName = string.Empty;

        [XmlAttribute(AttributeName = "caption")]
        public string Caption
        {
            get
            {
                return m_caption;
            }
            set
            {
                m_caption = value;
            }
        }

        [XmlArray(ElementName = "captions"), XmlArrayItem(ElementName = "caption")]
        public ELOCaptionCollection Captions
        {
            get
            {
                return m_captions;
            }
        }

        /// <summary>
        /// True when both brackets occur anywhere in the name; their order is not checked.
        /// </summary>
        public bool IsArrayType()
        {
            var result = false;
            if (m_name.IndexOf("[") != -1 && m_name.IndexOf("]") != -1)
                result = true;
            return result;

        }
        public string GetCaption()
        {
            var result = m_caption;
            // The caption attribute wins; only when it is empty does the first entry of Captions
            // supply the text.
            if (result == string.Empty && m_captions.Count > 0)
            {
                result = m_captions[0].Value;
            }
            return result;
        }

        public string GetInnerName()
        {
            if (IsArrayType()) return m_name.Substring(0, m_name.IndexOf("["));
            else return m_name;
        }

        public string GetPartName()
        {
            // Takes the text between the first '[' and the next ']'; if a ']' appears only before
            // the '[', Substring throws.
            if (IsArrayType())
            {
                var part = m_name.Substring(m_name.IndexOf("[") + 1);
                part = part.Substring(0, part.IndexOf("]"));
                return part;
            }
            else
                return string.Empty;
        }

        [XmlAttribute(AttributeName = "groupname")]
        public string GroupName
        {
            get
            {
                return m_groupName;
            }
            set
            {
                m_groupName = value;
            }
        }

        [XmlAttribute(AttributeName = "name")]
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
