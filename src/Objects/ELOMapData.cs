/*
 * The map data (key/value pairs) of an object in one map domain.
 */
using System;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOMapData
    {
        public string ObjectId { get; set; }
        public string DomainName { get; set; }
        public ELOKeyValue[] KeyValues { get; set; }

        public ELOKeyValue[] GetKeyValues(bool includeEmpty)
        {
            throw new NotImplementedException();
        }
    }

    public class ELOKeyValue
    {
        public ELOKeyValue(KeyValue innerValue)
        {
            InnerValue = innerValue;
        }

        public KeyValue InnerValue { get; private set; }
        public string Key { get { return InnerValue.key; } }
        public string Value { get { return InnerValue.value; } }

        public string BaseName
        {
            get { throw new NotImplementedException(); }
        }

        public int LineIndex
        {
            get { throw new NotImplementedException(); }
        }
    }
}
