/*
 * Workflow states numbered 1 to 3; no member is 0, so default(WorkflowType) has no name.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum WorkflowType
    {
        Active = 1,
        Finished,
        Template,
    }
}
