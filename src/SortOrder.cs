/*
 * Sort orders numbered 0 to 6; Manual is 0, and the inverse variants follow the forward ones.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum SortOrder
    {
        Manual,
        Alphabetic,
        ExternalDate,
        InsertDate,
        ExternalDateInverse,
        InsertDateInverse,
        AlphabeticInverse,
    }
}
