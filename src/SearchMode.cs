/*
 * Search option bits; Default is zero, so it means that no option is set.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    [Flags]
    public enum SearchMode
    {
        Default = 0,
        And = 1,
        Or = 2,
        ISearch = 4,
        RegisteredFunction = 8,
        Notes = 16,
    }
}
