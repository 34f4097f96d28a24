/*
 * Holds the answer to a workflow task query as column names plus rows of raw values, round-trips
 * through JSON with the shared settings, and turns the rows first into a DataTable and then into
 * UserTask objects. GetTasks relies on GetDataTable, which builds its columns from the values it
 * meets, so tasks only see columns that held at least one non-null value.
 */
using EloixClient.IndexServer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public class GetWorkflowResult
    {
        public ResponseCode Code { get; set; } = ResponseCode.OK;
        public List<string> Columns { get; set; } = new List<string>();
        /// <summary>
        /// Row values line up with Columns by index, so GetDataTable needs each row to be no longer
        /// than Columns.
        /// </summary>
        public object[][] Data { get; set; }
        public string ExceptionText { get; set; }
        public string Sql { get; set; }

        public string[] MissingTemplateNames { get; set; }

        public List<UserTask> GetTasks()
        {
            DataTable dt = GetDataTable();
            List<UserTask> ret = new List<UserTask>();
            foreach (DataRow dr in dt.Rows)
            {
                UserTask task = new UserTask();
                task.wfNode = new WFCollectNode();
                foreach (DataColumn dc in dt.Columns)
                {
                    var dbValue = dr[dc.ColumnName];
                    // Only int and Int64 values count as numbers, and anything else, DBNull
                    // included, becomes -1; integers deserialized by Json.NET into object arrive
                    // as Int64, and DBNull converts to an empty string.
                    Int64 intValue = (dbValue is int || dbValue is Int64 ? Convert.ToInt64(dbValue) : -1);
                    string stringvalue = Convert.ToString(dbValue);
                    // Column names match case-insensitively; unlisted columns are ignored, and a
                    // listed column that is absent leaves its field at the node's default.
                    switch (dc.ColumnName.ToLower())
                    {                      
                        case "wf_is_next":
                            // Only exactly 1 marks the node active; 0 or a missing value leaves it
                            // untouched.
                            if  (intValue == 1)
                                task.wfNode.active = true;
                            break;
                        case "wf_department":
                            // A negative or missing department keeps the default userId instead of
                            // storing -1.
                            if  (intValue >= 0)
                                task.wfNode.userId = Convert.ToInt32(intValue);
                            break;
                        case "wf_flowid": 
                            // This and the other numeric fields below take -1 when the cell was
                            // empty or not an integer, e.g. a null wf_prio gives prio -1; a value
                            // outside the int range throws OverflowException.
                            task.wfNode.flowId = Convert.ToInt32(intValue);
                            break;
                        case "wf_nodeid": 
                            task.wfNode.nodeId = Convert.ToInt32(intValue);
                            break;
                        case "wf_flow_name":
                            task.wfNode.flowName = stringvalue;
                            break;
                        case "wf_name":
                            task.wfNode.nodeName = stringvalue;
                            break;
                        case "wf_eloobjid":
                            task.wfNode.objId = Convert.ToInt32(intValue);
                            break;
                        case "wf_prio":
                            task.wfNode.prio = Convert.ToInt32(intValue);
                            break;
                        case "objshort":
                            task.wfNode.objName = stringvalue;
                            break;
                        case "objguid":
                            task.wfNode.objGuid = stringvalue;
                            break;
                        case "objtype":
                            task.wfNode.objType = Convert.ToInt32(intValue);
                            break;
                    }

                }
                ret.Add(task);
            }
            return ret;
        }

        public DataTable GetDataTable()
        {
            DataTable table = new DataTable();

            if (this.Data != null)
            {
                for (int i = 0; i < this.Data.Length; i++)
                {
                    object[] line = this.Data[i];
                    DataRow dr = table.NewRow();
                    for (int c = 0; c < line.Length; c++)
                    {
                        // Columns are created lazily and typed by the runtime type of the first
                        // non-null value, so a column holding only nulls never exists and the
                        // table's column order follows first appearance, not Columns.
                        string colName = this.Columns[c];
                        object colValue = line[c];
                        if (colValue != null)
                        {
                            
                            if (!table.Columns.Contains(colName))
                            {
                                table.Columns.Add(colName, colValue.GetType());
                            }
                                
                            // Null cells are skipped and stay DBNull in the row.
                            dr[colName] = colValue;

                        }
                    }
                    table.Rows.Add(dr);
                }
            }
            // Marks all rows as unchanged so the returned table starts without pending edits.
            table.AcceptChanges();
            return table;
        }

        public static GetWorkflowResult FromJson(string json)
        {
            JsonSerializerSettings settings = JsonHelper.GetSettings();
            return JsonConvert.DeserializeObject<GetWorkflowResult>(json, settings);
        }

        public string ToJson()
        {
            JsonSerializerSettings settings = JsonHelper.GetSettings();
            return JsonConvert.SerializeObject(this, settings);
        }
    }
}
