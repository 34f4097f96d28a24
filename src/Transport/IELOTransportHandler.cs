/*
 * A handler that is given any item as object and reports a bool result from HandleItem.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Transport
{
    public interface IELOTransportHandler
    {
        bool HandleItem(object item);
    }
}
