/*
 * Lists document types under a doctypelist root and finds one by class name or by name, each
 * ignoring case and returning the first match or null.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [XmlRoot("doctypelist")]
    public class ELODocTypeCollection : List<ELODocType>
    {
        public ELODocType GetByClassName(string className)
        {
            ELODocType result = null;

            foreach (ELODocType item in this)
            {
                if (string.Compare(item.ClassName, className, true) == 0)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Searches Name only; ClassName is matched only by GetByClassName.
        /// </summary>
        public ELODocType this[string name]
        {
            get
            {
                ELODocType result = null;
                foreach (ELODocType item in this)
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
