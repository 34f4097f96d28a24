// Extension methods for DataTable CSV export and enum member attributes.
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public static class ELOExtensions
    {
        /// <summary>
        /// Writes a table as CSV in UTF-8 with byte order mark, so that MS Excel reads it: a header
        /// row of column names, then one row per data row. Fields that contain the separator,
        /// quotes or line breaks are quoted.
        /// </summary>
        public static void ExportDataTableCSV(this DataTable table, string fileName, string separator)
        {
            if (string.IsNullOrEmpty(separator))
                throw new ArgumentException("The separator is empty", "separator");

            using (StreamWriter writer = new StreamWriter(fileName, false, new UTF8Encoding(true)))
            {
                string[] fields = new string[table.Columns.Count];
                for (int i = 0; i < fields.Length; i++)
                    fields[i] = csvField(table.Columns[i].ColumnName, separator);
                writer.Write(string.Join(separator, fields) + "\r\n");

                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    for (int i = 0; i < fields.Length; i++)
                        fields[i] = csvField(row.IsNull(i) ? string.Empty : Convert.ToString(row[i]), separator);
                    writer.Write(string.Join(separator, fields) + "\r\n");
                }
            }
        }

        /// <summary>
        /// Returns the attribute of type T on an enum member, or null if the member has none or the
        /// value is no single member.
        /// </summary>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name == null)
                return null;

            FieldInfo field = type.GetField(name);
            object[] attrs = field.GetCustomAttributes(typeof(T), false);
            return attrs.Length > 0 ? (T)attrs[0] : null;
        }

        private static string csvField(string text, string separator)
        {
            if (text.Contains(separator) || text.IndexOfAny(new char[] { '"', '\r', '\n' }) >= 0)
                return "\"" + text.Replace("\"", "\"\"") + "\"";
            return text;
        }
    }
}
