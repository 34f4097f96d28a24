/*
 * The colours that the server defines for marking objects.
 */
using System;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// Holds one colour's ID and Name; lookups in ELOColorList compare against these two
    /// properties.
    /// </summary>
    public class ELOColor
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Both lookups return the first matching entry, or null when none matches.
    /// </summary>
    public class ELOColorList : List<ELOColor>
    {
        public ELOColor GetByID(int id)
        {
            return Find(c => c.ID == id);
        }

        public ELOColor GetByName(string name)
        {
            // Names compare ordinally without case, so "red" finds "Red"; a null name matches an
            // entry whose Name is null.
            return Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
