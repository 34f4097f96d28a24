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
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Shared.Objects;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public partial class ELOIXWrapper
    {
        public ExpressionParser GetExpressionParser()
        {
            throw new NotImplementedException();
        }

        public int ForwardWorkflow(int flowId, string nodeName, bool confirm)
        {
            throw new NotImplementedException();
        }

        public int InsertWorkflowNode(string flowId, string predecessorName, int userId, bool before, string nodeName, string comment, string userName, int? posX, int? posY, string formSpec, string properties, ELONodeType nodeType)
        {
            throw new NotImplementedException();
        }

        private WFDiagram checkoutWorkflowLock(int flowId)
        {
            throw new NotImplementedException();
        }

        private void checkinWorkflowUnlock(WFDiagram diagram)
        {
            throw new NotImplementedException();
        }

        private void insertWorkflow(WFDiagram target, WFDiagram source, WFNode atNode)
        {
            throw new NotImplementedException();
        }

        private void removeWorkflowNode(WFDiagram diagram, int nodeId)
        {
            throw new NotImplementedException();
        }

        private static WFTypeZ castWorkflowType(WorkflowType wfType)
        {
            throw new NotImplementedException();
        }
    }
}
