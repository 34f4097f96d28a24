// The INI file reader and writer that the ESW serializer and the postbox syncer use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Belveza
{
    /// <summary>
    /// An INI file of [SECTION] headers and KEY=value lines. Section and key names are compared
    /// case-insensitively; their order is kept. Lines starting with ';' are comments and are not
    /// written back.
    /// </summary>
    public class INIFile
    {
        private List<INISection> m_sections = new List<INISection>();
        private Encoding m_encoding = Encoding.Default;
        private bool m_useQuotes = false;

        /// <summary>
        /// Loads a file; a byte order mark decides the encoding, else the system's default one.
        /// </summary>
        public static INIFile Load(string path)
        {
            return Load(path, Encoding.Default);
        }

        /// <summary>
        /// Loads a file in the given encoding, unless a byte order mark tells another one.
        /// Surrounding double quotes of values are removed.
        /// </summary>
        public static INIFile Load(string path, Encoding encoding)
        {
            INIFile file = new INIFile();
            INISection section = null;

            using (StreamReader reader = new StreamReader(path, encoding, true))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith(";"))
                        continue;

                    if (line.StartsWith("[") && line.EndsWith("]"))
                    {
                        string name = line.Substring(1, line.Length - 2).Trim();
                        section = file[name] ?? file.Add(name);
                        continue;
                    }

                    int pos = line.IndexOf('=');
                    if (section == null || pos <= 0)
                        continue;

                    string value = line.Substring(pos + 1).Trim();
                    if (value.Length >= 2 && value.StartsWith("\"") && value.EndsWith("\""))
                        value = value.Substring(1, value.Length - 2);
                    section.SetString(line.Substring(0, pos).Trim(), value);
                }
                file.m_encoding = reader.CurrentEncoding;
            }
            return file;
        }

        /// <summary>
        /// Gets a section by name, or null if there is none.
        /// </summary>
        public INISection this[string name]
        {
            get { return m_sections.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        /// <summary>
        /// Gets or sets the encoding Save writes with.
        /// </summary>
        public Encoding Encoding
        {
            get { return m_encoding; }
            set { m_encoding = value; }
        }

        /// <summary>
        /// Gets the sections in file order.
        /// </summary>
        public INISection[] Sections
        {
            get { return m_sections.ToArray(); }
        }

        /// <summary>
        /// Gets or sets whether Save writes the values in double quotes.
        /// </summary>
        public bool UseQuotes
        {
            get { return m_useQuotes; }
            set { m_useQuotes = value; }
        }

        /// <summary>
        /// Adds a new section; throws if one of that name exists.
        /// </summary>
        public INISection Add(string name)
        {
            if (this[name] != null)
                throw new ArgumentException("Section [" + name + "] already exists", "name");

            INISection section = new INISection(name);
            m_sections.Add(section);
            return section;
        }

        /// <summary>
        /// Saves the file in Encoding, with a blank line between sections.
        /// </summary>
        public void Save(string path)
        {
            using (StreamWriter writer = new StreamWriter(path, false, m_encoding))
            {
                for (int i = 0; i < m_sections.Count; i++)
                {
                    if (i > 0)
                        writer.WriteLine();
                    m_sections[i].Write(writer, m_useQuotes);
                }
            }
        }
    }

    /// <summary>
    /// A section of an INIFile.
    /// </summary>
    public class INISection
    {
        private string m_name;
        private List<string> m_keys = new List<string>();
        private Dictionary<string, string> m_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal INISection(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// Gets the section name.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Adds a new key; throws if it exists.
        /// </summary>
        public void Add(string key, string value)
        {
            m_values.Add(key, value ?? string.Empty);
            m_keys.Add(key);
        }

        /// <summary>
        /// Gets a value, or null if the key is missing.
        /// </summary>
        public string GetString(string key)
        {
            return GetString(key, null);
        }

        /// <summary>
        /// Gets a value, or defaultValue if the key is missing.
        /// </summary>
        public string GetString(string key, string defaultValue)
        {
            string value;
            return m_values.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>
        /// Sets a value, adding the key if it is missing.
        /// </summary>
        public void SetString(string key, string value)
        {
            if (!m_values.ContainsKey(key))
                m_keys.Add(key);
            m_values[key] = value ?? string.Empty;
        }

        /// <summary>
        /// Gets a value as integer, or defaultValue if the key is missing or not a number.
        /// </summary>
        public int GetInteger(string key, int defaultValue)
        {
            int value;
            string text = GetString(key);
            return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        internal void Write(TextWriter writer, bool useQuotes)
        {
            writer.WriteLine("[" + m_name + "]");
            foreach (string key in m_keys)
            {
                string value = m_values[key];
                writer.WriteLine(key + "=" + (useQuotes ? "\"" + value + "\"" : value));
            }
        }
    }
}
