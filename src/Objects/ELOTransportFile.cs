/*
 * Empty class with no members, carrying no data or behaviour.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System.Xml.Serialization;
    
    public class ELOTransportFile
    {

    }
}
