/*
 * A node of a workflow diagram.
 */
using System;
using System.Collections.Generic;
using EloixClient.IndexServer;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOWorkflowNode
    {
        public ELOWorkflowNode(WFNode innerNode, ELOWorkflowDiagram diagram)
        {
            throw new NotImplementedException();
        }

        public WFNode InnerNode { get; private set; }
        public int FlowId { get; private set; }
        public int Id { get; set; }
        public int IsNext { get; set; }
        public int Type { get; set; }
        public string IconId { get; set; }
    }

    public class ELOWorkflowNodeCollection : List<ELOWorkflowNode>
    {
        public ELOWorkflowNodeCollection(ELOWorkflowDiagram diagram)
        {
            throw new NotImplementedException();
        }

        public void AddRange(WFNode[] nodes, ELOWorkflowDiagram diagram)
        {
            throw new NotImplementedException();
        }

        public void NewAssoc(int nodeFrom, int nodeTo)
        {
            throw new NotImplementedException();
        }

        public void RemoveAssoc(int nodeFrom, int nodeTo, bool all)
        {
            throw new NotImplementedException();
        }
    }
}
