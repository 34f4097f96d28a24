/*
 * Presents a KeywordsDynamicResult as a DataTable, a list of Hashtables or a JSON array. The table
 * and hashtable views are built lazily on first read from the same keyNames, header and row data,
 * then cached. Their setters replace the cache, and setting null makes the next read rebuild.
 * Without an inner result the views stay null, RowCount is 0 and ToJson returns null.
 */
using EloixClient.IndexServer;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELODynKwlListResult
    {
        private DataTable m_dataTable = null;
        private List<Hashtable> m_hashtable = null;
        private KeywordsDynamicResult m_result = null;

        public ELODynKwlListResult()
        {
        }

        public ELODynKwlListResult(KeywordsDynamicResult result)
        {
            m_result = result;
        }

        public List<Hashtable> Hashtable
        {
            get
            {
                // When there is no inner result the list stays null, so each read tries the build
                // again.
                if (m_hashtable == null)
                {
                    FillHashTableList();
                }
                return m_hashtable;
            }
            set
            {
                m_hashtable = value;
            }

        }

        public DataTable DataTable
        {
            get
            {
                if (m_dataTable == null)
                {
                    FillDataTable();
                }
                return m_dataTable;
            }
            set
            {
                m_dataTable = value;
            }
        }

        public bool HasData
        {
            get => RowCount > 0;
        }

        public int RowCount
        {
            get
            {
                if (m_result != null)
                {
                    if (m_result.table != null)
                    {
                        return m_result.table.Count;
                    }
                }
                return 0;
            }
        }

        protected void FillDataTable()
        {
            if (m_result != null)
            {
                var result = new DataTable();
                try
                {
                    // Any exception from assigning the title is swallowed, leaving the table's
                    // default name.
                    result.TableName = m_result.title;
                }
                catch (Exception)
                {
                }
                // Creates one string column per key name; header supplies the caption at the same
                // index, else the key name is reused. Duplicate key names make Columns.Add throw.
                for (int index = 0; index < m_result.keyNames.Count; index++)
                {
                    var columnName = m_result.keyNames[index];
                    string caption = null;
                    if (m_result.header.Count > index)
                        caption = m_result.header[index];
                    else
                        caption = columnName;
                    var column = result.Columns.Add(columnName, typeof(string));
                    column.Caption = caption;
                }
                foreach (var row in m_result.table)
                {
                    var newRow = result.NewRow();
                    // Cells are copied by position, so a row with more cells than there are key
                    // names throws when the new row is indexed.
                    for (int r = 0; r < row.Count; r++)
                    {
                        newRow[r] = row[r];
                    }
                    result.Rows.Add(newRow);
                }
                DataTable = result;
            }
            else
            {
                DataTable = null;
            }
        }
        protected void FillHashTableList()
        {
            if (m_result != null)
            {
                m_hashtable = new List<Hashtable>();
                var names = m_result.keyNames;

                foreach (var row in m_result.table)
                {
                    var oneHash = new Hashtable();
                    for (int r = 0; r < row.Count; r++)
                    {
                        // Cells past the end of keyNames are dropped, and with repeated names the
                        // later cell wins. For example, keyNames ID, TITLE and row 7, Alpha give
                        // {ID: "7", TITLE: "Alpha"}.
                        string name = (r < names.Count) ? names[r] : null;
                        string value = row[r];

                        if (name != null)
                        {
                            oneHash[name] = value;
                        }
                    }
                    m_hashtable.Add(oneHash);
                }
            }
        }

        public string ToJson()
        {
            string result = null;

            if (m_result != null)
            {
                var arr = new JArray();
                foreach (var row in m_result.table)
                {
                    var jRow = new JObject();
                    // Loops over key names rather than cells, so every row needs at least as many
                    // cells as there are names. An empty name becomes "Empty" plus its index, so
                    // an unnamed third column is "Empty2".
                    for (int r = 0; r < m_result.keyNames.Count; r++)
                    {
                        string fieldName = m_result.keyNames[r];
                        if (string.IsNullOrEmpty(fieldName))
                            fieldName = "Empty" + r;
                        jRow[fieldName] = row[r];
                    }
                    arr.Add(jRow);
                }
                result = arr.ToString(); // Converts JSON object to string
            }

            return result;
        }
    }
}
