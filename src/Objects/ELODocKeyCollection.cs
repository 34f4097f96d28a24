/*
 * Holds the keys of a document type and finds them by full name or by inner name, comparing
 * without regard to case.
 */
using System.Xml.Serialization;
using EloixClient.IndexServer;
using System.Collections.Generic;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [XmlRoot("keys")]
    public class ELODocKeyCollection : List<ELODocKey>
    {
        /// <summary>
        /// Gathers every key whose name before any '[' matches, in list order, so "ADDR", "ADDR[1]"
        /// and "ADDR[2]" all match "addr"; an empty array comes back when none do.
        /// </summary>
        public ELODocKey[] CollectKeys(string innerName)
        {
            System.Collections.ArrayList keys = new System.Collections.ArrayList();

            foreach (ELODocKey key in this)
            {
                if (string.Compare(key.GetInnerName(), innerName, true) == 0)
                {
                    keys.Add(key);
                }
            }

            return (ELODocKey[])keys.ToArray(typeof(ELODocKey));
        }

        /// <summary>
        /// Returns the first key whose whole name matches, or null.
        /// </summary>
        public ELODocKey this[string name]
        {
            get
            {
                ELODocKey result = null;
                foreach (ELODocKey item in this)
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
