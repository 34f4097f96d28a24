/*
 * Bits naming what a store can do, from Archive (1) to Scripting (1024).
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [Flags]
    public enum StoreCapabilities
    {
        None = 0,
        Archive = 1,
        Search = 2,
        Scan = 4,
        Tasks = 8,
        Checkout = 16,
        Clipboard = 32,
        Export = 64,
        Import = 128,
        Administration = 256,
        NoCredentials = 512,
        Scripting = 1024,
        /// <summary>
        /// All is 1535, which is every bit except NoCredentials (512), so All | NoCredentials gives
        /// 2047.
        /// </summary>
        All = 1535
    }
}
