/*
 * Transport entry whose constructor sets Type to "sord"; it adds an integer Mode and a
 * DisplayName.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System.Xml.Serialization;

    public class ELOTransportObject : ELOTransportEntry
    {
        public ELOTransportObject() : base()
        {
            this.Type = "sord";
        }

        public int Mode { get; set; }

        public string DisplayName { get; set; }
    }
}
