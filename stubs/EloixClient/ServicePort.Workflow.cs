// Stand-in for the index server: the service calls on workflows and workflow templates.
using System;
using System.Collections.Generic;

namespace EloixClient.IndexServer
{
    public partial class IXServicePort
    {
        public WFEditNode beginEditWorkFlowNode(int flowId, int nodeId, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public int checkinWorkFlow(WFDiagram diagram, WFDiagramZ diagramZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public int[] checkinWorkflowTemplate(WFDiagram diagram, WFDiagramZ diagramZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public WFDiagram checkoutWorkFlow(string flowId, WFTypeZ flowType, WFDiagramZ diagramZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public WFDiagram checkoutWorkflowTemplate(string flowId, string version, WFDiagramZ diagramZ, LockZ lockZ)
        {
            throw new NotImplementedException();
        }

        public IdName[] collectWorkFlows(WFTypeZ flowType)
        {
            throw new NotImplementedException();
        }

        public WFDiagram createWorkFlow(string name, WFTypeZ flowType)
        {
            throw new NotImplementedException();
        }

        public void endEditWorkFlowNode(int flowId, int nodeId, bool terminate, bool cancel, string name, string comment, int[] succNodesIdx)
        {
            throw new NotImplementedException();
        }

        public FindResult findFirstWorkflows(FindWorkflowInfo findInfo, int max, WFDiagramZ diagramZ)
        {
            throw new NotImplementedException();
        }

        public FindResult findNextWorkflows(string searchId, int idx, int max)
        {
            throw new NotImplementedException();
        }

        public int startWorkFlow(string templateId, string flowName, string objId)
        {
            throw new NotImplementedException();
        }

        public int terminateWorkFlow(string flowId, LockZ lockZ)
        {
            throw new NotImplementedException();
        }
    }
}
