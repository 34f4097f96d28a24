/*
 * Declares the ole32 CoCreateInstance entry point so managed code can create a COM object from a
 * class identifier and an interface identifier, with the HRESULT returned as an unsigned integer.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;


namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Exchange
{
    public class NativeMethods
    {
        [DllImport("ole32.Dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern uint CoCreateInstance(ref Guid clsid, [MarshalAs(UnmanagedType.IUnknown)] object inner, CLSCTX context, ref Guid uuid, [MarshalAs(UnmanagedType.IUnknown)] out object rReturnedComObject);
    }
}
