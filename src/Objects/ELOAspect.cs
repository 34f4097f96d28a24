using System;
using System.Linq;
using System.Collections.Generic;
using log4net;
using System.Globalization;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    /// <summary>
    /// Represents an aspect
    /// </summary>
    public class ELOAspect
    {
        /// <summary>
        /// Explicit cast to EloixClient.IndexServer.Aspect
        /// </summary>
        /// <param name="aspect"></param>
        /// <returns></returns>
        public static explicit operator EloixClient.IndexServer.Aspect(ELOAspect aspect)
        {
            return aspect.m_aspect;
        }

        /// <summary>
        /// Explicit cast from EloixClient.IndexServer.Aspect
        /// </summary>
        /// <param name="aspect"></param>
        /// <returns></returns>
        public static explicit operator ELOAspect(EloixClient.IndexServer.Aspect aspect)
        {
            return new ELOAspect(aspect);
        }

        // Fields
        private EloixClient.IndexServer.Aspect m_aspect = null;
        /// <summary>
        /// Aspect associations
        /// </summary>
        private EloixClient.IndexServer.AspectAssoc m_assoc = null;
        private string m_language = null;
        private Dictionary<string, string> m_languageCaptions = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
        private ELOPackage m_package = null;
        private ELOAspectLineCollection m_lines = new ELOAspectLineCollection();
        private string m_level = null;
        private ELOIXWrapper m_ixWrapper = null;
        /// <summary>
        /// Initializes a new instance of the <see cref="ELOAspect" /> class.
        /// </summary>
        /// <param name="aspect">The aspect.</param>
        public ELOAspect(EloixClient.IndexServer.Aspect aspect = null, ELOIXWrapper ixWrapper = null)
        {
            if (aspect == null)
                aspect = new EloixClient.IndexServer.Aspect { id = -1 };
            m_language = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            m_aspect = aspect;
            if (m_aspect.lines == null)
                m_aspect.lines = new Dictionary<string, EloixClient.IndexServer.AspectLine>();
            if (m_aspect.lines.Count > 0)
            {
                foreach (var kvp in m_aspect.lines)
                {
                    m_lines.Add(kvp.Key, new ELOAspectLine(kvp.Value));
                }
            }
            m_ixWrapper = ixWrapper;
        }

        /// <summary>
        /// Gets or sets the asp assoc.
        /// </summary>
        /// <value>
        /// The asp assoc.
        /// </value>
        public EloixClient.IndexServer.AspectAssoc Assoc
        {
            get { return this.m_assoc; }
            set { this.m_assoc = value; }
        }
        //
        // Summary:
        //     Aspect is deleted
        public bool Deleted
        {
            get { return m_aspect.deleted; }
            set { m_aspect.deleted = value; }
        }


        //
        // Summary:
        //     The localized display name
        public string DisplayName
        {
            get { return m_aspect.displayName; }
            set { m_aspect.displayName = value; }
        }

        //
        // Summary:
        //     id of the aspect
        public int Id
        {
            get { return m_aspect.id; }
            set { m_aspect.id = value; }
        }

        //
        // Summary:
        //     If the Aspect is not in the database yet the client can already define an id
        //     here.
        public string Guid
        {
            get { return m_aspect.guid; }
            set { m_aspect.guid = value; }
        }

        //
        // Summary:
        //     In a GET command, there's a list of the names in all available languages
        public Dictionary<string, string> LanguageCaptions
        {
            get { return m_languageCaptions; }
            set { m_languageCaptions = value; }
        }

        /// <summary>
        /// Gets or sets the level.
        /// </summary>
        /// <value>
        /// The level.
        /// </value>
        public string Level
        {
            get { return m_level; }
            set { m_level = value; }
        }
        //
        // Summary:
        //     The object id of the lock
        public int LockId
        {
            get { return m_aspect.lockId; }
            set { m_aspect.lockId = value; }
        }

        //
        // Summary:
        //     The aspect lines
        public ELOAspectLineCollection Lines
        {
            get
            {
                return m_lines;
            }
            set
            {
                m_lines = value;
            }
        }

        /// <summary>
        /// Creates a new aspect line with the given name, if an aspect line with that name exists already this line will be returned.
        /// </summary>
        /// <param name="lineName">Name of the line.</param>
        /// <param name="lineType">Type of the line.</param>
        /// <param name="displayName">The display name.</param>
        /// <returns></returns>
        public ELOAspectLine NewLine(string lineName, AspectLineType lineType = AspectLineType.Text, string displayName = null)
        {
            lineName = lineName.ToUpper();
            ELOAspectLine line = null;
            if  (m_lines.ContainsKey(lineName))
            {
                line = m_lines[lineName];
            }
            if  (line == null)
            {
                line = new ELOAspectLine(null);
                line.Key = lineName;
                line.Type = lineType;
                if (Package != null)      
                    line.NameTranslationKey = m_aspect.name + ".FIELD."  + lineName;
            }
            if (!string.IsNullOrEmpty(displayName))
            {
                line.DisplayName = displayName;
            }
            m_lines[lineName] = line;
            m_aspect.lines[lineName] = (AspectLine)line;
            return line;
        }

        //
        // Summary:
        //     The name of the lock
        public string LockName
        {
            get { return m_aspect.lockName; }
            set { m_aspect.lockName = value; }
        }

        //
        // Summary:
        //     Name of the aspect
        public string Name
        {
            get { return m_aspect.name; }
            set { m_aspect.name = value; }
        }

        //
        // Summary:
        //     if the aplication does not send an translationkey this will be the packagename.nameoftheaspect
        public string PackageName
        {
            get { return m_aspect.packageName; }
            set { m_aspect.packageName = value; }
        }

        /// <summary>
        /// Gets the package.
        /// </summary>
        /// <value>
        /// The package.
        /// </value>
        public ELOPackage Package
        {
            get
            {
                return this.m_package;
            }
            set
            {
                this.m_package = value;
                if (this.m_aspect != null)
                {
                    if (value != null)
                        this.m_aspect.packageName = value.Guid;
                    else
                        this.m_aspect.packageName = null;
                }
            }
        }

        //
        // Summary:
        //     Translation key is an unique identifier for the language model system in ELOas
        public string TranslationKey
        {
            get { return m_aspect.translationKey; }
            set { m_aspect.translationKey = value; }
        }


        /// <summary>
        /// Gets the names of the database fields for this aspect
        /// </summary>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public List<string> GetFieldNames(string prefix = null)
        {
            List<string> ret = new List<string>();
            if (prefix == null)
                prefix = string.Empty;

            if (this.Lines != null)
            {
                ret = (from i in this.Lines.Keys select prefix + i).Distinct().ToList();
            }
            return ret;
        }
        /// <summary>
        /// Determines whether this instance has the specified line.
        /// </summary>
        /// <param name="lineKey">The line key.</param>
        /// <returns></returns>
        public bool HasLine(string lineKey)
        {
            return this.Lines.ContainsKey(lineKey);
        }
        
        /// <summary>
        /// Returns the database table name of this aspect
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException"></exception>
        public string GetTableName()
        {
            if (this.Id < 0)
                throw new ArgumentException("Invalid aspect id " + this.Id.ToString());
            string ret = "asp_" + this.Id.ToString();
            return ret;

        }

        /// <summary>
        /// Gets an Insert statement for this aspect
        /// </summary>
        /// <param name="objectId">The object id.</param>
        /// <param name="values">The values.</param>
        /// <returns></returns>
        public string GetInsertStatment(string objectId, IDictionary<string,string> values)
        {
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo("en-US");
            string tableName = this.GetTableName();
            var fields = this.GetFieldNames();
            string sql = "INSERT INTO " + tableName + "(parentid," + string.Join(", ", fields.ToArray()) + ") VALUES ("  ;
            List<string> valueList = new List<string>();
            valueList.Add(ToSqlLiteral(objectId));
            for  (int i = 0; i < fields.Count; i++)
            {
                string field = fields[i];
                string valueRet = "NULL";
                
                if (values.ContainsKey(field))
                {
                    object value = values[field];
                    if (value is System.DateTime)
                    {
                        valueRet = ((DateTime)value).ToString("yyyyMMddHHmmss");
                    }
                    else if (value is double || value is float || value is decimal)
                    {
                        valueRet = Convert.ToDecimal(value).ToString(ci);
                    }
                    else if (value is int || value is short || value is uint || value is long)
                    {
                        valueRet = Convert.ToInt64(value).ToString();
                    }
                    else
                    {
                        if (value != null)
                            valueRet = ToSqlLiteral(value.ToString());
                    }

                }
                valueList.Add(valueRet);
            }
            sql += string.Join(", ", valueList.ToArray()) + ")";

            return sql;
        }

        /// <summary>
        /// Gets a statement for reading this aspect
        /// </summary>
        /// <returns></returns>
        public string GetSelectStatement(string objectId = null)
        {
            string tableName = GetTableName();
            string fields = "*";
            try
            {

                var flds = GetFieldNames();
                if (flds.Count > 0)
                {
                    fields = string.Join(", ", flds.ToArray());
                }

            }
            catch (Exception)
            {
            }
            string ret = "SELECT " + fields + " FROM " + tableName;

            if (!string.IsNullOrEmpty(objectId))
                ret += " WHERE parentid = " + ToSqlLiteral(objectId);
            return ret;
        }

        /// <summary>
        /// Formats a value as a SQL literal: integers as they are, everything else as an escaped string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private static string ToSqlLiteral(string value)
        {
            if (value == null)
                return "NULL";
            long number;
            if (long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return number.ToString(CultureInfo.InvariantCulture);
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
