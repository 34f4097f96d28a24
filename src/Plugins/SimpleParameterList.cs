/*
 * A list of loosely typed parameters that can be rendered as JSON or as one delimited string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public class SimpleParameterList : List<object>
    {
        public SimpleParameterList()
        {
        }

        public SimpleParameterList(IEnumerable<object> objects)
        {
            AddRange(objects);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return ToString("|");
        }
        /// <summary>
        /// Null entries become empty strings, so the delimiters still mark their positions. For
        /// example, entries 1, null and "a" joined with "|" give "1||a".
        /// </summary>
        public string ToString(string delimiter)
        {
            string[] strings = new string[Count];
            for (int i = 0; i < strings.Length; i++)
            {
                if (this[i] != null)
                    strings[i] = this[i].ToString();
                else
                    strings[i] = string.Empty;
            }

            return string.Join(delimiter, strings);
        }
    }
}
