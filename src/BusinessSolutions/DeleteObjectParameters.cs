/*
 * Parameters for the Delete function. Both flags are nullable, so an unset flag is serialized as
 * JSON null.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    [SolutionWorkflowParameters("sol.common.ix.functions.Delete")]
    public class DeleteObjectParameters:SolutionWorkflowParameters<DeleteObjectParameters>
    {
        public bool? DeleteFinally { get; set; }
        public bool? AsAdmin { get; set; }
    }
}
