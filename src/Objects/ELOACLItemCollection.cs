/*
 * The access control items of an object, convertible to and from the client's AclItem array.
 */
using System.Collections.Generic;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [System.Serializable]
    public class ELOACLItemCollection : List<AclItem>
    {
        public ELOACLItemCollection()
        {
        }

        public static explicit operator ELOACLItemCollection(AclItem[] items)
        {
            ELOACLItemCollection result = new ELOACLItemCollection();
            if (items != null) result.AddRange(items);
            return result;
        }

        public static explicit operator AclItem[](ELOACLItemCollection items)
        {
            return items == null ? null : items.ToArray();
        }
    }
}
