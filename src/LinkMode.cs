/*
 * Link kinds where Table repeats Default's zero, which makes CrossLink 1 and Pair 2.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum LinkMode
    {
        Default,
        Table = 0,
        CrossLink,
        Pair,
    }
}
