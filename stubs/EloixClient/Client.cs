// Stand-in for the index server's client library: the service interfaces that the library calls,
// the connection, and the other client types. Only what the library uses.
using System;
using System.Collections.Generic;
using System.IO;

namespace EloixClient.IndexServer
{
    public partial interface IXConnIXServicePortIF_2
    {
        WFEditNode beginEditWorkFlowNode(int flowId, int nodeId, LockZ lockZ);
        EditInfo changeSordMask(Sord sord, string maskId, EditInfoZ editInfoZ);
        void checkinConfigFiles(ConfigFile[] configFiles, LockZ lockZ);
        void checkinCounters(CounterInfo[] counterInfos, LockZ lockZ);
        Document checkinDocBegin(Document document);
        Document checkinDocEnd(Sord sord, SordZ sordZ, Document document, LockZ lockZ);
        int checkinDocMask(DocMask docMask, DocMaskZ docMaskZ, LockZ lockZ);
        int[] checkinNotes(string objId, Note[] notes, NoteZ noteZ, LockZ lockZ);
        int[] checkinReminder(Reminder reminder, int[] receiverIds, bool withRemind, LockZ lockZ);
        int checkinSord(Sord sord, SordZ sordZ, LockZ lockZ);
        int checkinUser(UserInfo userInfo, CheckinUsersZ checkinUsersZ, LockZ lockZ);
        void checkinUsers(UserInfo[] userInfos, CheckinUsersZ checkinUsersZ, LockZ lockZ);
        int checkinWorkFlow(WFDiagram diagram, WFDiagramZ diagramZ, LockZ lockZ);
        int[] checkinWorkflowTemplate(WFDiagram diagram, WFDiagramZ diagramZ, LockZ lockZ);
        Aspect checkoutAspect(string aspectId, AspectZ aspectZ, LockZ lockZ);
        ConfigFile[] checkoutConfigFiles(string[] names, ConfigFileZ configFileZ, LockZ lockZ);
        CounterInfo[] checkoutCounters(string[] counterNames, bool incrementCounters, LockZ lockZ);
        EditInfo checkoutDoc(string objId, string docId, EditInfoZ editInfoZ, LockZ lockZ);
        DocMask checkoutDocMask(string maskId, DocMaskZ docMaskZ, LockZ lockZ);
        Keyword[] checkoutKeywords(string[] ids, KeywordZ keywordZ, int max, LockZ lockZ);
        EditInfo checkoutSord(string objId, EditInfoZ editInfoZ, LockZ lockZ);
        Sord checkoutSord(string objId, SordZ sordZ, LockZ lockZ);
        UserInfo checkoutUser(string userId, CheckoutUsersZ checkoutUsersZ, LockZ lockZ);
        UserInfo[] checkoutUsers(string[] ids, CheckoutUsersZ checkoutUsersZ, LockZ lockZ);
        WFDiagram checkoutWorkFlow(string flowId, WFTypeZ flowType, WFDiagramZ diagramZ, LockZ lockZ);
        WFDiagram checkoutWorkflowTemplate(string flowId, string version, WFDiagramZ diagramZ, LockZ lockZ);
        IdName[] collectWorkFlows(WFTypeZ flowType);
        EditInfo createDoc(string parentId, string maskId, string docTemplate, EditInfoZ editInfoZ);
        DocMask createDocMask(string maskId);
        Note createNote(string objId);
        Reminder createReminder(string objId);
        EditInfo createSord(string parentId, string maskId, EditInfoZ editInfoZ);
        UserInfo createUser(string templateId);
        WFDiagram createWorkFlow(string name, WFTypeZ flowType);
        void endEditWorkFlowNode(int flowId, int nodeId, bool terminate, bool cancel, string name, string comment, int[] succNodesIdx);
        void findClose(string searchId);
        ServerInfo getServerInfo();
        FindResult findFirstSords(FindInfo findInfo, int max, SordZ sordZ);
        FindResult findFirstWorkflows(FindWorkflowInfo findInfo, int max, WFDiagramZ diagramZ);
        FindResult findNextSords(string searchId, int idx, int max, SordZ sordZ);
        FindResult findNextWorkflows(string searchId, int idx, int max);
        JobState processTrees(NavigationInfo navInfo, ProcessInfo procInfo);
        JobState queryJobState(string jobGuid, bool waitForJob, bool fullInfo, bool detailedInfo);
        void refSord(string oldParentId, string newParentId, string objId, int manSortIdx);
        void restoreSord(string objId, RestoreOptions restoreOptions);
        int startWorkFlow(string templateId, string flowName, string objId);
        int terminateWorkFlow(string flowId, LockZ lockZ);
    }

    public partial interface IXServicePortIFAuth
    {
        string executeRegisteredFunctionString(string functionName, string args);
        FindResult findFirstSords(FindInfo findInfo, int max, SordZ sordZ);
    }

    public class Any
    {
        public object value;
    }

    public static class AnyToObject
    {
        public static Any fromObject(object value) { return new Any { value = value }; }
    }

    [Serializable]
    public class IndexValue
    {
        public int type;
        [Newtonsoft.Json.JsonProperty("value")]
        private object m_value;

        public object GetIndexValue() { return m_value; }

        public void SetIndexValue(object value) { m_value = value; }

        public bool IsEmptyValue()
        {
            return m_value == null || (m_value is string s && s.Length == 0);
        }
    }

    /// <summary>
    /// FindTasksInfo has no fields in this stub, unlike the client library's class, which carries
    /// the options for a task search.
    /// </summary>
    public class FindTasksInfo { }

    public enum SordTypeEnum { }

}
