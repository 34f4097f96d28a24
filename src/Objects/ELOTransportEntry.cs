/*
 * Plain data holder pairing a GUID with a type string; ELOTransportObject derives from it.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System.Xml.Serialization;

    public class ELOTransportEntry
    {
        public string Guid { get; set; }
        public string Type { get; set; }
    }
}
