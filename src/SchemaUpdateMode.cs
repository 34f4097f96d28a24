/*
 * Flag bits for schema updates; None clears both, and Xpo and Internal may combine to 3.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [Flags]
    public enum SchemaUpdateMode
    {
        None = 0,
        Xpo = 1,
        Internal = 2
    }
}
