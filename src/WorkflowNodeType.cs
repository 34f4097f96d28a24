/*
 * Workflow node kinds with values 0 to 10, each used once, though declared out of numeric order.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public enum WorkflowNodeType
    {
        Auto,
        BeginNode,
        /// <summary>
        /// Auto is 0 and BeginNode 1 by implicit numbering; from this member on, each one sets its
        /// own value.
        /// </summary>
        CallSubWorkflow = 9,
        CollectNode = 5,
        Cycle = 7,
        EndNode = 6,
        IfNode = 4,
        PersonNode = 2,
        PluginNode = 10,
        SetServerId = 8,
        SplitNode = 3,
    }
}
