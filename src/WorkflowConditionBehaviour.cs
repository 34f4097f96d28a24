/*
 * Whether a workflow condition follows the workflow (0) or is forced to yes or to no.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum WorkflowConditionBehaviour
    {
        UseFromWorkflow = 0,
        EnforceYes,
        EnforceNo,
    }
}
