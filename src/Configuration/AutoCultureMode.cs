/*
 * Chooses whether culture settings come from the server default or from the client default.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration
{
    public enum AutoCultureMode
    {
        UseServerDefault,
        UseClientDefault
    }
}
