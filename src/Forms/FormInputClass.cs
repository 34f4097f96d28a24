/*
 * Input size classes numbered 0 to 4, rising with the number in each name.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms
{
    public enum FormInputClass
    {
        Input50 = 0,
        Input70 = 1,
        Input100 = 2,
        Input150 = 3,
        Input200 = 4,
    };
}
