/*
 * Stores aspect-line wrappers keyed by string and also lets the same object serve as an
 * IDictionary of raw AspectLine values. The explicit interface members wrap incoming AspectLine
 * values in new ELOAspectLine objects on the way in and unwrap them on the way out, so both views
 * share one set of entries. Keys use the default Dictionary comparer, which is case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOAspectLineCollection : Dictionary<string, ELOAspectLine>,
                                   IDictionary<string, AspectLine>
    {
        AspectLine IDictionary<string, AspectLine>.this[string key]
        {
            get => (AspectLine)this[key];
            // Setting stores a new wrapper around the value; a null value becomes a fresh Text
            // line through the wrapper constructor.
            set => this[key] = new ELOAspectLine(value);
        }

        ICollection<string> IDictionary<string, AspectLine>.Keys => Keys;

        /// <summary>
        /// Builds a new list on each call, so adding to or removing from that list does not change
        /// the dictionary.
        /// </summary>
        ICollection<AspectLine> IDictionary<string, AspectLine>.Values => Values.Select(i => (AspectLine)i).ToList();

        int ICollection<KeyValuePair<string, AspectLine>>.Count => Count;

        bool ICollection<KeyValuePair<string, AspectLine>>.IsReadOnly => false;


        void IDictionary<string, AspectLine>.Add(string key, AspectLine value)
        {
            Add(key,new ELOAspectLine(value));
        }

        void ICollection<KeyValuePair<string, AspectLine>>.Add(KeyValuePair<string, AspectLine> item)
        {
            Add(item.Key, new ELOAspectLine(item.Value));
        }

        void ICollection<KeyValuePair<string, AspectLine>>.Clear()
        {
            Clear();
        }

        /// <summary>
        /// Matches on the key only; the value carried in item is ignored.
        /// </summary>
        bool ICollection<KeyValuePair<string, AspectLine>>.Contains(KeyValuePair<string, AspectLine> item)
        {
            return ContainsKey(item.Key);
        }

        bool IDictionary<string, AspectLine>.ContainsKey(string key)
        {
            return ContainsKey(key);
        }

        void ICollection<KeyValuePair<string, AspectLine>>.CopyTo(KeyValuePair<string, AspectLine>[] array, int arrayIndex)
        {
        }

        IEnumerator<KeyValuePair<string, AspectLine>> IEnumerable<KeyValuePair<string, AspectLine>>.GetEnumerator()
        {
            foreach (var entry in this)
            {
                // Yield a KeyValuePair where the value is an AspectLine
                yield return new KeyValuePair<string, AspectLine>(entry.Key, (AspectLine)entry.Value);
            }
        }

        bool IDictionary<string, AspectLine>.Remove(string key)
        {
            return Remove(key);
        }

        /// <summary>
        /// Removes by key alone, whatever value item carries.
        /// </summary>
        bool ICollection<KeyValuePair<string, AspectLine>>.Remove(KeyValuePair<string, AspectLine> item)
        {
            return Remove(item.Key);
        }

        bool IDictionary<string, AspectLine>.TryGetValue(string key, out AspectLine value)
        {
            ELOAspectLine eloValue;
            if (TryGetValue(key, out eloValue))
            {
                value = (AspectLine)eloValue;
                return true;
            }
            value = null;
            return false;
        }
    }
}
