// Stand-in for the index server: its workflow store. Templates, active and finished workflows share
// one table and one id counter; a workflow runs from its begin node: begin, auto and split nodes
// pass on at once, an end node is left at once, every other node waits until it is forwarded; a
// workflow with no waiting node is finished. Open workflow searches are kept until findClose.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EloixClient.IndexServer
{
    public partial class IXServer
    {
        internal const int WF_NODE_AUTO = 0, WF_NODE_BEGIN = 1, WF_NODE_SPLIT = 3, WF_NODE_END = 6;

        internal readonly Dictionary<int, WFDiagram> workflows = new Dictionary<int, WFDiagram>();
        internal readonly Dictionary<string, List<WFDiagram>> workflowSearches = new Dictionary<string, List<WFDiagram>>();
        internal int nextFlowId = 1;

        /// <summary>A stored workflow of the type by id, GUID or name; throws when there is none.</summary>
        internal WFDiagram findWorkflow(string idNameOrGuid, WFTypeZ type)
        {
            WFDiagram d = lookupWorkflow(idNameOrGuid, type);
            if (d == null) throw new IXException("Workflow not found: " + type + " '" + idNameOrGuid + "'");
            return d;
        }

        internal WFDiagram lookupWorkflow(string idNameOrGuid, WFTypeZ type)
        {
            WFDiagram byName = null;
            foreach (WFDiagram d in workflows.Values)
            {
                if (d.type != type) continue;
                if (d.id.ToString() == idNameOrGuid || string.Equals(d.guid, idNameOrGuid, StringComparison.OrdinalIgnoreCase)) return d;
                if (byName == null && string.Equals(d.name, idNameOrGuid, StringComparison.OrdinalIgnoreCase)) byName = d;
            }
            return byName;
        }

        /// <summary>The id of the sord named by id or GUID, -1 when there is none.</summary>
        internal int sordIdOf(string objId)
        {
            foreach (Sord s in sords.Values)
                if (s.id.ToString() == objId || string.Equals(s.guid, objId, StringComparison.OrdinalIgnoreCase))
                    return s.id;
            return -1;
        }

        /// <summary>Takes or checks the lock of a workflow for a user as a checkout asks.</summary>
        internal void lockWorkflow(WFDiagram d, int userId, LockZ lockZ)
        {
            if (lockZ.kind == 0) return;
            if (lockZ.kind == 1 && d.lockId >= 0 && d.lockId != userId)
                throw new IXException("Workflow " + d.id + " is locked by " + d.lockName);
            d.lockId = userId;
            d.lockName = users.ContainsKey(userId) ? users[userId].name : userId.ToString();
        }

        internal static WFNode nodeOf(WFDiagram d, int nodeId)
        {
            WFNode node = Array.Find(d.nodes ?? new WFNode[0], n => n.id == nodeId);
            if (node == null) throw new IXException("Node " + nodeId + " not found in workflow " + d.id);
            return node;
        }

        internal static List<WFNode> successorsOf(WFDiagram d, int nodeId)
        {
            List<WFNode> result = new List<WFNode>();
            if (d.matrix != null && d.matrix.assocs != null)
                foreach (WFNodeAssoc a in d.matrix.assocs)
                    if (a.nodeFrom == nodeId && !result.Exists(n => n.id == a.nodeTo))
                        result.Add(nodeOf(d, a.nodeTo));
            return result;
        }

        /// <summary>Starts an active workflow at its begin node (type 1, else the first node).</summary>
        internal static void startWorkflow(WFDiagram d)
        {
            d.startDateIso = isoNow();
            WFNode begin = Array.Find(d.nodes, n => n.type == WF_NODE_BEGIN) ?? d.nodes[0];
            enterNode(d, begin);
            finishIfDone(d);
        }

        internal static void enterNode(WFDiagram d, WFNode node)
        {
            node.enterDateIso = isoNow();
            if (node.type == WF_NODE_AUTO || node.type == WF_NODE_BEGIN || node.type == WF_NODE_SPLIT || node.type == WF_NODE_END)
            {
                node.isNext = 0;
                node.exitDateIso = node.enterDateIso;
                if (node.type != WF_NODE_END)
                    foreach (WFNode succ in successorsOf(d, node.id)) leaveTo(d, node, succ);
            }
            else node.isNext = 1;
        }

        internal static void leaveTo(WFDiagram d, WFNode from, WFNode to)
        {
            foreach (WFNodeAssoc a in d.matrix.assocs)
                if (a.nodeFrom == from.id && a.nodeTo == to.id) a.done = true;
            enterNode(d, to);
        }

        internal static void finishIfDone(WFDiagram d)
        {
            if (!Array.Exists(d.nodes, n => n.isNext == 1)) finishWorkflow(d);
        }

        internal static void finishWorkflow(WFDiagram d)
        {
            foreach (WFNode n in d.nodes)
                n.isNext = 0;
            d.type = WFTypeC.FINISHED;
            d.completionDateIso = isoNow();
        }

        /// <summary>Whether a workflow matches a search: type, name (wildcard *, else a prefix), object, template, active users.</summary>
        internal bool matches(WFDiagram d, FindWorkflowInfo info)
        {
            if (d.type != info.type || (d.deleted && !info.inclDeleted)) return false;
            if (!string.IsNullOrEmpty(info.name))
            {
                string pattern = "^" + Regex.Escape(info.name).Replace("\\*", ".*") + (info.name.Contains("*") ? "$" : "");
                if (d.name == null || !Regex.IsMatch(d.name, pattern, RegexOptions.IgnoreCase)) return false;
            }
            if (!string.IsNullOrEmpty(info.objId) && d.objId != sordIdOf(info.objId).ToString()) return false;
            if (!string.IsNullOrEmpty(info.templateId))
            {
                WFDiagram template = lookupWorkflow(info.templateId, WFTypeC.TEMPLATE);
                if (template == null || d.templateId != template.id) return false;
            }
            if (info.activeUserIds != null && info.activeUserIds.Length > 0)
            {
                bool found = false;
                foreach (string user in info.activeUserIds)
                {
                    UserInfo u = findUser(user);
                    found |= u != null && Array.Exists(d.nodes ?? new WFNode[0], n => n.isNext == 1 && n.userId == u.id);
                }
                if (!found) return false;
            }
            return true;
        }
    }
}
