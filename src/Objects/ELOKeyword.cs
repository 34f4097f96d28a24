/*
 * An entry of a keyword list with its children.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOKeyword
    {
        /// <summary>
        /// Builds the whole subtree recursively from the client keyword's children; DisplayValue
        /// starts equal to Text.
        /// </summary>
        public ELOKeyword(Keyword innerKeyword)
        {
            InnerKeyword = innerKeyword;
            ID = innerKeyword.id;
            Text = innerKeyword.text;
            DisplayValue = innerKeyword.text;
            Children = new ELOKeywordCollection();
            if (innerKeyword.children != null)
                foreach (Keyword child in innerKeyword.children)
                    Children.Add(new ELOKeyword(child));
        }

        public Keyword InnerKeyword { get; private set; }
        public ELOKeywordCollection Children { get; private set; }
        public string ID { get; set; }
        public string Text { get; set; }
        public string DisplayValue { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsModified { get; set; }

        /// <summary>
        /// One row per keyword below this one: its ID, then the texts of its path, one column per level.
        /// </summary>
        public DataTable FlattenKeywords()
        {
            // The table is named after this keyword's ID, and the keyword itself gets no row, only
            // its descendants.
            DataTable table = new DataTable(ID);
            table.Columns.Add("ID");
            addRows(table, this, new List<string>());
            return table;
        }

        /// <summary>
        /// Walks depth-first and adds a keyword's row before its children's rows; path holds the
        /// texts from the first level down to the keyword being added and is shortened again after
        /// each child.
        /// </summary>
        private static void addRows(DataTable table, ELOKeyword parent, List<string> path)
        {
            foreach (ELOKeyword keyword in parent.Children)
            {
                path.Add(keyword.Text);
                // A column is added the first time a depth is reached, since column 0 is the ID:
                // for a child A with grandchild B the rows are (idA, A) and (idB, A, B), and rows
                // that stop higher leave deeper columns DBNull.
                if (table.Columns.Count <= path.Count) table.Columns.Add("Level " + path.Count);
                DataRow row = table.NewRow();
                row[0] = keyword.ID;
                for (int i = 0; i < path.Count; i++) row[i + 1] = path[i];
                table.Rows.Add(row);
                addRows(table, keyword, path);
                path.RemoveAt(path.Count - 1);
            }
        }
    }

    public class ELOKeywordCollection : List<ELOKeyword>
    {
    }
}
