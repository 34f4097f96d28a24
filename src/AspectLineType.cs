/*
 * Codes for the value type of an aspect line; the line's type field holds them.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum AspectLineType
    {
        Default = 0,
        Text = 3100,
        User = 3106,
        Integer = 3113,
        Double = 3116,
        FixedPointNumber = 3117,
        Relation = 3118,
        CheckBox = 3120,
        ISODateOnly = 3130,
        Time = 3131,
        ISODateTime = 3132,
    }
}
