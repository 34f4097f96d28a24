/*
 * Holds the doctyperef entries listed inside a maycontain element.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [XmlRoot("maycontain")]
    public class ELODocTypeRefCollection : List<ELODocTypeRef>
    {
    }
}
