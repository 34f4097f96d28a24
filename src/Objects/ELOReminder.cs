/*
 * Wraps an index-server Reminder record behind read-write properties. Most of them pass values
 * directly to and from a field of the same type on the inner object, sometimes under a different
 * name such as desc, prio or name. The three date properties instead convert between DateTime and
 * the record's ISO string fields through ELOTools on every access, so nothing is cached. Those
 * date properties and the inner record are marked XmlIgnore, so XmlSerializer handles only the
 * pass-through properties. The public parameterless constructor lets it create an instance and
 * fill it through the setters.
 */
using EloixClient.IndexServer;
using System;
using System.Xml.Serialization;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    public class ELOReminder
    {
        /// <summary>
        /// Chains to the wrapping constructor with a new empty Reminder, so an instance made this
        /// way starts with a non-null inner record.
        /// </summary>
        public ELOReminder()
            : this(new EloixClient.IndexServer.Reminder())
        {
        }

      /// <summary>
      /// Protected so derived classes can reach the wrapped record. The null initializer runs first
      /// and is overwritten by the constructor body.
      /// </summary>
      protected EloixClient.IndexServer.Reminder m_innerReminder =  null;

        /// <summary>
        /// Keeps the caller's reference, so property changes made here show up on that Reminder. A
        /// null argument makes each property throw on access.
        /// </summary>
        public ELOReminder(EloixClient.IndexServer.Reminder innerReminder)
        {
            m_innerReminder = innerReminder;
        }

        /// <summary>
        /// Converted from the stored ISO string on each get and back to one on each set. XmlIgnore
        /// keeps it out of serialized XML, so it is neither written nor restored there.
        /// </summary>
        [XmlIgnore()]
        public DateTime CreateDate
        {
            get
            {
                return ELOTools.ConvertISODate(m_innerReminder.createDateIso);
            }
            set
            {
                m_innerReminder.createDateIso = ELOTools.GetISODate(value);
            }
        }

        public bool Deleted
        {
            get
            {
                return m_innerReminder.deleted;
            }
            set
            {
                m_innerReminder.deleted = value;
            }
        }

        /// <summary>
        /// Same conversion pattern as CreateDate, but backed by dueDateIso. It is also skipped by
        /// XML serialization.
        /// </summary>
        [XmlIgnore()]
        public DateTime DueDate
        {
            get
            {
                return ELOTools.ConvertISODate(m_innerReminder.dueDateIso);
            }
            set
            {
                m_innerReminder.dueDateIso = ELOTools.GetISODate(value);
            }
        }

        public string Description
        {
            get
            {
                return m_innerReminder.desc;
            }
            set
            {
                m_innerReminder.desc = value;
            }
        }

        public int ID
        {
            get
            {
                return m_innerReminder.id;
            }
            set
            {
                m_innerReminder.id = value;
            }
        }

        /// <summary>
        /// Internal accessor for code in the same assembly that needs the raw record. Setting it
        /// repoints every property, and XmlIgnore stops the serializer from descending into it.
        /// </summary>
        [XmlIgnore()]
        internal Reminder InnerReminder{ get => m_innerReminder; set => m_innerReminder = value; }

        public bool NotifyOnDelete
        {
            get
            {
                return m_innerReminder.notifyOnDelete;
            }
            set
            {
                m_innerReminder.notifyOnDelete = value;
            }
        }

        public bool NotifyOnView
        {
            get
            {
                return m_innerReminder.notifyOnView;
            }
            set
            {
                m_innerReminder.notifyOnView = value;
            }
        }

        public string ObjectGuid
        {
            get
            {
                return m_innerReminder.objGuid;
            }
            set
            {
                m_innerReminder.objGuid = value;
            }
        }

        public int ObjectId
        {
            get
            {
                return m_innerReminder.objId;
            }
            set
            {
                m_innerReminder.objId = value;
            }
        }

        public int ObjectType
        {
            get
            {
                return m_innerReminder.objType;
            }
            set
            {
                m_innerReminder.objType = value;
            }
        }

        public int Priority
        {
            get
            {
                return m_innerReminder.prio;
            }
            set
            {
                m_innerReminder.prio = value;
            }
        }

        /// <summary>
        /// Backed by promptDateIso and handled like the other two dates: converted on each access
        /// and left out of XML.
        /// </summary>
        [XmlIgnore()]
        public DateTime PromptDate
        {
            get
            {
                return ELOTools.ConvertISODate(m_innerReminder.promptDateIso);
            }
            set
            {
                m_innerReminder.promptDateIso = ELOTools.GetISODate(value);
            }
        }

        public int ReceiverId
        {
            get
            {
                return m_innerReminder.receiverId;
            }
            set
            {
                m_innerReminder.receiverId = value;
            }
        }

        public string ReceiverName
        {
            get
            {
                return m_innerReminder.receiverName;
            }
            set
            {
                m_innerReminder.receiverName = value;
            }
        }
        
        public int SenderId
        {
            get
            {
                return m_innerReminder.senderId;
            }
            set
            {
                m_innerReminder.senderId = value;
            }
        }

        public string SenderName
        {
            get
            {
                return m_innerReminder.senderName;
            }
            set
            {
                m_innerReminder.senderName = value;
            }
        }

        /// <summary>
        /// Maps to the record's name field, while Description maps to desc, so the two hold
        /// separate values.
        /// </summary>
        public string ShortName
        {
            get
            {
                return m_innerReminder.name;
            }
            set
            {
                m_innerReminder.name = value;
            }
        }

    }
}
