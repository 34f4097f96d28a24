/*
 * Codes for the value type of an index line, all between 3000 and 3018, with 3017 unused.
 */
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum LineType
    {
        AZ = 3003,
        Date = 3001,
        Double = 3016,
        Float = 3015,
        ISODate = 3004,
        Integer = 3013,
        List = 3005,
        Long = 3014,
        Number = 3002,
        Number_F0 = 3008,
        Number_F1 = 3009,
        Number_F2 = 3010,
        Number_F4 = 3011,
        Number_F6 = 3012,
        Relation = 3018,
        Text = 3000,
        Thesaurus = 3007,
        /// <summary>
        /// Type_ID equals Text at 3000, so the two compare equal and a 3000 value may format as
        /// either name.
        /// </summary>
        Type_ID = 3000,
        Type_User = 3006,
    }
}
