/*
 * Outcome of a plugin call: OK is 0, Error 1 and Warning 2, matching TransportObjectResultCode.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public enum ResponseCode
    {
        OK = 0,
        Error = 1,
        Warning = 2,

    }
}
