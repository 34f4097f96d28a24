// The variables that ExpressionParser reads when it evaluates expressions or replaces variables.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Belveza.Parsers.Expressions
{
    /// <summary>
    /// Variables by name, for example "[BELNR]" or "{Object.Name}". The brackets are part of the
    /// name, and names are compared case-insensitively.
    /// </summary>
    public class ExpressionDictionary
    {
        private Dictionary<string, object> m_items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private List<string> m_missingItems = new List<string>();

        /// <summary>
        /// Gets or sets a variable. Reading a missing variable returns null and records its name
        /// in MissingItems.
        /// </summary>
        public object this[string name]
        {
            get
            {
                object value;
                TryGetValue(name, out value);
                return value;
            }
            set { m_items[name] = value; }
        }

        /// <summary>
        /// Gets the number of variables.
        /// </summary>
        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// Gets the names of the variables that were looked up but not found, each once.
        /// </summary>
        public List<string> MissingItems
        {
            get { return m_missingItems; }
        }

        /// <summary>
        /// Adds a variable; throws if the name already exists.
        /// </summary>
        public void Add(string name, object value)
        {
            m_items.Add(name, value);
        }

        /// <summary>
        /// Tells whether a variable exists.
        /// </summary>
        public bool ContainsKey(string name)
        {
            return m_items.ContainsKey(name);
        }

        /// <summary>
        /// Adds the public fields and readable properties of an object as variables named
        /// bracket + prefix + "." + member + closing bracket, for example "{Object.Name}"; without
        /// a prefix just "{name}". A member whose getter throws is left out.
        /// </summary>
        /// <param name="obj">The object; null adds nothing.</param>
        /// <param name="prefix">The alias before the member name, or null.</param>
        /// <param name="bracket">The opening bracket: "{", "[", "(" or "&lt;"; the closing one is matched.</param>
        /// <param name="overwrite">True replaces existing variables, false keeps them.</param>
        public void AddObject(object obj, string prefix, string bracket, bool overwrite)
        {
            if (obj == null)
                return;

            string open = bracket ?? string.Empty;
            string close = open;
            switch (open)
            {
                case "{": close = "}"; break;
                case "[": close = "]"; break;
                case "(": close = ")"; break;
                case "<": close = ">"; break;
            }
            string start = open + (string.IsNullOrEmpty(prefix) ? string.Empty : prefix + ".");

            Type type = obj.GetType();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                setMember(start + field.Name + close, field.GetValue(obj), overwrite);
            }
            foreach (PropertyInfo prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!prop.CanRead || prop.GetIndexParameters().Length > 0 || prop.GetGetMethod() == null)
                    continue;

                object value;
                try
                {
                    value = prop.GetValue(obj, null);
                }
                catch (TargetInvocationException)
                {
                    continue;
                }
                setMember(start + prop.Name + close, value, overwrite);
            }
        }

        /// <summary>
        /// Looks a variable up; a missing one is recorded in MissingItems.
        /// </summary>
        internal bool TryGetValue(string name, out object value)
        {
            if (m_items.TryGetValue(name, out value))
                return true;

            if (!m_missingItems.Exists(item => string.Equals(item, name, StringComparison.OrdinalIgnoreCase)))
                m_missingItems.Add(name);
            return false;
        }

        private void setMember(string name, object value, bool overwrite)
        {
            if (overwrite || !m_items.ContainsKey(name))
                m_items[name] = value;
        }
    }
}
