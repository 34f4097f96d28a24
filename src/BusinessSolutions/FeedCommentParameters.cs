/*
 * Parameters for the FeedComment function: two strings that are round-tripped to JSON through the
 * generic base.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.BusinessSolutions
{
    [SolutionWorkflowParameters("sol.common.ix.functions.FeedComment")]
    public class FeedCommentParameters: SolutionWorkflowParameters<FeedCommentParameters>
    {
        public string File { get; set; }
        public string Key { get; set; }
    }
}
