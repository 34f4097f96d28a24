/*
 * Turns an ELO repository node's index data into ADO.NET DataSets and saves DataSets as XML. The
 * converters read the mask definition and the object map through the node's IXWrapper, and the
 * field values from the node's own keys. ELOTools turns ELO field names into property-style column
 * names and parses dates and decimals. The result is a single row of mask or key values, with
 * optional extra tables for aspects or for prefixed map keys.
 */
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.DataSetExt
{
    public static class DataSetExtensions
    {
        public static void ConvertFromDataSet(DataSet ds, Forms.FormDefinition fd = null)
        {
            foreach (DataTable t in ds.Tables)
            { 
            }

        }

        /// <summary>
        /// Picks a table for each aspect of the node's mask. Aspects whose association is
        /// one-to-many or single get their own table, named after the association. All other
        /// aspects share one table named after the mask. Columns come from the aspect's lines, and
        /// rows come from GetMetaData for each line index.
        /// </summary>
        public static DataSet ConvertToDataSetGen2(this ELORepositoryNode repNode, bool translateNames = true, bool includeAspectNames = true)
        {
            ELODocMask rootMask = repNode.IXWrapper.MaskCache[repNode.MaskID.ToString()];
            DataSet ds = new DataSet();
            foreach (ELOAspect?aspect in rootMask.GetAspects())
            {
                string tableName = null;
                

                string aspectName = (aspect.Assoc != null) ? aspect.Assoc.name : aspect.Name;
                var isSingleTable = aspect.Assoc != null && (aspect.Assoc.cardinality == EloixClient.IndexServer.Cardinality.CARDINALITY_ONE_TO_MANY || aspect.Assoc.cardinality == EloixClient.IndexServer.Cardinality.CARDINALITY_SINGLE);
                var aspectPrefix = translateNames ? ELOTools.TranslateToObjectPropertyName(aspectName) : aspectName;
                if (isSingleTable)
                {
                    tableName = aspectName;
                }
                else
                {
                    tableName = rootMask.Name;
                }

                if (translateNames)
                    tableName = ELOTools.TranslateToObjectPropertyName(tableName);
                // Only the part after the first dot is kept, so "Mask.Items" becomes "Items" and
                // "a.b.c" becomes "b.c".
                if (tableName.Contains("."))
                {
                    var parts = tableName.Split(new char[] { '.' }, 2);
                    tableName = parts[1];
                }
                DataTable dt = null;
                if (!ds.Tables.Contains(tableName))
                {
                    dt = ds.Tables.Add(tableName);
                }
                else dt = ds.Tables[tableName];

                //add aspect columns first, since the single table is the major
                foreach (var kp in aspect.Lines)
                {
                    var line =  kp.Value;
                    var lineName = kp.Key;
                    if (translateNames)
                       lineName = ELOTools.TranslateToObjectPropertyName(lineName);
                    // With prefixing, line "Amount" of aspect "Pos" becomes column "Pos.Amount".
                    // This keeps lines of different aspects apart when they share a table.
                    if (includeAspectNames)
                        lineName = aspectPrefix+"."+ lineName;

                    // Line types not tested below stay string columns, and check boxes are stored
                    // as Int32 like integers.
                    Type type = typeof(String);     // default type

                    if (line.Type == AspectLineType.CheckBox) type = typeof(Int32);
                    else if(line.Type == AspectLineType.Integer) type = typeof(Int32);
             
                    else if (line.Type == AspectLineType.Double) type = typeof(Double);
                    else if (line.Type == AspectLineType.FixedPointNumber) type = typeof(Double);
                    else if (line.Type == AspectLineType.Time) type = typeof(TimeSpan);
                    else if (line.Type == AspectLineType.ISODateTime) type = typeof(DateTime);
                    else if (line.Type == AspectLineType.ISODateOnly) type = typeof(DateTime);


                    // Each column name is added once per table. Two aspects that land in one table
                    // with the same line name stop the whole conversion, which can happen when
                    // includeAspectNames is false.
                    if (!dt.Columns.Contains(lineName))
                        dt.Columns.Add(lineName, type);
                    else
                        throw new Exception("Duplicate field name "+lineName+" among aspects");
                }

                int lineCount = repNode.GetAspectLineCount(aspectName);

                for (int i = 0; i < lineCount; i++)
                {
                    // Aspekte formatiert
                    IndexValueType valueType = IndexValueType.AspectValues;

                    // The OmitAspectName flag is added exactly when the columns above were built
                    // without the aspect prefix.
                    if (!includeAspectNames)
                        valueType |= IndexValueType.OmitAspectName;

                    var data = repNode.GetMetaData(valueType, aspectName, i);

                    if (data != null)
                    {
                        DataRow row = null;
                        // An association table gets one row per line index. The shared mask table
                        // keeps a single row that every non-association aspect fills in. For
                        // lineCount 3, an association table gains three rows while the mask table
                        // still has one.
                        if (isSingleTable || dt.Rows.Count == 0)
                        {
                            row = dt.NewRow();
                            dt.Rows.Add(row);
                        }
                        else row = dt.Rows[0];

                        foreach (var kp in data)
                        {
                            object value = kp.Value;
                            // Keys are translated like the column names. A key with no matching
                            // column makes the DataRow indexer throw.
                            string colName = translateNames ? ELOTools.TranslateToObjectPropertyName(kp.Key) : kp.Key;

                            if (value == null)
                            {
                                row[colName] = DBNull.Value;
                            }
                            else
                            {
                                row[colName] = value;
                            }
                        }
                    }
                }
                // Marks every row as unchanged, so the returned DataSet shows no pending edits.
                dt.AcceptChanges();
            }
            return ds;
        }



        /// <summary>
        /// Builds a table named after the mask with one row holding each mask line's value. When
        /// tablePrefixes is given, each entry adds one table built from the object map: the entry's
        /// key selects map keys by prefix, and its value names the table.
        /// </summary>
        public static DataSet ConvertToDataSet(this Objects.ELORepositoryNode repNode,Dictionary<string,string> tablePrefixes = null, bool translateNames = true, FormDefinition? formDefinition = null)
        {
            ELODocMaskCache? maskCache = repNode.IXWrapper.MaskCache;
            ELODocMask? mask = maskCache[repNode.MaskID.ToString()];
            DataSet ds = new DataSet();

            DataTable currentTable = new DataTable() { TableName = mask.Name };
            DataRow row = currentTable.NewRow();
            foreach (ELODocMaskLine l in mask.Lines)
            {
                string columnName = l.Name;
                if (translateNames)
                    columnName = ELOTools.TranslateToObjectPropertyName(columnName,  null, false);

                Type type = l.GetNetType();
                if (!currentTable.Columns.Contains(columnName))
                {
                    currentTable.Columns.Add(columnName, type);
                }

                // Mask lines are matched to node keys by index. A line with no key, or a key
                // without data, leaves its cell unset.
                var objKey = repNode.Keys.GetByIndex(l.Index);
                if (objKey != null && objKey.HasData)
                {
                    // Dates and decimals are parsed first, and a parse that yields no value leaves
                    // the cell unset instead of failing.
                    if (type.Equals(typeof(System.DateTime)))
                    {
                        var dt = ELOTools.ConvertISODateNullable(objKey.Value);
                        if (dt.HasValue)
                            row[columnName] = dt;
                    }
                    else if (type.Equals(typeof(decimal)))
                    {
                        var dc = ELOTools.ConvertToDecimalSafe(objKey.Value);
                        if (dc.HasValue)
                            row[columnName] = dc;
                    }
                    else
                    {
                        // A multi-value key is stored as its combined string.
                        if (objKey.IsMultiValue)
                            row[columnName] = objKey.MultiValueString;
                        else
                            row[columnName] = objKey.Value;
                    }
                }
            }
            currentTable.Rows.Add(row);
            ds.Tables.Add(currentTable);
            if (tablePrefixes != null)
            {
                ELOMapData data = repNode.IXWrapper.GetMapData(repNode.ID.ToString(), ELOMapName.Objekte);
                ELOKeyValue[] keys = data.GetKeyValues(false);
                foreach (KeyValuePair<string, string> prefix in tablePrefixes)
                {
                    string tablePrefix = prefix.Key;
                    var mapRows = keys.Where(i => i.Key.StartsWith(tablePrefix)).ToList();
                    // This is the highest LineIndex among the matching keys, or 0 when none match.
                    // In that case the table gets columns but no rows.
                    var maxRows = mapRows.Select(i => i.LineIndex).DefaultIfEmpty().Max();

                    string tableName = prefix.Value;
                    DataTable mapTable = null;
                    // Two prefixes mapped to the same table name share one table and append their
                    // rows to it.
                    if (!ds.Tables.Contains(tableName))
                    {
                        mapTable = new DataTable() { TableName = tableName };
                        ds.Tables.Add(mapTable);
                    }
                    else mapTable = ds.Tables[tableName];

                    if (formDefinition != null)
                    {
                        // With a form definition, columns come from its map fields named "IX_MAP_"
                        // plus the prefix. Each is typed decimal, int or string from its EloVerify
                        // setting.
                        IList<Forms.FormField> fields = formDefinition.GetFormFields().GetMapFields("IX_MAP_" + tablePrefix);
                        foreach (FormField fd in fields)
                        {
                            var colName = fd.BaseName;
                            if (translateNames)
                            {
                                // The prefix is stripped before translation. For example, prefix
                                // "POS" and base name "POSAMOUNT" give "AMOUNT", which is then
                                // translated.
                                colName = colName.Substring(tablePrefix.Length);
                                colName = ELOTools.TranslateToObjectPropertyName(colName);
                            }
                            Type type = typeof(string);
                            if (!mapTable.Columns.Contains(colName))
                            {
                                if (Forms.FormConstants.IsDecimal(fd.EloVerify))
                                {
                                    type = typeof(decimal);
                                }
                                else if (Forms.FormConstants.IsNumeric(fd.EloVerify))
                                {
                                    type = typeof(int);
                                }
                                mapTable.Columns.Add(colName, type);
                            }
                        }
                    }
                    else
                    {
                        foreach (ELOKeyValue keyValue in mapRows)
                        {
                            var colName = keyValue.BaseName;                             
                            if (translateNames)
                            {
                                colName = colName.Substring(tablePrefix.Length);
                                colName = ELOTools.TranslateToObjectPropertyName(colName);
                            }
                            if (!mapTable.Columns.Contains(colName))
                            {
                                Type type = typeof(string);
                                // A column becomes decimal only when
                                // ELOTools.IsDecimalTypeStringArray accepts the distinct values
                                // seen for that base name across all map lines. Otherwise it stays
                                // string.
                                var valSet = mapRows.Where(i => i.BaseName == keyValue.BaseName).Select(i => i.Value).Distinct().ToList(); 
                                if (ELOTools.IsDecimalTypeStringArray(valSet))
                                    type = typeof(decimal);
                                mapTable.Columns.Add(colName, type);
                            }
                        }
                    }

                    // Map line indexes start at 1, so row i collects the keys whose LineIndex is i
                    // + 1. An index with no keys still adds an empty row.
                    for (int i = 0; i < maxRows; i++)
                    {
                        var mapRow = mapTable.NewRow();
                        foreach (ELOKeyValue keyValue in mapRows.Where(ix => ix.LineIndex == i + 1))
                        {
                            var colName = keyValue.BaseName;
                            
                            if (translateNames)
                            {
                                colName = colName.Substring(tablePrefix.Length);
                                colName = ELOTools.TranslateToObjectPropertyName(colName);
                            }
                            // a key with no field in the form definition has no column
                            if (!mapTable.Columns.Contains(colName)) continue;

                            object value = keyValue.Value;
              
                            // Decimal columns receive the parsed value, matching the type chosen
                            // when the column was created.
                            if (mapTable.Columns[colName].DataType.Equals(typeof(decimal))) {
                                value = ELOTools.ConvertToDecimalSafe(keyValue.Value);
                            }
                            mapRow[colName] = value;
                        }
                        mapTable.Rows.Add(mapRow);
                    }

                }
            }
           
            return ds;
        }
        /// <summary>
        /// Flattens the node into one unnamed table with a single row of string columns. Node keys
        /// become "objKeys.&lt;name&gt;", and object map keys become "mapKeys.&lt;key&gt;". With
        /// colNamePrefix "doc", key NAME becomes "doc.objKeys.NAME".
        /// </summary>
        public static DataSet ConvertToFlatDataSet(this ELORepositoryNode repNode, string colNamePrefix = null)
        {
          
            DataSet ds = new DataSet();

            DataTable currentTable = new DataTable();
            DataRow row = currentTable.NewRow();
            foreach (ELOObjectKey? key in repNode.Keys)
            {
                string colName = "objKeys."+key.Name;
                if (!string.IsNullOrEmpty(colNamePrefix))
                {
                    colName = colNamePrefix + "." + colName;
                }
                
                // A repeated name reuses its column, so a later key with the same name overwrites
                // the earlier value.
                if (!currentTable.Columns.Contains(colName))
                {
                    currentTable.Columns.Add(colName, typeof(string));
                }
                row[colName] = key.Value;
            }

            // Without a wrapper, only the node's own keys are exported.
            if (repNode.IXWrapper != null)
            {
                ELOMapData mapData = repNode.IXWrapper.GetMapData(repNode.ID.ToString(), ELOMapName.Objekte);


                foreach (ELOKeyValue? keyValue in mapData.KeyValues)
                {
                    string colName = "mapKeys."+keyValue.Key;
                    if (!string.IsNullOrEmpty(colNamePrefix))
                    {
                        colName = colNamePrefix + "." + colName;
                    }
                    if (!currentTable.Columns.Contains(colName))
                    {
                        currentTable.Columns.Add(colName, typeof(string));
                    }
                    row[colName] = keyValue.Value;
                }
            }

            currentTable.Rows.Add(row);
            ds.Tables.Add(currentTable);

            return ds;
        }

        /// <summary>
        /// Only a .xml extension, compared case-insensitively, is written. A .json extension
        /// throws, and any other extension returns without writing anything.
        /// </summary>
        public static void WriteToFile(this DataSet ds, string fileName, bool exportSchema = true)
        {
            var ext = Path.GetExtension(fileName);
            if (string.Compare(ext, ".xml", true) == 0)
            {
                ds.WriteXml(fileName);
                if (exportSchema)
                {
                    // The schema goes beside the data file, so "out/data.xml" gives
                    // "out/data.Schema.xml".
                    string schemaPath = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName) + ".Schema" + ext);
                    ds.WriteXmlSchema(schemaPath);
                }
            }
            else if (string.Compare(ext, ".json", true) == 0)
            {
                throw new Exception("JSON file not yet supported");
            }
        }
             

    }
}
