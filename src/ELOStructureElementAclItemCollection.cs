/*
 * List of ACL entries that XmlSerializer reads and writes with DocMaskStructureElementAclItems as
 * its root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [XmlRoot("DocMaskStructureElementAclItems")]
    public class ELOStructureElementAclItemCollection : List<ELOStructureElementAclItem>
    {
    }
}
