/*
 * Wraps an index server workflow diagram, exposing its fields as XML-serializable properties, some
 * of them also mapped to database fields. Most reads and writes pass straight through to the inner
 * object. The node list is built once at construction as an ELOWorkflowNodeCollection pointing
 * back to this diagram, and an optional ELOIXWrapper records the server the workflow belongs to.
 * Dates convert between DateTime and the inner ISO strings through ELOTools, and the start mode
 * and lock state are derived from the inner flags and lock id.
 */
using System.Xml.Serialization;
using System;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOWorkflowDiagram
    {
        /// <summary>
        /// A new diagram starts with lock id -1, which Locked reports as 0 (not locked).
        /// </summary>
        public ELOWorkflowDiagram() : this(new EloixClient.IndexServer.WFDiagram(), null)
        {
            m_innerDiagram.lockId = -1;
        }

        /// <summary>
        /// No server wrapper is given; IXWrapper stays null until set.
        /// </summary>
        public ELOWorkflowDiagram(EloixClient.IndexServer.WFDiagram innerDiagram) : this(innerDiagram, null)
        {
        }

        #region members

        /// <summary>
        /// Bit 11 of the inner flags; when it is set, the workflow starts automatically.
        /// </summary>
        private const int WORKFLOW_AUTOSTART_FLAG = 2048;

        private ELOWorkflowNodeCollection m_nodes = null;
        private EloixClient.IndexServer.WFDiagram m_innerDiagram = null;
        private ELOIXWrapper m_ixWrapper = null;
        #endregion members

        #region methods

        /// <summary>
        /// The node collection is filled from the inner diagram's nodes only when that array is not
        /// null; otherwise it starts empty.
        /// </summary>
        public ELOWorkflowDiagram(EloixClient.IndexServer.WFDiagram innerDiagram, ELOIXWrapper ixWrapper)
        {
            m_innerDiagram = innerDiagram;
            m_nodes = new ELOWorkflowNodeCollection(this);
            if (m_innerDiagram.nodes != null)
                m_nodes.AddRange(innerDiagram.nodes, this);
            m_ixWrapper = ixWrapper;
        }

        #endregion methods

        #region casting methods

        public static explicit operator EloixClient.IndexServer.WFDiagram(ELOWorkflowDiagram diag)
        {
            // Returns the wrapped object itself, not an object rebuilt from Nodes.
            return diag.m_innerDiagram;
        }

        #endregion casting methods

        #region properties
        
        [XmlElement("acl")]
        public string ACL
        {
            get { return m_innerDiagram.acl; }
            set { m_innerDiagram.acl = value; }
        }

        [XmlElement("completiondate")]
        public System.DateTime CompletionDate
        {
            // The inner value is an ISO string, converted in both directions by ELOTools.
            get { return ELOTools.ConvertISODate(m_innerDiagram.completionDateIso); }
            set { m_innerDiagram.completionDateIso = ELOTools.GetISODate(value); }
        }

        [XmlElement("guid")]
        public string Guid
        {
            get { return m_innerDiagram.guid; }
            set { m_innerDiagram.guid = value; }
        }

        [XmlElement("id")]
        public int ID
        {
            get { return m_innerDiagram.id; }
            set { m_innerDiagram.id = value; }
        }

        [XmlIgnore]
        public EloixClient.IndexServer.WFDiagram InnerDiagram
        {
            get { return m_innerDiagram; }
        }

        [ELODBField("wf_flow_name")]
        [XmlElement("name")]
        public string Name
        {
            get { return m_innerDiagram.name; }
            set { m_innerDiagram.name = value; }
        }

        [XmlElement("nametranslationkey")]
        public string NameTranslationKey
        {
            get { return m_innerDiagram.nameTranslationKey; }
            set { m_innerDiagram.nameTranslationKey = value; }
        }

        [XmlElement("ownername")]
        public string OwnerName
        {
            get { return m_innerDiagram.ownerName; }
            set { m_innerDiagram.ownerName = value; }
        }

        /// <summary>
        /// The second argument names LockUserName next to the database column for the lock owner.
        /// </summary>
        [ELODBField("wf_locked_owner", "LockUserName")]
        [XmlElement("lockuserid")]
        public int LockUserId
        {
            get { return m_innerDiagram.lockId; }
            set { m_innerDiagram.lockId = value; }
        }

        [ELODBField("wf_locked")]
        public int Locked
        {
            get 
            {
                int result = 0;
                // Any lock id of 0 or more counts as locked: -1 gives 0 and 0 gives 1.
                if (m_innerDiagram.lockId >= 0)
                    result = 1;
                return result; 
            }
        }

        [XmlElement("lockusername")]
        public string LockUserName
        {
            get { return m_innerDiagram.lockName; }
            set { m_innerDiagram.lockName = value; }
        }

        [XmlElement("ownerid")]
        public int OwnerID
        {
            get { return m_innerDiagram.ownerId; }
            set { m_innerDiagram.ownerId = value; }
        }

        [ELODBField("wf_eloobjid")]
        [XmlElement("objid")]
        public string ObjID
        {
            get { return m_innerDiagram.objId; }
            set { m_innerDiagram.objId = value; }
        }

        [XmlElement("objtype")]
        public int ObjType
        {
            get { return m_innerDiagram.objType; }
            set { m_innerDiagram.objType = value; }
        }

        [XmlElement("overtimelimit")]
        public bool OverTimeLimit
        {
            get { return m_innerDiagram.overTimeLimit; }
            set { m_innerDiagram.overTimeLimit = value; }
        }

        [XmlArray("nodes")]
        [XmlArrayItem("node")]
        public ELOWorkflowNodeCollection Nodes
        {
            // Replacing the collection does not touch the inner diagram's nodes array.
            get { return m_nodes; }
            set { m_nodes = value; }
        }

        [ELODBField("wf_prio")]
        [XmlElement("priority")]
        public int Priority
        {
            get { return m_innerDiagram.prio; }
            set { m_innerDiagram.prio = value; }
        }

        [XmlElement("startmanually")]
        public bool StartManually
        {
            // Manual start means the auto-start bit is clear: flags 0 reads true, and flags 2048
            // reads false.
            get { return (m_innerDiagram.flags & WORKFLOW_AUTOSTART_FLAG) != WORKFLOW_AUTOSTART_FLAG; }
            set
            {
                // Setting false sets the bit. Setting true subtracts it only when present, so
                // flags 2049 becomes 1 and flags 1 stays 1.
                if (value == false)
                    m_innerDiagram.flags = (m_innerDiagram.flags | WORKFLOW_AUTOSTART_FLAG);
                else
                {
                    if ((m_innerDiagram.flags & WORKFLOW_AUTOSTART_FLAG) == WORKFLOW_AUTOSTART_FLAG)
                        m_innerDiagram.flags = (m_innerDiagram.flags - WORKFLOW_AUTOSTART_FLAG);
                }
            }
        }

        [XmlElement("startdate")]
        public System.DateTime StartDate
        {
            get { return ELOTools.ConvertISODate(m_innerDiagram.startDateIso); }
            set { m_innerDiagram.startDateIso = ELOTools.GetISODate(value); }
        }

        [XmlElement("templateid")]
        public int TemplateID
        {
            get { return m_innerDiagram.templateId; }
            set { m_innerDiagram.templateId = value; }
        }

        [XmlElement("templatename")]
        public string TemplateName
        {
            get { return m_innerDiagram.templateName; }
            set { m_innerDiagram.templateName = value; }
        }

        [XmlElement("timelimit")]
        public int TimeLimit
        {
            get { return m_innerDiagram.timeLimit; }
            set { m_innerDiagram.timeLimit = value; }
        }

        [XmlElement("timelimitdate")]
        public System.DateTime TimeLimitDate
        {
            get { return ELOTools.ConvertISODate(m_innerDiagram.timeLimitIso); }
            set { m_innerDiagram.timeLimitIso = ELOTools.GetISODate(value); }
        }

        [XmlElement("versionname")]
        public string VersionName
        {
            get
            {
                // Null when the inner diagram carries no version object.
                if (m_innerDiagram.version != null)
                    return m_innerDiagram.version.version;
                return null;
            }
            set
            {
                // Creates the version object on first write so the name has somewhere to go.
                if (m_innerDiagram.version == null)
                    m_innerDiagram.version = new EloixClient.IndexServer.WFVersion();
                m_innerDiagram.version.version = value;
            }
        }

        /// <summary>
        /// Represents the server this workflow belongs to.
        /// </summary>
        [XmlIgnore]
        public ELOIXWrapper IXWrapper
        {
            get { return m_ixWrapper; }
            set { m_ixWrapper = value; }
        }

        [XmlElement("type")]
        public WorkflowType Type
        {
            get
            {
                // Any inner type other than FINISHED or TEMPLATE reads as Active.
                WorkflowType result = WorkflowType.Active;
                if (m_innerDiagram.type.Equals(EloixClient.IndexServer.WFTypeC.FINISHED))
                    result = WorkflowType.Finished;
                else if (m_innerDiagram.type.Equals(EloixClient.IndexServer.WFTypeC.TEMPLATE))
                    result = WorkflowType.Template;
                return result;
            }
            set
            {
                // Values other than the three listed leave the inner type unchanged.
                if (value == WorkflowType.Active)
                    m_innerDiagram.type = EloixClient.IndexServer.WFTypeC.ACTIVE;
                else if (value == WorkflowType.Finished)
                    m_innerDiagram.type = EloixClient.IndexServer.WFTypeC.FINISHED;
                else if (value == WorkflowType.Template)
                    m_innerDiagram.type = EloixClient.IndexServer.WFTypeC.TEMPLATE;
            }
        }

        #endregion properties
    }
}
