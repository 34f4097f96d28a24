/*
 * Collects a mask name and field values and joins them into a query string for the index server.
 * GetSearchQuery reads Mask and MetaData at call time, so callers fill them in first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    /// <summary>
    /// Class of search term , used to build query string to ix server
    /// </summary>
    public class ELOSearchTerms
    {
        private string m_mask = null;
        private int m_totalCount = 20; 
        private string m_searchTerm = null;
        /// <summary>
        /// Keys are compared ignoring case, so "Number" and "NUMBER" address the same field entry.
        /// </summary>
        private Dictionary<string, string> m_metadata = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

        public Dictionary<string, string> MetaData
        {
            get
            {
                return m_metadata;
            }
        }

        
        public string Mask
        {
            get
            {
                return m_mask;
            }
            set
            {
                m_mask = value;
            }
        }


        public int TotalCount
        {
            get
            {
                return m_totalCount;
            }
            set
            {
                m_totalCount = value;
            }
        }
 

        /// <summary>
        /// Build Query string to ixServer
        /// </summary>
        public string GetSearchQuery()
        {
            var lst = new List<string>();
            if (!String.IsNullOrEmpty(Mask)) lst.Add("(mask:" + Mask + ")");
            foreach (var pair in m_metadata)
            {
                lst.Add(String.Format("(tLINE.{0}:{1})", pair.Key, pair.Value));
            }

            // Values are inserted as given, without quoting. With Mask "Invoice" and {NUMBER: 42},
            // the result is "(*) ((mask:Invoice) (tLINE.NUMBER:42))"; with nothing set, it is "(*)
            // ()".
            return "(*) (" + String.Join(" ", lst.ToArray()) + ")";
        }
    }
}
