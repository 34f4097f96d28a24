// Stand-in for the index server: the service calls on workflows and workflow templates.
// A checkout with LockC.YES locks the workflow for the session's user (FORCE takes another's lock);
// a checkin with LockC.YES or FORCE releases it. Records go out and come in as copies.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public WFEditNode beginEditWorkFlowNode(int flowId, int nodeId, LockZ lockZ)
        {
            lock (server.sync)
            {
                WFDiagram d = server.findWorkflow(flowId.ToString(), WFTypeC.ACTIVE);
                WFNode node = IXServer.nodeOf(d, nodeId);
                if (node.isNext != 1) throw new IXException("Node " + nodeId + " of workflow " + flowId + " is not active");
                server.lockWorkflow(d, userId, lockZ);
                return new WFEditNode { node = IXServer.copy(node), succNodes = IXServer.copy(IXServer.successorsOf(d, nodeId).ToArray()) };
            }
        }

        public void endEditWorkFlowNode(int flowId, int nodeId, bool terminate, bool cancel, string name, string comment, int[] succNodesIdx)
        {
            lock (server.sync)
            {
                WFDiagram d = server.findWorkflow(flowId.ToString(), WFTypeC.ACTIVE);
                checkLock(d);
                WFNode node = IXServer.nodeOf(d, nodeId);
                if (!cancel)
                {
                    if (node.isNext != 1) throw new IXException("Node " + nodeId + " of workflow " + flowId + " is not active");
                    List<WFNode> succ = IXServer.successorsOf(d, nodeId);
                    List<WFNode> chosen = new List<WFNode>();
                    foreach (int id in succNodesIdx ?? new int[0])
                    {
                        WFNode next = succ.Find(n => n.id == id);
                        if (next == null) throw new IXException("Node " + id + " does not follow node " + nodeId + " in workflow " + flowId);
                        chosen.Add(next);
                    }
                    if (chosen.Count == 0 && succ.Count > 0 && !terminate) throw new IXException("No successor chosen for node " + nodeId);
                    if (name != null) node.name = name;
                    if (comment != null) node.comment = comment;
                    node.isNext = 0;
                    node.exitDateIso = IXServer.isoNow();
                    foreach (WFNode next in chosen) IXServer.leaveTo(d, node, next);
                    if (terminate) IXServer.finishWorkflow(d);
                    else IXServer.finishIfDone(d);
                }
                d.lockId = -1;
                d.lockName = null;
            }
        }

        public int checkinWorkFlow(WFDiagram diagram, WFDiagramZ diagramZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                return store(diagram, lockZ);
            }
        }

        public int[] checkinWorkflowTemplate(WFDiagram diagram, WFDiagramZ diagramZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                WFDiagram stored;
                server.workflows.TryGetValue(diagram.id, out stored);
                int version;
                version = stored != null && stored.version != null && int.TryParse(stored.version.version, out version) ? version + 1 : 1;
                WFDiagram template = IXServer.copy(diagram);
                template.type = WFTypeC.TEMPLATE;
                template.version = new WFVersion { version = version.ToString() };
                return new int[] { store(template, lockZ), version };
            }
        }

        public WFDiagram checkoutWorkFlow(string flowId, WFTypeZ flowType, WFDiagramZ diagramZ, LockZ lockZ)
        {
            lock (server.sync)
            {
                WFDiagram d = server.findWorkflow(flowId, flowType);
                server.lockWorkflow(d, userId, lockZ);
                return IXServer.copy(d);
            }
        }

        public WFDiagram checkoutWorkflowTemplate(string flowId, string version, WFDiagramZ diagramZ, LockZ lockZ)
        {
            // The version and diagramZ arguments are ignored here, so the current template always
            // comes back in full; the index server uses version to pick one stored version of the
            // template and diagramZ to choose which members are filled.
            return checkoutWorkFlow(flowId, WFTypeC.TEMPLATE, diagramZ, lockZ);
        }

        /// <summary>The workflows of a type that the session's user owns or has a node in.</summary>
        public IdName[] collectWorkFlows(WFTypeZ flowType)
        {
            lock (server.sync)
            {
                List<IdName> result = new List<IdName>();
                foreach (WFDiagram d in server.workflows.Values)
                    if (d.type == flowType && (d.ownerId == userId || Array.Exists(d.nodes, n => n.userId == userId)))
                        result.Add(new IdName { id = d.id, name = d.name, guid = d.guid });
                return result.ToArray();
            }
        }

        /// <summary>A new workflow that is stored by its first checkin.</summary>
        public WFDiagram createWorkFlow(string name, WFTypeZ flowType)
        {
            lock (server.sync)
            {
                return new WFDiagram
                {
                    id = -1, name = name, type = flowType, guid = Guid.NewGuid().ToString("B").ToUpper(), lockId = -1,
                    ownerId = userId, ownerName = server.users[userId].name, nodes = new WFNode[0],
                    matrix = new WFNodeMatrix { assocs = new WFNodeAssoc[0] }, aclItems = new AclItem[0]
                };
            }
        }

        public FindResult findFirstWorkflows(FindWorkflowInfo findInfo, int max, WFDiagramZ diagramZ)
        {
            lock (server.sync)
            {
                List<WFDiagram> found = new List<WFDiagram>();
                foreach (WFDiagram d in server.workflows.Values)
                    if (server.matches(d, findInfo)) found.Add(d);
                found.Sort((a, b) => a.id.CompareTo(b.id));
                string searchId = "wf" + Guid.NewGuid().ToString("N");
                server.workflowSearches[searchId] = IXServer.copy(found);
                return workflowPage(searchId, 0, max);
            }
        }

        public FindResult findNextWorkflows(string searchId, int idx, int max)
        {
            lock (server.sync)
            {
                if (!server.workflowSearches.ContainsKey(searchId)) throw new IXException("Search not found: " + searchId);
                return workflowPage(searchId, idx, max);
            }
        }

        public int startWorkFlow(string templateId, string flowName, string objId)
        {
            lock (server.sync)
            {
                WFDiagram template = server.findWorkflow(templateId, WFTypeC.TEMPLATE);
                WFDiagram d = IXServer.copy(template);
                d.id = -1;
                d.type = WFTypeC.ACTIVE;
                d.name = flowName;
                d.objId = objId;
                d.guid = null;
                d.ownerId = userId;
                d.ownerName = server.users[userId].name;
                d.templateId = template.id;
                d.templateName = template.name;
                return store(d, LockC.NO);
            }
        }

        public int terminateWorkFlow(string flowId, LockZ lockZ)
        {
            lock (server.sync)
            {
                WFDiagram d = server.findWorkflow(flowId, WFTypeC.ACTIVE);
                checkLock(d);
                IXServer.finishWorkflow(d);
                d.lockId = -1;
                d.lockName = null;
                return d.id;
            }
        }

        private void checkLock(WFDiagram d)
        {
            if (d.lockId >= 0 && d.lockId != userId)
                throw new IXException("Workflow " + d.id + " is locked by " + d.lockName);
        }

        /// <summary>Stores a checked-in workflow; a new active one is started on its object.</summary>
        private int store(WFDiagram diagram, LockZ lockZ)
        {
            WFDiagram d = IXServer.copy(diagram);
            WFDiagram stored;
            if (server.workflows.TryGetValue(d.id, out stored))
            {
                checkLock(stored);
                d.lockId = lockZ.kind == 0 ? stored.lockId : -1;
                d.lockName = lockZ.kind == 0 ? stored.lockName : null;
            }
            else
            {
                d.id = server.nextFlowId++;
                d.lockId = -1;
                d.lockName = null;
                if (string.IsNullOrEmpty(d.guid)) d.guid = Guid.NewGuid().ToString("B").ToUpper();
                if (d.nodes == null || d.nodes.Length == 0) throw new IXException("Workflow '" + d.name + "' has no nodes");
                if (d.matrix == null) d.matrix = new WFNodeMatrix();
                if (d.matrix.assocs == null) d.matrix.assocs = new WFNodeAssoc[0];
                if (d.type == WFTypeC.ACTIVE)
                {
                    int objId = server.sordIdOf(d.objId);
                    if (objId < 0) throw new IXException("Object not found: '" + d.objId + "'");
                    d.objId = objId.ToString();
                    IXServer.startWorkflow(d);
                }
            }
            server.workflows[d.id] = d;
            return d.id;
        }

        private FindResult workflowPage(string searchId, int idx, int max)
        {
            List<WFDiagram> found = server.workflowSearches[searchId];
            int count = Math.Max(0, Math.Min(max, found.Count - idx));
            return new FindResult { searchId = searchId, workflows = found.GetRange(Math.Min(idx, found.Count), count).ToArray(), moreResults = idx + count < found.Count, estimatedCount = found.Count };
        }
    }
}
