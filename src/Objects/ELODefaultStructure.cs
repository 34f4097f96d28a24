/*
 * A default folder structure named in the user profile.
 */
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODefaultStructure
    {
        public string Name { get; set; }
        public string SettingName { get; set; }
    }

    public class ELODefaultStructureCollection : List<ELODefaultStructure>
    {
    }
}
