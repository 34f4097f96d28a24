/*
 * Tab positions spaced ten apart, from Begin at 1 to AfterOrganize at 51, with nine unnamed values
 * between neighbours.
 */
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Scripting.JavaScript
{
    public enum TabPosition
    {
        Begin = 1,
        AfterFavorites = 11,
        AfterNew = 21,
        AfterView = 31,
        AfterOutput = 41,
        AfterOrganize = 51
    }
}
