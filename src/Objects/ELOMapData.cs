/*
 * The map data (key/value pairs) of an object in one map domain.
 */
using System;
using System.Linq;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    [Serializable]
    public class ELOMapData
    {
        public string ObjectId { get; set; }
        public string DomainName { get; set; }
        public ELOKeyValue[] KeyValues { get; set; }

        /// <summary>The pairs, without those of an empty value unless includeEmpty.</summary>
        public ELOKeyValue[] GetKeyValues(bool includeEmpty)
        {
            return (KeyValues ?? new ELOKeyValue[0]).Where(kv => includeEmpty || !string.IsNullOrEmpty(kv.Value)).ToArray();
        }
    }

    [Serializable]
    public class ELOKeyValue
    {
        public ELOKeyValue(KeyValue innerValue)
        {
            InnerValue = innerValue;
        }

        public KeyValue InnerValue { get; private set; }
        public string Key { get { return InnerValue.key; } }
        public string Value { get { return InnerValue.value; } }

        /// <summary>The key without its line number, e.g. "ITEM" of "ITEM2".</summary>
        public string BaseName
        {
            get { return ELOTools.ExtractBaseName(Key); }
        }

        /// <summary>The line number at the end of the key, e.g. 2 of "ITEM2"; 0 without one.</summary>
        public int LineIndex
        {
            get { return ELOTools.ExtractNumberRight(Key) ?? 0; }
        }
    }
}
