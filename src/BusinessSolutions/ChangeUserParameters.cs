/*
 * Parameters for the ChangeUser workflow function, turned into JSON through the generic base with
 * property names kept as written.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    [SolutionWorkflowParameters("sol.common.ix.functions.ChangeUser")]
    public class ChangeUserParameters:SolutionWorkflowParameters<ChangeUserParameters>
    {
        public string FromWfTable { get; set; }
        public string DefaultUser { get; set; }
    }
}
