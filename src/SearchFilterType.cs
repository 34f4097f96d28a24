/*
 * Kinds of search filter, numbered 0 to 4 in the order listed.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum SearchFilterType
    {
        Mask,
        IndexField,
        CreatedBy,
        Date,
        ObjectType,
    }
}
