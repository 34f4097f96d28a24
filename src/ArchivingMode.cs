/*
 * Holds ArchivingMode, whose only member, Undefined, has the value zero.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum ArchivingMode
    {
        Undefined,
    }
}
