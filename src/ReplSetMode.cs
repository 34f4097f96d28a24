/*
 * Modes for changing a set of values, numbered 1, 2 and 4, with no zero member.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum ReplSetMode
    {
        Add = 1,
        Replace,
        Remove = 4,
    }
}
