/*
 * Describes one node of a workflow for COM clients: its kind, the responsible user, its screen
 * position, entry and exit times, and the scripts the index server runs when the node is left,
 * ended or evaluated as an IF node. Kind, flags and the yes/no state are plain ints rather than
 * enums, so callers map them by value; Type follows the WorkflowNodeType numbering. Several values
 * only hold data after a move, end or terminate attempt, as the property notes say.
 */
using System;
using System.Runtime.InteropServices;
using Belveza.Forms.Attributes;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    /// <summary>
    /// Represents a node within a workflow graph.
    /// </summary>
    [ComVisible(true), GuidAttribute("A0C66E67-751D-4f8e-AC80-CED566500EBF")]
    public interface IELOWorkflowNode
    {
        /// <summary>
        /// The entering date of the workflow node. This is automatically set when the user changes into this workflow node (or exits the node in case of an IF-node).
        /// </summary>
        System.DateTime EnterDate
        {
            // DateTime cannot be null, so an unset entry date shows as an ordinary DateTime value;
            // test for it by value, not by null.
            get;
            set;
        }

        /// <summary>
        /// The exit date of the workflow node. This is automatically set when the user changes into the next workflow node.
        /// Immediately after a user changed successfully into a new workflow node, this property has a valid value ( ! = 0) only in the case of an Auto-Node or an If-Node that has been entered from an Auto-Node.
        /// </summary>
        System.DateTime ExitDate
        {
            // The "!= 0" in the note above means a DateTime whose Ticks are not zero, that is, any
            // value other than default(DateTime).
            get;
            set;
        }

        /// <summary>
        /// Flags is a plain int with no meaning given here; keep values read from the server unless
        /// their bits are known.
        /// </summary>
        int Flags
        {
            get;
            set;
        }

        /// <summary>
        /// The id of the last workflow node entered by the workflow. This has initially a valid value when a new workflow is started because of the automatic start functionality of the begin node.  
        /// When an Auto-Node or an IF-Node is the (current) end node of the user's workflow, this properyty has a valid value, too. In all other cases, the property is invalid
        /// (i.e. = 0). This property is always 0 in an end node.
        /// </summary>
        int Id
        {
            // Test Id against 0 before using it; by the rules above, after a user moves from one
            // person node to another person node, Id is 0.
            get;
            set;
        }

        /// <summary>
        /// True, if on exit of the workflow node the the current node was left and the workflow was moved to the last node. 
        /// Valid values are 1 (Yes) and 0 (No).
        /// </summary>
        int IsNext
        {
            // Compare with 1 for yes and with 0 for no; other ints are given no meaning.
            get;
            set;
        }

        /// <summary>
        /// The workflow node's name.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The ELO-Basic macro ("script") the will be executed by the index server immediately before leaving the workflow node. The property will contain a valid value, only if
        /// the last user operation on the workflow value at least tried to change the node (can occur for all workflow node types but IF-nodes because the outcome of a IF-node is
        /// depending on indexed data) and will not depend on whether the operation was successful or not. If the operation was successful, the script OnExit value before the
        /// operation was performed and the current value of the node is valid. The script value will be trimmed before, i.e. It does not start or end with a whitespace character.
        /// </summary>
        string OnExit
        {
            // An IF node never fills this value, because its exit is decided by YesNoCondition;
            // compare values after trimming, because the stored script has no surrounding
            // whitespace.
            get;
            set;
        }

        /// <summary>
        /// User interface's start ing X-position of the workflow node.
        /// </summary>
        int PosX
        {
            get;
            set;
        }

        /// <summary>
        /// User interface's starting Y-position of the workflow node.
        /// </summary>
        int PosY
        {
            get;
            set;
        }

        /// <summary>
        /// Zusätzliches Feld, nur vom Aufrufer benutzt, Inhalt für Tool egal, wird einfach persistent gespeichert.
        /// </summary>
        int Tag
        {
            // No other member reads Tag, so callers may keep any int marker of their own in it.
            get;
            set;
        }

        /// <summary>
        /// The workflow node type. User-modifiable nodes are:
        /// 1. Person
        /// 2. Collect
        /// 3. Cycle
        /// Possbible values are 2, 5 and 7.
        /// 
        /// The other workflow node types cannot be changed by the SDK API.
        /// </summary>
        int Type
        {
            // Cast to WorkflowNodeType to read it: 2 is PersonNode, 5 CollectNode, 7 Cycle, 4
            // IfNode and 6 EndNode; ELONodeType uses the same 2 and 6.
            get;
            set;
        }

        /// <summary>
        /// The id of the user who was/is/will-be responsible for the document.
        /// </summary>
        int UserId
        {
            get;
            set;
        }

        /// <summary>
        /// The user name of the user with the id returned by UserId. If the user does no longer exist in the system, the string has a length of zero.
        /// </summary>
        string UserName
        {
            // When the user has been removed, UserId still holds the old id while this is empty,
            // so check string.IsNullOrEmpty before showing it.
            get;
            set;
        }

        /// <summary>
        /// The ELO-Basic macro ("script") the will be executed by the index server when the user tries to end the workflow at this node. The property will contain a valid value, only 
        /// if the last user operation on the workflow value at least tried to terminate the workflow (can occur when the current node is not an end node) and will not depend on 
        /// whether the operation was successful or not. If the operation was successful, the Userterminate value before the operation was performed and the current value of the 
        /// node is valid. The value of the property UserId will be trimmed before, i.e. It does not start or end with a whitespace character.
        /// </summary>
        string UserTerminate
        {
            // Like OnExit, it reflects the last attempted operation whatever its outcome, so read
            // it right after the terminate attempt.
            get;
            set;
        }

        /// <summary>
        /// The ELO-Basic macro ("script") the will be executed by the index server immediately before leaving an IF-node. This macro value determines the outcome of the IF-node if a user tries to leave the node. The value will be trimmed before, i.e. it does
        /// not start or end with a whitespace character.
        /// </summary>
        string YesNoCondition
        {
            // Only meaningful when Type is 4, WorkflowNodeType.IfNode; its result picks the branch
            // taken when the node is left.
            get;
            set;
        }
    }
}
