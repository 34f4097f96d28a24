/*
 * Values of the COM class context flags that are used when creating COM objects.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Exchange
{
    public enum CLSCTX
    {
        // Fields
        CLSCTX_INPROC_SERVER = 1,
        CLSCTX_INPROC_HANDLER = 2,
        CLSCTX_LOCAL_SERVER = 4,
        CLSCTX_REMOTE_SERVER = 16,
        /// <summary>
        /// Combined values: CLSCTX_INPROC 3 is 1|2, CLSCTX_SERVER 21 is 1|4|16, and CLSCTX_ALL 23
        /// adds the in-process handler bit 2 to that.
        /// </summary>
        CLSCTX_INPROC = 3,
        CLSCTX_SERVER = 21,
        CLSCTX_ALL = 23,
    }
}
