/*
 * Parameters for the UserRolesToMap function. It does not derive from the generic base, so it has
 * no ToJson or FromJson, and Config is written under the JSON key "$config".
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    [SolutionWorkflowParameters("sol.common.ix.functions.UserRolesToMap")]
    public class UserRolesToMapParameters
    {
        public string UserRolesConfigObjId { get; set; }
        
        public string Role { get; set; }
        
        [Newtonsoft.Json.JsonProperty("$config")]
        public string Config { get; set; }
        
        [Newtonsoft.Json.JsonProperty("property")]
        public string Property { get; set; }
    }
}
