/*
 * Maps workflow function names to parameter classes and gives those classes JSON round-tripping.
 * GetParametersType finds the public static field whose value equals the name, removes underscores
 * from the field name and loads "<namespace>.<name>Parameters" without regard to case.
 * SolutionWorkflowParameters<T> serializes the object as indented JSON and deserializes JSON into
 * a new T. The attribute accepts a script name but does not store it.
 */
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    public class BusinessSolutionsWorkflowScripts
    {
        public const string CHANGE_COLOR = "sol.common.ix.functions.ChangeColor";
        public const string CHANGE_USER = "sol.common.ix.functions.ChangeUser";
        public const string DELETE_OBJECT = "sol.common.ix.functions.Delete";
        public const string FEED_COMMENT = "sol.common.ix.functions.FeedComment";
        public const string SET = "sol.common.ix.functions.Set";
        public const string STATUS = "sol.common.ix.functions.Status";
        public const string USER_ROLES_TO_MAP = "sol.common.ix.functions.UserRolesToMap";

        public static Type GetParametersType(string funcName)
        {
            Type thisType = typeof(BusinessSolutionsWorkflowScripts);
            // Constants count as public static fields, and GetValue(null) reads their literal
            // value.
            FieldInfo[] flds =thisType.GetFields(BindingFlags.Public | BindingFlags.Static);

            Type retType = null;
            foreach(FieldInfo fld in flds)
            {
                string val = Convert.ToString(fld.GetValue(null));
                // The comparison is case-sensitive and needs the full name.
                // "sol.common.ix.functions.ChangeUser" matches CHANGE_USER, which becomes
                // "CHANGEUSER" and resolves to ChangeUserParameters by the case-insensitive
                // lookup.
                if (String.Compare(val, funcName) == 0)
                {
                   string className =fld.Name.Replace("_","");
                   // With throwOnError false, a missing class gives null instead of an exception.
                   // The loop does not break, so the last matching field wins.
                   retType = thisType.Assembly.GetType(thisType.Namespace + "." + className + "Parameters", false, true);
                }
            }

            return retType;
        }
    }

    [Serializable]
    public class SolutionWorkflowParameters<T>
    {
        public T FromJson(string json)
        {
            // Returns a new T and leaves the current instance unchanged.
            return JsonConvert.DeserializeObject<T>(json);
        }

        public string ToJson()
        {
            // Serializes the runtime type, so the derived class's properties are written.
            return JsonConvert.SerializeObject(this,Formatting.Indented);
        }
    }

    public class SolutionWorkflowParametersAttribute : Attribute
    {
        public SolutionWorkflowParametersAttribute(string scriptName)
        {
        }
    }
}
