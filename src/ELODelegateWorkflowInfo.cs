/*
 * Wraps one WFDelegateNodeInfo from the index server client so callers can use Pascal-cased
 * properties instead of its lowercase fields. Every property reads and writes straight through to
 * the wrapped instance, so changes show up on the object returned by InnerInfo and nothing is
 * copied.
 */
namespace Belveza.Runtime.Wrappers.ELOIndexServerBS
{
    public class ELODelegateWorkflowInfo
    {
        private EloixClient.IndexServer.WFDelegateNodeInfo m_innerInfo = null;

        public ELODelegateWorkflowInfo()
        {
            m_innerInfo = new EloixClient.IndexServer.WFDelegateNodeInfo();
        }

        /// <summary>
        /// Adopts the given instance as is. A null argument leaves every property throwing
        /// NullReferenceException until InnerInfo is assigned.
        /// </summary>
        public ELODelegateWorkflowInfo(EloixClient.IndexServer.WFDelegateNodeInfo innerInfo)
        {
            m_innerInfo = innerInfo;
        }

        public int BackNodeMoveX { get { return m_innerInfo.backNodeMoveX; } set { m_innerInfo.backNodeMoveX = value; } }
        public int BackNodeMoveY { get { return m_innerInfo.backNodeMoveY; } set { m_innerInfo.backNodeMoveY = value; } }
        public string BackNodeName { get { return m_innerInfo.backNodeName; } set { m_innerInfo.backNodeName = value; } }
        public string BackNodeComment { get { return m_innerInfo.backNodeComment; } set { m_innerInfo.backNodeComment = value; } }
        public int DelegateNodeMoveX { get { return m_innerInfo.delegateNodeMoveX; } set { m_innerInfo.delegateNodeMoveX = value; } }
        public int DelegateNodeMoveY { get { return m_innerInfo.delegateNodeMoveY; } set { m_innerInfo.delegateNodeMoveY = value; } }
        public string DelegateNodeName { get { return m_innerInfo.delegateNodeName; } set { m_innerInfo.delegateNodeName = value; } }
        public string DelegateNodeComment { get { return m_innerInfo.delegateNodeComment; } set { m_innerInfo.delegateNodeComment = value; } }
        public string DelegateNodeToUserId { get { return m_innerInfo.delegateToUserId; } set { m_innerInfo.delegateToUserId = value; } }
        public string FlowId { get { return m_innerInfo.flowId; } set { m_innerInfo.flowId = value; } }
        public int NodeId { get { return m_innerInfo.nodeId; } set { m_innerInfo.nodeId = value; } }

        /// <summary>
        /// Replacing the inner object redirects all properties at once. Callers holding the
        /// previous instance no longer see the wrapper's changes.
        /// </summary>
        public EloixClient.IndexServer.WFDelegateNodeInfo InnerInfo { get { return m_innerInfo; } set { m_innerInfo = value; } }
    }
}
