namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    using System;
    using System.Xml.Serialization;
    using EloixClient.IndexServer;

    /// <summary>
    /// Holds information about a task.
    /// </summary>
    public class ELOTaskInfo
    {
        private UserTask m_userTask = null;
        private Reminder m_reminder = null;
        private Activity m_activity = null;
        private WFCollectNode m_wfNode = null;
        private ELOIXWrapper m_ixWrapper = null;
        private ELORepositoryNode m_repNode = null;
        private ELOWorkflowDiagram m_wfDiag = null;

        /// <summary>
        /// Creates a new instance of this class.
        /// </summary>
        public ELOTaskInfo()
        {
        }


        /// <summary>
        /// Constructor to create a new instance from a UserTask
        /// </summary>
        /// <param name="userTask">The <typeparamref name="UserTask"/> from the IndexServer.</param>
        /// <param name="ixWrapper">A <typeparamref name="ELOIXWrapper"/> object.</param>
        public ELOTaskInfo(UserTask userTask, ELOIXWrapper ixWrapper = null)
        {
            m_userTask = userTask;
            m_reminder = userTask.reminder;
            m_activity = userTask.activity;
            m_wfNode = userTask.wfNode;
            m_ixWrapper = ixWrapper;
        }


        /// <summary>
        /// Indicates if the task represents a workflow node.
        /// </summary>
        public bool IsWorkflow => m_wfNode != null;


        /// <summary>
        /// Indicates if the task represents an activity.
        /// </summary>
        public bool IsActivity => m_activity != null;


        /// <summary>
        /// Indicates if the task represents a reminder.
        /// </summary>
        public bool IsReminder => m_reminder != null;


        /// <summary>
        /// Indicates if the task represents a workflow node and if the ratio of the length is expired or not
        /// </summary>
        public bool IsOverTimeLimit => IsWorkflow && m_wfNode.overTimeLimit;


        /// <summary>
        /// Indicates if the workflow has a form workflow specification assigned
        /// </summary>
        public bool IsFormWorkflow => !string.IsNullOrEmpty(this.FormSpecification);


        /// <summary>
        /// Gets information about a reminder. This is null if the task does not represent a reminder.
        /// </summary>
        [XmlElement("reminder")]
		public Reminder Reminder 
        { 
            get => m_reminder; 
            set => m_reminder = value; 
        }

        /// <summary>
        /// Gets information about an activity. This is null if the task does not represent an activity.
        /// </summary>
        [XmlElement("activity")]
		public Activity Activity 
        { 
            get => m_activity; 
            set => m_activity = value; 
        }

        /// <summary>
        /// Gets information about a workflow node. This is null if the task does not represent a workflow node.
        /// </summary>
        [XmlElement("wfnode")]
		public WFCollectNode WFNode 
        { 
            get => m_wfNode; 
            set => m_wfNode = value; 
        }

        /// <summary>
        /// Gets the workflow status. This may be empty if the task does not represent a workflow node or the workflow is not in the appropriate state.
        /// </summary>
        [XmlIgnore()]
		public string Status 
        { 
            get 
            {
                string retVal = string.Empty;

                if (m_wfNode is not null)
                    retVal = m_wfNode.flowStatus; 

                return retVal; 
            }
        }


        /// <summary>
        /// Gets the form workflow specification. This may be empty if the task does not represent a workflow node.
        /// </summary>
        [XmlIgnore()]
		public string FormSpecification 
        { 
            get 
            {
                string retVal = string.Empty;
                
                if(m_wfNode != null) 
                    retVal = m_wfNode.formSpec; 

                return retVal;
            } 
        }


        /// <summary>
        /// Gets the happening that made the task appear. The happening depends on the task type: For a workflow node this will be the current workflow node, for an activity or a reminder the object to do will be returned. 
        /// </summary>
        [XmlIgnore()]
		public string Name 
        { 
            get 
            {
                string retVal = string.Empty;
                if (m_wfNode != null) 
                    retVal = m_wfNode.nodeName;
                else 
                    if(m_reminder != null) 
                        retVal = m_reminder.name; 
                    else 
                        if(m_activity != null) 
                            retVal = m_activity.name; 

                return retVal;
            } 
        }


        /// <summary>
        /// returns the object ID on which the task occured.
        /// </summary>
        [XmlIgnore()]
		public string ObjID 
        { 
            get 
            {
                string retVal = string.Empty;
                if (m_wfNode is not null)
                {
                    if(String.IsNullOrEmpty(m_wfNode.objGuid))
                    {
                        retVal = m_wfNode.objId.ToString();
                    }
                    else
                    {
                        retVal = m_wfNode.objGuid;
                    }
                }
                else
                    if(m_reminder is not null)
                    {
                        if(!String.IsNullOrEmpty(m_reminder.objGuid))
                            retVal = m_reminder.objGuid;
                        else
                            retVal = m_reminder.objId.ToString();
                    }
                    else
                        if(m_activity is not null) 
                            retVal = m_activity.objGuid;
                        else 
                            if(m_userTask is not null && m_userTask.sord is not null)
                                retVal = m_userTask.sord.guid;

                return retVal;
            } 
        }

        /// <summary>
        /// returns the type of the object on which the task occured.
        /// </summary>
        [XmlIgnore()]
		public int ObjType 
        { 
            get 
            {
                int retVal = 0;
                if (m_wfNode is not null) 
                    retVal = m_wfNode.objType;
                else 
                    if(m_reminder is not null) 
                        retVal = m_reminder.objType; 
                    else 
                        if(m_activity is not null) 
                            retVal = 0;
                        else
                            if(m_userTask is not null && m_userTask.sord is not null)
                                retVal = m_userTask.sord.type;

                return retVal;
            } 
        }


        /// <summary>
        /// returns the object priority.
        /// </summary>
        [XmlIgnore()]
		public int Priority 
        { 
            get 
            {
                int retVal = 0;
                if (m_wfNode is not null)
                    retVal = m_wfNode.prio;
                else 
                    if(m_reminder is not null) 
                        retVal = m_reminder.prio; 
                    else 
                        if(m_activity is not null) 
                            retVal = m_activity.prio;

                return retVal;
            } 
        }


        /// <summary>
        /// Returns the repository node.
        /// </summary>
        /// <param name="refresh">Indicates whether the node should be read again if it is already available.</param>
        /// <returns>A <typeparamref name="ELORepositoryNode"/>object.</returns>
        public ELORepositoryNode GetRepositoryNode(bool refresh = false)
        {
            ELORepositoryNode node = m_repNode;

            if (node == null | refresh)
            {
                if (m_ixWrapper != null)
                {
                    string guid = this.ObjID;
                    if (! string.IsNullOrEmpty(guid))
                    {
                        m_repNode = this.m_ixWrapper.ReadNode(guid);
                        node = m_repNode;
                    }
                }
            }

            return node;
        }


        /// <summary>
        /// Gets the start date. This can be null if the task has no start date.
        /// </summary>
        [XmlIgnore()]
		public DateTime? StartDate 
        { 
            get 
            {
                DateTime? dt = null;
                
                if (this.m_wfNode is not null && ! string.IsNullOrEmpty(this.m_wfNode.activateDateIso))
                    dt = ELOTools.ConvertISODate(this.m_wfNode.activateDateIso);
                else
                    if (this.m_reminder is not null && !string.IsNullOrEmpty(this.m_reminder.promptDateIso))
                        dt = ELOTools.ConvertISODate(this.m_reminder.promptDateIso);
                    else
                        if (this.m_activity is not null && !string.IsNullOrEmpty(this.m_activity.sentAtIso))
                            dt = ELOTools.ConvertISODate(this.m_activity.sentAtIso);

                return dt;
            } 
        }


        /// <summary>
        /// Gets the time limit date. This can be null if the task has no time limit date.
        /// </summary>
        [XmlIgnore()]
		public DateTime? TimeLimitDate 
        { 
            get 
            {
                DateTime? dt = null;
                
                if (this.m_wfNode is not null && !string.IsNullOrEmpty(this.m_wfNode.timeLimitIso))
                    dt = ELOTools.ConvertISODate(this.m_wfNode.timeLimitIso);
                else
                    if (this.m_reminder is not null && !string.IsNullOrEmpty(this.m_reminder.dueDateIso))
                        dt = ELOTools.ConvertISODate(this.m_reminder.dueDateIso);
                    else
                        if (this.m_activity is not null && !string.IsNullOrEmpty(this.m_activity.dueDateIso))
                            dt = ELOTools.ConvertISODate(this.m_activity.dueDateIso);

                return dt;
            } 
        }


        /// <summary>
        /// Gets the user name.
        /// </summary>
        [XmlIgnore()]
		public string UserName 
        { 
            get 
            {
                string retVal = string.Empty;
                if (this.m_wfNode is not null)
                    retVal = this.m_wfNode.userName;
                else 
                    if(this.m_reminder is not null) 
                        retVal = this.m_reminder.receiverName; 
                    else 
                        if(this.m_activity is not null) 
                            retVal = this.m_activity.receiverName;

                return retVal;
            } 
        }

        public ELOWorkflowDiagram GetWorkflowDiagram(bool refresh = false)
        {
            ELOWorkflowDiagram wfDiag = this.m_wfDiag;

            if (wfDiag == null | refresh)
            {
                if (this.IsWorkflow && this.m_ixWrapper != null)
                {
                    wfDiag = this.m_ixWrapper.GetWorkflowDiagram(this.m_wfNode.flowId.ToString(), Belveza.Runtime.Wrappers.ELOIndexServerBS.WorkflowType.Active);
                    m_wfDiag = wfDiag;
                }
            }

            return wfDiag;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
