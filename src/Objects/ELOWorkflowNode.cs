/*
 * A node of a workflow diagram: reads and writes the index server's node record it wraps.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOWorkflowNode : IELOWorkflowNode
    {
        /// <summary>
        /// Gives an empty node with no diagram, so FlowId stays 0.
        /// </summary>
        public ELOWorkflowNode() : this(new WFNode(), null)
        {
        }

        public ELOWorkflowNode(WFNode innerNode, ELOWorkflowDiagram diagram)
        {
            InnerNode = innerNode;
            // Only the diagram's ID is kept; the node holds no reference to the diagram.
            if (diagram != null) FlowId = diagram.ID;
        }

        /// <summary>
        /// InnerNode and FlowId are left out of XML serialization; OnExit and UserTerminate are the
        /// only properties not kept in the inner node.
        /// </summary>
        [XmlIgnore]
        public WFNode InnerNode { get; private set; }
        [XmlIgnore]
        public int FlowId { get; private set; }
        public string OnExit { get; set; }
        public string UserTerminate { get; set; }

        public DateTime EnterDate { get { return ELOTools.ConvertISODate(InnerNode.enterDateIso); } set { InnerNode.enterDateIso = ELOTools.GetISODate(value); } }
        public DateTime ExitDate { get { return ELOTools.ConvertISODate(InnerNode.exitDateIso); } set { InnerNode.exitDateIso = ELOTools.GetISODate(value); } }
        public int Flags { get { return InnerNode.flags; } set { InnerNode.flags = value; } }
        public int Id { get { return InnerNode.id; } set { InnerNode.id = value; } }
        public int IsNext { get { return InnerNode.isNext; } set { InnerNode.isNext = value; } }
        public string Name { get { return InnerNode.name; } set { InnerNode.name = value; } }
        public int PosX { get { return InnerNode.posX; } set { InnerNode.posX = value; } }
        public int PosY { get { return InnerNode.posY; } set { InnerNode.posY = value; } }
        public int Tag { get { return InnerNode.tag; } set { InnerNode.tag = value; } }
        public int Type { get { return InnerNode.type; } set { InnerNode.type = value; } }
        public int UserId { get { return InnerNode.userId; } set { InnerNode.userId = value; } }
        public string UserName { get { return InnerNode.userName; } set { InnerNode.userName = value; } }
        public string YesNoCondition { get { return InnerNode.yesNoCondition; } set { InnerNode.yesNoCondition = value; } }
    }

    /// <summary>
    /// The nodes of a diagram; adding and removing a node, and the assoc methods, change the diagram's record too.
    /// </summary>
    public class ELOWorkflowNodeCollection : List<ELOWorkflowNode>
    {
        /// <summary>
        /// Null when built with the parameterless constructor; then Add and Remove change only the
        /// list, and the assoc methods need a diagram to reach its matrix.
        /// </summary>
        private ELOWorkflowDiagram m_diagram;

        public ELOWorkflowNodeCollection()
        {
        }

        public ELOWorkflowNodeCollection(ELOWorkflowDiagram diagram)
        {
            m_diagram = diagram;
        }

        /// <summary>
        /// Add and Remove hide the List methods, so they sync only when called through this type;
        /// Insert, Clear and calls through a List&lt;ELOWorkflowNode&gt; reference change the list
        /// alone and leave the diagram's node array as it was.
        /// </summary>
        public new void Add(ELOWorkflowNode node)
        {
            base.Add(node);
            syncNodes();
        }

        public new void Remove(ELOWorkflowNode node)
        {
            base.Remove(node);
            syncNodes();
        }

        /// <summary>
        /// Adds through base.Add and does not sync; FlowId comes from the diagram passed in, not
        /// from m_diagram.
        /// </summary>
        public void AddRange(WFNode[] nodes, ELOWorkflowDiagram diagram)
        {
            foreach (WFNode node in nodes) base.Add(new ELOWorkflowNode(node, diagram));
        }

        public void NewAssoc(int nodeFrom, int nodeTo)
        {
            // The assoc array is copied, extended and assigned back, since arrays cannot grow;
            // duplicates are not checked, so the same pair can be added twice.
            List<WFNodeAssoc> assocs = new List<WFNodeAssoc>(matrix().assocs ?? new WFNodeAssoc[0]);
            assocs.Add(new WFNodeAssoc { nodeFrom = nodeFrom, nodeTo = nodeTo });
            matrix().assocs = assocs.ToArray();
        }

        /// <summary>Removes the first assoc between the nodes, or all of them.</summary>
        public void RemoveAssoc(int nodeFrom, int nodeTo, bool all)
        {
            List<WFNodeAssoc> assocs = new List<WFNodeAssoc>(matrix().assocs ?? new WFNodeAssoc[0]);
            int idx;
            // Each pass searches again from the start; with all false only the first match goes,
            // so three 1 to 2 assocs leave two.
            while ((idx = assocs.FindIndex(a => a.nodeFrom == nodeFrom && a.nodeTo == nodeTo)) >= 0)
            {
                assocs.RemoveAt(idx);
                if (!all) break;
            }
            matrix().assocs = assocs.ToArray();
        }

        /// <summary>
        /// Creates an empty matrix on first use, so a diagram without one gets it on the first
        /// assoc call, RemoveAssoc included.
        /// </summary>
        private WFNodeMatrix matrix()
        {
            WFDiagram diagram = m_diagram.InnerDiagram;
            if (diagram.matrix == null) diagram.matrix = new WFNodeMatrix();
            return diagram.matrix;
        }

        private void syncNodes()
        {
            // Rebuilds the diagram's whole node array in list order, so after Add or Remove the
            // record matches the list.
            if (m_diagram != null) m_diagram.InnerDiagram.nodes = ConvertAll(n => n.InnerNode).ToArray();
        }
    }
}
