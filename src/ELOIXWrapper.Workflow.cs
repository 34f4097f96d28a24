/*
 * ELOIXWrapper: workflows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EloixClient.IndexServer;
using Belveza.Parsers.Expressions;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Parsers;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Shared.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        public ExpressionParser GetExpressionParser()
        {
            // Each call returns a new parser bound to this wrapper.
            return new ELOIXExpressionParser(this);
        }

        /// <summary>
        /// Forwards the active node of a workflow to its successors, or only to the one named nodeName.
        /// Without confirm only tells where the workflow would go.
        /// </summary>
        /// <returns>The index within the workflow's nodes of the (first) successor, -1 if no node is active.</returns>
        public int ForwardWorkflow(int flowId, string nodeName, bool confirm)
        {
            // retVal also stays -1 when the active node has no successors or none of them is found
            // in diagram.nodes.
            int retVal = -1;
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::ForwardWorkflow({0}, {1}, {2}) entering", flowId, nodeName, confirm);
            try
            {
                lock (IndexServer)
                {
                    // The diagram is read without a lock; the active node is the first node with
                    // isNext equal to 1.
                    WFDiagram diagram = m_eloix.checkoutWorkFlow(flowId.ToString(), WFTypeC.ACTIVE, WFDiagramC.mbAll, LockC.NO);
                    WFNode current = Array.Find(diagram.nodes, n => n.isNext == 1);
                    if (current == null) return -1;

                    // The node is opened for editing with LockC.YES; both paths below close it
                    // again with endEditWorkFlowNode.
                    WFEditNode editNode = m_eloix.beginEditWorkFlowNode(flowId, current.id, LockC.YES);
                    List<int> succIds = new List<int>();
                    foreach (WFNode succ in editNode.succNodes)
                        if (string.IsNullOrEmpty(nodeName) || string.Equals(succ.name, nodeName, StringComparison.OrdinalIgnoreCase)) succIds.Add(succ.id);
                    // Fails only when a name was given and no successor has it; a node with no
                    // successors at all goes on with an empty list.
                    if (succIds.Count == 0 && editNode.succNodes.Length > 0)
                    {
                        // The node edit is ended before the exception is thrown.
                        m_eloix.endEditWorkFlowNode(flowId, current.id, false, true, null, null, null);
                        throw new Exception(string.Format("Node '{0}' does not follow node '{1}' in workflow {2}", nodeName, current.name, flowId));
                    }
                    // The fourth argument is the negation of confirm, the same true value the
                    // error path passes; the node's own name and comment are sent back unchanged.
                    m_eloix.endEditWorkFlowNode(flowId, current.id, false, !confirm, current.name, current.comment, succIds.ToArray());
                    // The result is a position in diagram.nodes, not an id: with node ids [0, 3,
                    // 5] and first successor 5, the method returns 2.
                    if (succIds.Count > 0) retVal = Array.FindIndex(diagram.nodes, n => n.id == succIds[0]);
                }
            }
            catch (Exception exc)
            {
                if (log.IsErrorEnabled) log.Error("ELOIXWrapper::ForwardWorkflow() error occured: ", exc);
                checkException(exc);
                throw;
            }
            if (log.IsDebugEnabled) log.Debug("ELOIXWrapper::ForwardWorkflow() leaving");
            return retVal;
        }

        /// <summary>
        /// Inserts a new node before (1) or after (2) the node with the given name or id; after an IF node
        /// only on its yes or no branch.
        /// </summary>
        /// <returns>The id of the new node, -1 if the base node is not in the workflow.</returns>
        public int InsertWorkflowNode(string flowId, string nodeNameOrId, int beforeOrAfter, bool yesOrNo, string newNodeName, string userOrGroupName, string desc, int? posX, int? posY, string properties, string yesNoCondition, ELONodeType nodeType)
        {
            int retVal = -1;
            if (log.IsDebugEnabled) log.DebugFormat("ELOIXWrapper::InsertWorkflowNode({0}, {1}, {2}) entering", flowId, nodeNameOrId, newNodeName);
            // The lock covers the locked checkout, the edit and the checkin in finally.
            lock (IndexServer)
            {
                WFDiagram diag = null;
                try
                {
                    // A flowId that is not an integer throws here before diag is set, so finally
                    // checks nothing in.
                    diag = checkoutWorkflowLock(int.Parse(flowId));
                    // Matches either the id's decimal text or the name, ignoring case; the first
                    // match in node order is used.
                    WFNode baseNode = Array.Find(diag.nodes, n => n.id.ToString() == nodeNameOrId || string.Equals(n.name, nodeNameOrId, StringComparison.OrdinalIgnoreCase));
                    // If no node matches, the diagram is checked in unchanged and -1 is returned.
                    if (baseNode != null)
                    {
                        int userId = LookupUserName(userOrGroupName);
                        // An unknown user throws before any change, and finally still checks the
                        // untouched diagram back in.
                        if (userId == -1) throw new Exception(string.Format("Unknown user '{0}'", userOrGroupName));
                        // Any value other than 1 is taken as after.
                        bool before = beforeOrAfter == 1;
                        WFNode node = new WFNode();
                        node.id = 0;
                        // The new id is one more than the highest existing id: ids 0, 1 and 4 give
                        // 5; an empty node list leaves it 0.
                        foreach (WFNode n in diag.nodes) node.id = Math.Max(node.id, n.id + 1);
                        node.name = newNodeName;
                        node.userId = userId;
                        node.userName = userOrGroupName;
                        node.comment = desc;
                        node.properties = properties;
                        node.yesNoCondition = yesNoCondition;
                        node.type = (int)nodeType;
                        // Without a position, the node goes 100 to the left or right of the base
                        // node: a base at x 200 gives 100 before or 300 after.
                        node.posX = posX ?? baseNode.posX + (before ? -100 : 100);
                        node.posY = posY ?? baseNode.posY;

                        // The branch of an IF node: assoc type 1 is yes, 2 is no.
                        int branch = baseNode.type == (int)WorkflowNodeType.IfNode && !before ? (yesOrNo ? 1 : 2) : -1;
                        List<WFNodeAssoc> assocs = new List<WFNodeAssoc>(diag.matrix.assocs);
                        // Before: every edge into the base now ends at the new node. After: the
                        // base's outgoing edges, or only those of the chosen branch, now start at
                        // the new node and keep their type.
                        foreach (WFNodeAssoc assoc in assocs)
                        {
                            if (before && assoc.nodeTo == baseNode.id) assoc.nodeTo = node.id;
                            else if (!before && assoc.nodeFrom == baseNode.id && (branch == -1 || assoc.type == branch)) assoc.nodeFrom = node.id;
                        }
                        WFNodeAssoc link = new WFNodeAssoc();
                        link.nodeFrom = before ? node.id : baseNode.id;
                        link.nodeTo = before ? baseNode.id : node.id;
                        // Off an IF node the link takes the branch type, so a yes insert turns
                        // IF→X (type 1) into IF→New (type 1) and New→X (type 1).
                        if (branch != -1) link.type = branch;
                        assocs.Add(link);
                        diag.matrix.assocs = assocs.ToArray();

                        List<WFNode> nodes = new List<WFNode>(diag.nodes);
                        nodes.Add(node);
                        diag.nodes = nodes.ToArray();
                        retVal = node.id;
                    }
                }
                catch (Exception exc)
                {
                    if (log.IsErrorEnabled) log.Error("ELOIXWrapper::InsertWorkflowNode() error occured: ", exc);
                    checkException(exc);
                    throw;
                }
                finally
                {
                    // The diagram is checked in and unlocked whether the insert succeeded, found
                    // no base node or threw after checkout.
                    if (diag != null) checkinWorkflowUnlock(diag);
                }
            }
            if (log.IsDebugEnabled) log.Debug("ELOIXWrapper::InsertWorkflowNode() leaving");
            return retVal;
        }

        private WFDiagram checkoutWorkflowLock(int flowId)
        {
            // Checks out the active diagram with all members and a lock; checkinWorkflowUnlock is
            // the matching call.
            return IndexServer.checkoutWorkFlow(flowId.ToString(), WFTypeC.ACTIVE, WFDiagramC.mbAll, LockC.YES);
        }

        private void checkinWorkflowUnlock(WFDiagram diagram)
        {
            // Writes back every diagram member with LockC.YES.
            IndexServer.checkinWorkFlow(diagram, WFDiagramC.mbAll, LockC.YES);
        }

        /// <summary>
        /// Includes the template into the diagram at a node: the node leads to the template's begin node,
        /// and the template's end nodes, made auto nodes, lead to the node's former successors.
        /// </summary>
        private void insertWorkflow(WFDiagram template, WFDiagram diagram, WFNode atNode)
        {
            int offset = 0;
            // The offset exceeds every id in the diagram, so shifted template ids cannot collide:
            // with ids up to 7 the offset is 8 and template node 0 becomes 8.
            foreach (WFNode n in diagram.nodes) offset = Math.Max(offset, n.id + 1);

            List<WFNode> nodes = new List<WFNode>(diagram.nodes);
            List<WFNodeAssoc> assocs = new List<WFNodeAssoc>();
            List<int> formerSucc = new List<int>();
            // Every edge leaving atNode is dropped and its target kept, so atNode then leads only
            // into the template.
            foreach (WFNodeAssoc assoc in diagram.matrix.assocs)
            {
                if (assoc.nodeFrom == atNode.id) formerSucc.Add(assoc.nodeTo);
                else assocs.Add(assoc);
            }
            foreach (WFNode n in template.nodes)
            {
                // The template's node objects are changed in place and added to the diagram, so
                // the template is changed too.
                n.id += offset;
                n.isNext = 0;
                // Every begin node in the template gets an edge from atNode.
                if (n.type == (int)WorkflowNodeType.BeginNode) assocs.Add(new WFNodeAssoc { nodeFrom = atNode.id, nodeTo = n.id });
                if (n.type == (int)WorkflowNodeType.EndNode)
                {
                    // Each end node becomes an auto node with an untyped edge to each former
                    // successor; the types of the dropped edges are not carried over.
                    n.type = (int)WorkflowNodeType.Auto;
                    foreach (int succ in formerSucc) assocs.Add(new WFNodeAssoc { nodeFrom = n.id, nodeTo = succ });
                }
                nodes.Add(n);
            }
            foreach (WFNodeAssoc assoc in template.matrix.assocs)
                assocs.Add(new WFNodeAssoc { nodeFrom = assoc.nodeFrom + offset, nodeTo = assoc.nodeTo + offset, type = assoc.type });
            diagram.nodes = nodes.ToArray();
            diagram.matrix.assocs = assocs.ToArray();
        }

        /// <summary>
        /// Takes a node out of a diagram; its predecessors lead to its successors instead.
        /// </summary>
        private void removeWorkflowNode(WFDiagram diagram, int nodeId)
        {
            List<WFNodeAssoc> assocs = new List<WFNodeAssoc>();
            foreach (WFNodeAssoc into in diagram.matrix.assocs)
            {
                // Edges not touching the node are kept; edges into or out of it are replaced
                // below.
                if (into.nodeFrom != nodeId && into.nodeTo != nodeId) assocs.Add(into);
                if (into.nodeTo != nodeId) continue;
                // Each incoming edge is paired with each outgoing one and keeps the incoming type:
                // A→N, B→N, N→C, N→D become A→C, A→D, B→C and B→D.
                foreach (WFNodeAssoc outOf in diagram.matrix.assocs)
                    if (outOf.nodeFrom == nodeId) assocs.Add(new WFNodeAssoc { nodeFrom = into.nodeFrom, nodeTo = outOf.nodeTo, type = into.type });
            }
            diagram.matrix.assocs = assocs.ToArray();
            diagram.nodes = Array.FindAll(diagram.nodes, n => n.id != nodeId);
        }

        private static WFTypeZ castWorkflowType(WorkflowType wfType)
        {
            // Only Finished and Template have their own server type; every other value maps to
            // ACTIVE.
            switch (wfType)
            {
                case WorkflowType.Finished: return WFTypeC.FINISHED;
                case WorkflowType.Template: return WFTypeC.TEMPLATE;
                default: return WFTypeC.ACTIVE;
            }
        }
    }
}
