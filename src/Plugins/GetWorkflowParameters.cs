/*
 * Carries the filters of a workflow task query and converts them to and from JSON with the shared
 * JsonHelper settings, so property names appear camel-cased, e.g. userId and includeDeputies.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Plugins
{
    public class GetWorkflowParameters
    {
        public string UserId { get; set; }

        public bool IncludeDeputies { get; set; }
        public bool IncludeGroups { get; set; }

        public string[] TemplateNames { get; set; }

        public string[] KeyNames { get; set; }

        public string[] ObjId { get; set; }

        public string[] AdditionalFields { get; set; }

        public static GetWorkflowParameters FromJson(string json)
        {
            JsonSerializerSettings settings = JsonHelper.GetSettings();
            return JsonConvert.DeserializeObject<GetWorkflowParameters>(json, settings);
        }

        public string ToJson()
        {
            JsonSerializerSettings settings = JsonHelper.GetSettings();
            return JsonConvert.SerializeObject(this, settings);
        }
        /// <summary>
        /// Packs only five values into one positional array, in the order UserId, IncludeGroups,
        /// TemplateNames, IncludeDeputies, ObjId; KeyNames and AdditionalFields are left out of
        /// this form.
        /// </summary>
        public Any ToAny()
        {
            List<object> allObjects = new List<object>();

            allObjects.Add(UserId);
            allObjects.Add(IncludeGroups);
            allObjects.Add(TemplateNames);
            allObjects.Add(IncludeDeputies);
            allObjects.Add(ObjId);
            return AnyToObject.fromObject(allObjects.ToArray());
        }
    }
}
