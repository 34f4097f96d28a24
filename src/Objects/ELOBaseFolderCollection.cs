/*
 * Adds lookup of a base folder by name, ignoring case; the first match is returned, and null when
 * none matches.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOBaseFolderCollection : List<ELOBaseFolder>
    {
        public ELOBaseFolder this[string name]
        {
            get
            {
                ELOBaseFolder result = null;
                foreach (ELOBaseFolder item in this)
                {
                    if (string.Compare(item.Name, name, true) == 0)
                    {
                        result = item;
                        break;
                    }
                }
                return result;
            }
        }
    }
}
