/*
 * Result of a transport object: OK is 0, Error 1 and Warning 2, the same numbers as ResponseCode.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public enum TransportObjectResultCode
    {
        OK = 0,
        Error = 1,
        Warning = 2,

    }
}
