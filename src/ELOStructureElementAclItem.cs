/*
 * XML-serialisable ACL entry for a structure element, stored as a DocMaskStructureElementAcl
 * element whose condition, user or group id, rights and type are attributes rather than child
 * elements.
 */
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [XmlRoot("DocMaskStructureElementAcl")]
    public class ELOStructureElementAclItem
    {
        [XmlAttribute("condition")]
        public string Condition { get; set; }
        [XmlAttribute("userOrGroupId")]
        public string UserOrGroupId { get; set; }
        [XmlAttribute("rights")]
        public string Rights { get; set; }
        [XmlAttribute("type")]
        public string ItemType { get; set; }
    }
}
