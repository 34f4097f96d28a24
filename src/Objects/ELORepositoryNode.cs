/*
 * Wraps one index-server Sord record so callers can treat a document or folder as one object with
 * typed properties. Almost every property reads or writes straight into the wrapped Sord, and most
 * setters raise a local dirty flag. MaskGUID, ParentGUID, map data, extended properties and the
 * tag live only on the wrapper. Work that needs the server goes through the IELOIXWrapper held in
 * m_ixWrapper: memo reads, map data, child searches, downloads, aspect definitions and WriteNode.
 * Those calls throw when no wrapper is attached, as happens after FromJson or the parameterless
 * constructor. Aspect (GEN 2) metadata is read and written through the Sord's aspects dictionary,
 * and plain index keys go through the ELOObjectKeyCollection built over the same Sord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using EloixClient.IndexServer;

using Newtonsoft.Json;
using Belveza.Parsers.Expressions;

namespace Belveza.Runtime.Wrappers.ELOIndexServerBS.Objects
{
    /// <summary>
	/// This represents a repository item (document or folder)
	/// </summary>
	[Serializable]
	public class ELORepositoryNode : ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// Only raised through SetPropertyChanged. The property setters below never raise it; they
        /// call SetDirty instead, so listeners hear only about changes that callers announce
        /// themselves.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name. Does nothing when no handler is subscribed.
        /// </summary>
        public void SetPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Constructor (empty constructor for XML serialization)
        /// </summary>
        public ELORepositoryNode()
            : this(new EloixClient.IndexServer.Sord(), null, null)
		{
		}

        /// <summary>
        /// Local file name kept only on the wrapper. Nothing else in this class reads it.
        /// </summary>
        protected string m_eswFileName = null;
        /// <summary>
        /// Bag for arbitrary caller data. The property is XmlIgnore, and since it is not part of
        /// the Sord, ToJson leaves it out too.
        /// </summary>
        protected Hashtable m_extendedProperties = new Hashtable();
        /// <summary>
        /// Set and read only through ParentCollection. No other member here uses it.
        /// </summary>
        protected ELORepositoryNodeCollection m_parentCollection = null;
        /// <summary>
        /// Starts from the Sord's aclItems in the constructor. Edits made to it reach the Sord's
        /// array only when SetAclItems copies them back.
        /// </summary>
        protected ELOACLItemCollection m_aclItems = null;
        /// <summary>
        /// Member set that describes which Sord fields were requested. It falls back to
        /// SordC.mbLean and is exposed through the explicit SordZ cast.
        /// </summary>
        protected SordZ m_sordz = null;
        /// <summary>
        /// Built over the same Sord and this node, so FileName and SetMetaData without an aspect
        /// name read and write the Sord's keys through it.
        /// </summary>
        protected ELOObjectKeyCollection m_keys = null;
        /// <summary>
        /// The single backing store for nearly every property. ToJson serializes only this object.
        /// </summary>
        protected Sord m_innerSord = null;
        /// <summary>
        /// Set by most setters and cleared only by SetClean. FullText, HistCount, Status,
        /// IsDeleted, IsLinked, SpaceGUID, DocumentID and MemoWinLineBreak change the Sord without
        /// setting it.
        /// </summary>
        protected bool m_isDirty = false;
        /// <summary>
        /// Starts empty. In this class it is only read, by DocVersions and GetAssociatedUserIds.
        /// </summary>
        protected ELODocVersionCollection m_docVersions = new ELODocVersionCollection();
        /// <summary>
        /// Override for ChildCount, where -1 means "use the Sord's childCount". Nothing here sets
        /// any other value, and the ChildCount setter resets it to -1.
        /// </summary>
        protected int m_internalChildCount = -1;
        /// <summary>
        /// Stored for callers through the ReadNodeFlags property. No member here changes its
        /// behaviour based on it.
        /// </summary>
        protected ReadNodeFlags m_readNodeFlags = ReadNodeFlags.None;
        /// <summary>
        /// Cache of map data, at most one entry per domain name compared case-insensitively.
        /// QueryMapData fills it, HasMapData reads it, and WriteMapData writes every entry back.
        /// </summary>
        protected List<ELOMapData> m_mapData = new List<ELOMapData>();
        /// <summary>
        /// Needed by ReadMemo, QueryMapData, WriteMapData, GetChildNodes, DownloadAsStream,
        /// SetMetaData for new keys, and WriteNode. Each of these throws when it is null.
        /// </summary>
        [NonSerialized]
        protected IELOIXWrapper m_ixWrapper = null;
        /// <summary>
        /// Kept on the wrapper, not in the Sord. MaskID and MaskName use the Sord's fields, and
        /// ToJson does not carry this value.
        /// </summary>
        protected string m_maskGUID = null;
        /// <summary>
        /// Like the mask GUID, held only here. ParentID reads the Sord's parentId, and this value
        /// is independent of it.
        /// </summary>
        protected string m_parentGUID = null;
        /// <summary>
        /// Opaque caller value, excluded from JSON and XML.
        /// </summary>
        protected object m_tag = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="innerSord">Sord object used as inner reference for this node</param>
        /// <param name="sordz"></param>
        public ELORepositoryNode(Sord innerSord, SordZ sordz = null, ELOIXWrapper ixWrapper = null) 
		{
            // If sordZ is null, we default to the lean member set
            if (sordz == null)
                sordz = SordC.mbLean;

			// innerSord must not be null, because its aclItems is read just below.
			m_innerSord = innerSord;
            // The key collection receives the same Sord instance, so key edits land directly in
            // the Sord's objKeys.
            m_keys = new ELOObjectKeyCollection(m_innerSord, this);
            m_sordz = sordz;
            m_ixWrapper = ixWrapper;

            // The cast uses ELOACLItemCollection's own conversion from the Sord's AclItem array.
            // When the Sord has none, an empty collection is created instead.
            if (innerSord.aclItems != null)
                m_aclItems = (ELOACLItemCollection)innerSord.aclItems;
            else
                m_aclItems = new ELOACLItemCollection();
        }

        /// <summary>
        /// Explicit operator to get to the SORD object from an ELORepositoryNode
        /// </summary>
        /// <param name="node">The ELORepositoryNode object from which we want to get the inner SORD object</param>
        /// <returns>The SORD object</returns>
        public static explicit operator Sord(ELORepositoryNode node)
        {
            // Returns the live Sord instance. Changes made through it bypass the setters, so
            // IsDirty will not reflect them.
            return node.m_innerSord;
        }

        /// <summary>
        /// Explicit operator to get to the SORDZ object from an ELORepositoryNode
        /// </summary>
        /// <param name="node">The ELORepositoryNode object from which we want to get the inner SORDZ object</param>
        /// <returns>The SORDZ object</returns>
        public static explicit operator SordZ(ELORepositoryNode node)
        {
            // Returns the stored member set, which is SordC.mbLean when none was passed to the
            // constructor, or SordC.mbAll after FromJson.
            return node.m_sordz;
        }

        /// <summary>
        /// Reads the memo property
        /// </summary>
        /// <param name="refresh">Set to true if you want a hard refresh between consecutive memo reads</param>
        public void ReadMemo(bool refresh = false)
        {
            // A node without a Sord silently returns without doing anything.
            if (m_innerSord != null)
            {
                // The memo is fetched only when desc is empty or a refresh is forced. For example,
                // with desc "abc" and refresh false nothing happens, while refresh true re-reads
                // it.
                if (String.IsNullOrEmpty(m_innerSord.desc) | refresh)
                {
                    if (m_ixWrapper != null)
                    {
                        // Reads a second copy of the node by GUID with only the Memo flag and
                        // takes just its memo. The value is written into desc directly, so the
                        // dirty flag is not touched.
                        ELORepositoryNode fullNode = m_ixWrapper.ReadNode(m_innerSord.guid, ReadNodeFlags.Memo);

                        m_innerSord.desc = fullNode.Memo;
                    }

                    else
                    {
                        // Thrown only when a read is actually needed. A node whose memo is already
                        // loaded works without a wrapper.
                        throw new ArgumentNullException("m_ixWrapper is empty. Cannot read memo text");
                    }
                }
            }

        }

        /// <summary>
        /// Marks the node as clean
        /// </summary>
        internal void SetClean()
        {
            // Internal, so only code in this assembly can clear the pending-change flag.
            m_isDirty = false;
        }

        /// <summary>
        /// Marks the node as dirty
        /// </summary>
        internal void SetDirty()
        {
            m_isDirty = true;
        }

        /// <summary>
        /// Sets the AclItems collection into the innerSord object
        /// </summary>
        public void SetAclItems()
        {
            // Copies the wrapper collection back into the Sord's array through the collection's
            // conversion. Until this runs, edits to ACLItems are not visible in the Sord.
            m_innerSord.aclItems = (AclItem[])m_aclItems;
        }

        /// <summary>
        /// Access rights as returned from the repository
        /// </summary>
        [XmlElement("acl")]
        public virtual string ACL
        {
            get
            {
                // The raw access-rights string from the Sord. The setter also marks the node
                // dirty.
                return m_innerSord.acl;
            }

            set
            {
                m_innerSord.acl = value;
                this.SetDirty();
            }

        }

        /// <summary>
        /// Extended properties that can be attached to this object
        /// </summary>
        [XmlIgnore]
        public Hashtable ExtendedProperties
        {
            get
            {
                return m_extendedProperties;
            }

        }

        /// <summary>
        /// The local name of the ESW file corresponding to this node
        /// </summary>
        [XmlIgnore]
        public string ESWFileName
        {
            get
            {
                return m_eswFileName;
            }
            set
            {
                m_eswFileName = value;
            }
        }


        /// <summary>
        /// Collection of ACL items for the node
        /// </summary>
        [XmlIgnore]
		public ELOACLItemCollection ACLItems
		{
            get
            {
                return m_aclItems;
            }
        }

        /// <summary>
        /// Returns the child entries count in case of ARCPATH entries
        /// </summary>
        [XmlElement("childcount")]
        public virtual int ChildCount
        {
            get
            {
                // For example, with no override (-1) and a Sord childCount of 12, this returns 12.
                // Any other stored override value wins over the Sord.
                return m_internalChildCount != -1 ? m_internalChildCount : m_innerSord.childCount;
            }

            set
            {
                // Clears the override first, so the value written to the Sord is what the getter
                // returns afterwards.
                m_internalChildCount = -1;
                m_innerSord.childCount = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// Color ID for document or folder
        /// This is represented as "Kind" inside the wrapper
		/// </summary>
		[XmlElement("colorid")]
        public virtual int ColorID
        {
            get
            {
                // The colour is stored in the Sord's kind field.
                return m_innerSord.kind;
            }

            set
            {
                m_innerSord.kind = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// A collection of internal document versions if any
        /// </summary>
        [XmlIgnore]
        public ELODocVersionCollection DocVersions
        {
            get
            {
                return m_docVersions;
            }

        }

        /// <summary>
        /// If this document has no versions attached, we need to have one documentId somewhere.
        /// </summary>
        [XmlElement("documentid")]
        public virtual int DocumentID
        {
            get
            {
                // Returns 0 when there is no Sord or no current document version; otherwise it
                // returns the version's id.
                if (m_innerSord != null)
                    return m_innerSord.docVersion == null ? 0 : m_innerSord.docVersion.id;
                else
                    return 0;
            }
            set
            {
                m_innerSord.doc = value;
            }
        }

        /// <summary>
        /// The current document version
        /// </summary>
        [XmlIgnore]
        public ELODocVersion DocVersion
        {
            get
            {
                if (m_innerSord != null)
                    return m_innerSord.docVersion != null ? new ELODocVersion(m_innerSord.docVersion) : null;
                else
                    return null;
            }
        }

        /// <summary>
        /// External date field
        /// </summary>
        [XmlElement("externaldate")]
        public virtual DateTime ExternalDate
        {
            get
            {
                // The Sord holds the date as an ISO string, and ELOTools converts it in both
                // directions.
                return ELOTools.ConvertISODate(m_innerSord.XDateIso);
            }
            set
            {
                m_innerSord.XDateIso = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOTools.GetISODate(value);
                this.SetDirty();
            }
        }

        /// <summary>
        /// This is just an alias (getter/setter) for this node's filename.
        /// It's just a shortcut to "GetKeyVaue(51)". Only applies to leaf (documents) nodes.
        /// If SetKeyValue is called with whatever index for this field, it will simply be ignored
        /// When this .setter is called, any existing value is overwritten.
        /// Refrain from using the "ELO_FNAME" key directly
        /// </summary>
        [XmlIgnore]
		public string FileName
		{
			get
			{
				// Key index 51 holds the file name. When the key is missing the getter returns an
				// empty string, never null.
				ELOObjectKey key = m_keys.GetByIndex(51);

				if (key != null)
					return key.Value;
				else 
					return string.Empty;
			}

			set
			{
                // Writes index 51 under the name ELO_FNAME and overwrites any existing value.
                m_keys.SetValue(51, "ELO_FNAME", value);
			}
		}

        /// <summary>
        /// Set to true if the document is full text indexed
        /// </summary>
        [XmlElement("fulltext")]
		public virtual bool FullText
		{
			get
			{
				// Reads the Sord's details object without a null check, so details must be loaded.
				return m_innerSord.details.fulltext;
			}
			set
			{
				m_innerSord.details.fulltext = value;
			}
		}

		/// <summary>
		/// The node's GUID identifier
		/// </summary>
		[XmlElement("guid")]
		public virtual string GUID
		{
            get
            {
                return m_innerSord.guid;
            }

            set
            {
                m_innerSord.guid = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// Returns a list of aspect names, whether the aspect is attached or not
        /// </summary>
        /// <returns></returns>
        public List<string> GetAspectNames()
        {
            // Always returns a new list, which is empty when there is no Sord or no aspects
            // dictionary.
            List<string> ret =new List<string>();

            if (m_innerSord != null)
            {
                if (m_innerSord.aspects != null)
                {
                    ret = m_innerSord.aspects.Keys.ToList();
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns teh internal document version file extension (if any) or the extension of the 
        /// object's file name. For example, if this node is associated with a PDF document but the (normal, non gen 2) file name
        /// is for example "Description.DOCX", this function returns "PDF"
        /// </summary>
        /// <returns></returns>
        public string GetExtension()
        {
            // The extension comes from the current document version when there is one, and
            // otherwise from FileName.
            string ext = null;
            string fileName = FileName;

            if (this.DocVersion != null)
            {
                // For a version whose extension is "PDF", this gives "PDF", which the step below
                // turns into ".PDF".
                ext = this.DocVersion.Extension;
            }
            else
            {
                if (!String.IsNullOrEmpty(fileName))
                {
                    // Path.GetExtension already includes the dot. For example, "Description.DOCX"
                    // gives ".DOCX", which passes through unchanged.
                    ext = System.IO.Path.GetExtension(fileName);
                }
            }

            // Returns null when there is neither a version nor a file name, and returns an empty
            // string for a file name without an extension.
            if (!String.IsNullOrEmpty(ext))
            {
                if (!ext.StartsWith("."))
                {
                    ext = "." + ext;
                }
            }

            return ext;
        }

        /// <summary>
        /// True if the node has a document associated with it
        /// </summary>
        [XmlElement("hasdocument")]
		public bool HasDocument
		{
			get
			{
				// Depends only on whether a current version object was loaded into the Sord.
				return m_innerSord.docVersion != null;
			}
		}

        /// <summary>
        /// True if this node is a GEN 2 object
        /// </summary>
        [XmlIgnore]
		public bool IsGen2
		{
			get
			{
				// Any attached aspect counts; see HasAspectData with no name.
				return this.HasAspectData();
			}
		}

        /// <summary>
        /// True if the node has attachments
        /// </summary>
        [XmlElement("hasattachment")]
		public virtual bool HasAttachment
		{
			get
			{

                bool b = false;

				// Either a loaded attachment version or a positive attachment id counts as an
				// attachment.
				if (m_innerSord.attVersion != null || m_innerSord.att > 0)
				{
					b = true;
				}
                return b;
			}
		}

        /// <summary>
        /// The node's history count
        /// </summary>
        [XmlElement("histcount")]
		public virtual int HistCount
		{
			get
			{
				// Copied straight to and from the Sord, without marking the node dirty.
				return m_innerSord.histCount;
			}

			set
			{
				m_innerSord.histCount = value;
			}
		}


        /// <summary>
        /// True if there is a memo attached to this node
        /// </summary>
        [XmlIgnore]
        public bool HasMemo
        {
            get
            {
                // Reflects only the desc currently loaded. ReadMemo fetches it from the server
                // when it is empty.
                if (m_innerSord != null)
                    return !String.IsNullOrEmpty(m_innerSord.desc);
                else
                    return false;
            }
        }

        /// <summary>
        /// The node's ID
        /// </summary>
        [XmlElement("id")]
		public virtual int ID 
		{
            get
            {
                return m_innerSord.id;
            }

            set
            {
                m_innerSord.id = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// True if the current node object has pending changes. 
        /// Not yet checked back in. A call to WriteNode resets this flag
        /// </summary>
        [XmlIgnore]
        public bool IsDirty
        {
            get
            {
                return m_isDirty;
            }
        }

        /// <summary>
        /// True if the node is a GENERATOR2 DYNREG instructor
        /// </summary>
        [XmlIgnore]
        public bool IsDynReg
        {
            get
            {
                // Compares the memo as loaded against each prefix in
                // ELOIXGlobals.DynRegInstructors and stops at the first match. StartsWith(string)
                // is culture-sensitive.
                bool b = false;

                if (!String.IsNullOrEmpty(this.Memo))
                {
                    foreach (string instructor in ELOIXGlobals.DynRegInstructors)
                    {
                        if (this.Memo.StartsWith(instructor))
                        {
                            b = true;
                            break;
                        }
                    }
                }

                return b;
            }
        }

        /// <summary>
        /// True if this list item is explicitly locked (SEM, Document, Attachment)
        /// </summary>
        public virtual bool IsLocked
        {
            get
            {
                // Any lock id of 0 or more counts as a lock, so all three fields must be negative
                // for the node to be unlocked. For example, lockId -1, lockIdDoc 3 and lockIdSord
                // -1 give true.
                if (m_innerSord != null)
                    return m_innerSord.lockId >= 0 || m_innerSord.lockIdDoc >= 0 || m_innerSord.lockIdSord >= 0;
                else
                    return false;
            }
        }

        /// <summary>
        /// True if the node is linked. In an environment with multiple ELO Servers, the repository may have multiple copies of a node.
        /// This node represents a second copy, which links to a master node.
        /// EXPERIMENTAL / NOT SUPPORTED
        /// </summary>
        public virtual bool IsLinked
        {
            get
            {
                // The getter returns false when details was not loaded, but the setter writes into
                // details directly.
                return m_innerSord.details != null ? m_innerSord.details.linked : false;
            }
            set
            {
                m_innerSord.details.linked = value;
            }
        }

        /// <summary>
        /// Document insert date
        /// </summary>
        [XmlElement("insertdate")]
        public virtual DateTime InsertDate
        {
            get
            {
                // Same ISO string conversion as ExternalDate, applied to the insert date.
                return ELOTools.ConvertISODate(m_innerSord.IDateIso);
            }
            set
            {
                m_innerSord.IDateIso = Belveza.Runtime.Wrappers.ELOIndexServerBS.ELOTools.GetISODate(value);
                this.SetDirty();
            }
        }

        /// <summary>
        /// A collection of keys for this object
        /// </summary>
        [XmlArray("keys")]
        [XmlArrayItem("key")]
        public ELOObjectKeyCollection Keys
        {
            get
            {
                // Exposes the collection built in the constructor over the same Sord.
                return m_keys;
            }
        }

        /// <summary>
        /// Readonly lock ID
        /// </summary>
        [XmlElement("lockid")]
		public virtual int LockID
		{
            get
            {
                // Writing the lock id only changes the local Sord and marks the node dirty.
                // Nothing is locked on the server here.
                return m_innerSord.lockId;
            }
            set
            {
                m_innerSord.lockId = value;
                this.SetDirty();
            }
        }

		/// <summary>
		/// Readonly lock name
		/// </summary>
		[XmlElement("lockname")]
		public virtual string LockName
		{
            get
            {
                return m_innerSord.lockName;
            }
            set
            {
                m_innerSord.lockName = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The node's mask ID
        /// </summary>
        [XmlElement("maskid")]
		public virtual int MaskID
		{
            get
            {
                // The numeric mask id in the Sord. FillExpressionDic and GetMetaData use it to
                // look up the mask in the wrapper's MaskCache.
                return m_innerSord.mask;
            }
            set
            {
                m_innerSord.mask = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The node's mask GUID
        /// </summary>
        [XmlElement("maskguid")]
        public virtual string MaskGUID
        {
            get
            {
                // Returned from the local field, not derived from MaskID or MaskName.
                return m_maskGUID;    
            }
            set
            {
                m_maskGUID = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The name of the mask used for this node
        /// </summary>
        [XmlElement("maskname")]
		public virtual string MaskName
		{
            get
            {
                return m_innerSord.maskName;
            }
            set
            {
                m_innerSord.maskName = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The node's memo (description). This property can be used for both reading and writing
        /// Not to be confused with the "ReadMemo" function.
		/// </summary>
		[XmlElement("memo")]
		public virtual string Memo
        {
            get
            {
                // The raw desc field, using Unix line breaks. ReadMemo fills it when it is empty.
                return m_innerSord.desc;
            }
            set
            {
                m_innerSord.desc = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// Memo field translated into WINDOWS line breaks 
        /// </summary>
        [XmlIgnore]
        public string MemoWinLineBreak
        {
            get
            {
                // Expands each "\n" to "\r\n". For example, "a\nb" becomes "a\r\nb". Null or empty
                // values are returned unchanged.
                if (!String.IsNullOrEmpty(m_innerSord.desc))
                    return m_innerSord.desc.Replace("\n", "\r\n");
                else
                    return m_innerSord.desc;
            }

            set
            {
                // Reverses the getter by collapsing "\r\n" to "\n". A lone "\r" is kept. Unlike
                // Memo, this setter does not mark the node dirty.
                if (!String.IsNullOrEmpty(value))
                    m_innerSord.desc = value.Replace("\r\n", "\n");
                else
                    m_innerSord.desc = value;
            }
        }

        /// <summary>
        /// Owner name
        /// </summary>
        [XmlElement("ownername")]
        public virtual string OwnerName
        {
            get
            {
                // Reads the same ownerName field as UserName.
                return m_innerSord.ownerName;
            }
            set
            {
                m_innerSord.ownerName = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// Document owner ID
        /// </summary>
        [XmlElement("ownerid")]
        public virtual int OwnerId
        {
            get
            {
                // Reads the same ownerId field as UserID. GetAssociatedUserIds always starts with
                // this value.
                return m_innerSord.ownerId;
            }
            set
            {
                m_innerSord.ownerId = value;
                this.SetDirty();
            }
        }


        /// <summary>
        /// Parent Node ID
        /// </summary>
        [XmlElement("parentid")]
        public virtual int ParentID
        {
            get
            {
                // The numeric parent id in the Sord. It is independent of the locally held
                // ParentGUID.
                return m_innerSord.parentId;
            }
            set
            {
                m_innerSord.parentId = value;
                this.SetDirty();
            }
        }

        public virtual int ObjFlags
        {
            get
            { 
                // Always 0 in this class; virtual, so a derived node can supply its own value.
                return 0; 
            }
        }

        /// <summary>
        /// The GUID of the current node's parent
        /// </summary>
        [XmlElement("parentguid")]
        public virtual string ParentGUID
        {
            get
            {
                // Held only on the wrapper, and not filled from the Sord here.
                return m_parentGUID;
            }
            set
            {
                m_parentGUID = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// Read node flags that were used to create this node
        /// </summary>
        [XmlIgnore]
        public ReadNodeFlags ReadNodeFlags
        {
            get
            {
                // Stored as given. Nothing in this class sets it from a read.
                return m_readNodeFlags;
            }
            set
            {
                m_readNodeFlags = value;
            }
        }

        /// <summary>
        /// The node's internal short name
        /// </summary>
        [XmlElement("shortname")]
		public virtual string ShortName
		{
            get
            {
                // The Sord's name field, which ToString also returns.
                return m_innerSord.name;
            }
            set
            {
                m_innerSord.name = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// If this node is associated with a space, this returns the space's GUID. Guid idetifier of the space the node resides in.
        /// This property is null when the node does not reside in a "SPACE", but is not null when the node resides inside a space.
        /// It is recommended to always check for hasnull/Nullable objectt properties, by declaring them as nullable items. Example:
        /// string spaceGuid;
        /// if(node.SpaceGuid!=null){
        ///     spaceGuid = node.SpaceGuid;
        /// }
        /// </summary>
        [XmlElement("spaceguid")]
		public virtual string SpaceGUID
		{
			get
			{
                // Returns null when there is no Sord. The setter writes directly and does not mark
                // the node dirty.
                if (m_innerSord != null)
                    return m_innerSord.spaceGuid;
                else return null;
			}
			set
			{
                m_innerSord.spaceGuid = value;
			}
		}

        /// <summary>
        /// The node's sort order
        /// </summary>
        [XmlElement("sortorder")]
		public virtual int SortOrder
		{
			get
			{
				// Like FullText, this assumes the Sord's details object is loaded.
				return m_innerSord.details.sortOrder;
			}
			set
			{
				m_innerSord.details.sortOrder = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The node's active/deleted status (1=deleted, 0=active)
        /// </summary>
        [XmlElement("status")]
		public virtual int Status
		{
			get
			{
				// Maps the Sord's deleted flag to 1 or 0.
				return m_innerSord.deleted ? 1 : 0;
			}
			set
			{
				// Only the exact value 1 marks the node deleted. Any other number, for example 2,
				// sets it active. The change does not mark the node dirty.
				m_innerSord.deleted = value == 1 ? true : false;
            }
        }

        /// <summary>
        /// Timestamp property. YYYYMMDDHHMMSS    
        /// </summary>
        [XmlElement("timestamp")]
        public virtual string Timestamp
        {
            get
            {
                // The Sord's timestamp string, passed through unchanged.
                return m_innerSord.TStamp;
            }
            set
            {
                m_innerSord.TStamp = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The node type (types from 254 up are documents, 9999 is the root)
        /// </summary>
        [XmlElement("type")]
        public virtual int Type
        {
            get
            {
                // The numeric type, which IsDocument, IsFolder and IsRoot classify.
                return m_innerSord.type;
            }
            set
            {
                m_innerSord.type = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The node's user ID
        /// </summary>
        [XmlElement("userid")]
        public virtual int UserID
        {
            get
            {
                // An alias for OwnerId over the same ownerId field, so setting either one changes
                // both.
                return m_innerSord.ownerId;
            }
            set
            {
                m_innerSord.ownerId = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// The node's user name
        /// </summary>
        [XmlElement("username")]
        public virtual string UserName
        {
            get
            {
                // An alias for OwnerName over the same ownerName field.
                return m_innerSord.ownerName;
            }
            set
            {
                m_innerSord.ownerName = value;
                this.SetDirty();
            }
        }

        /// <summary>
        /// Returns a description of this node (calls short name)
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns the Sord's name, which may be null.
            return m_innerSord.name;
        }

        [JsonIgnore, XmlIgnore]
        public IELOIXWrapper IXWrapper
        {
            // Excluded from JSON and XML. Setting it enables the server-backed methods on nodes
            // built without a wrapper.
            get { return m_ixWrapper; }
            set { m_ixWrapper = value; }
        }

        [JsonIgnore, XmlIgnore]
        public ELORepositoryNodeCollection ParentCollection
        {
            // Excluded from JSON and XML; it is only stored here.
            get { return m_parentCollection; }
            set { m_parentCollection = value; }
        }

        [JsonIgnore, XmlIgnore]
        public object Tag
        {
            get
            {
                return m_tag;
            }
            set
            {
                m_tag = value;
            }
        }

        /// <summary>
        /// True if the current node is a generic document. All types >= 254 are considered documents, except for the root (9999)
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public virtual bool IsDocument
        {
            get
            {
                // For example, type 254 is a document, while types 253 and 9999 are not. IsFolder
                // is exactly the complement of this test.
                return (this.Type >= SordC.LBT_DOCUMENT) && (this.Type != 9999);
            }
        }

        /// <summary>
        /// True if the current node is at the top of the hierarchy. IE, no parents, parent ID=0 and TYPE=9999
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public virtual bool IsRoot
        {
            get
            {
                // True only for type 9999. IsFolder also returns true for that type.
                if (m_innerSord != null)
                    return m_innerSord.type == 9999;
                else 
                    return this.Type == 9999;
            }
        }

        /// <summary>
        /// True if this is a real folder
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public virtual bool IsFolder
        {

            get
            {
                // For example, types 0 to 253 and 9999 are folders, while 254 and 5000 are not.
                return (this.Type < SordC.LBT_DOCUMENT) || (this.Type == 9999);
            }
        }

        /// <summary>
        /// True is this node is deleted
        /// </summary>
        [JsonIgnore, XmlIgnore]
        public virtual bool IsDeleted
		{
			get
			{
				// The same Sord flag that Status exposes as 1 or 0. Setting it does not mark the
				// node dirty.
				return m_innerSord.deleted;
			}

			set
			{
				m_innerSord.deleted = value;
			}
		}


        /// <summary>
        /// Returns true if a node is associated with a repository folder path
        /// The folder need not be named with a full path, just using its name is acceptable
        /// </summary>
        /// <param name="folderNameOrPath"></param>
        /// <returns></returns>
        public bool IsInPath(string folderNameOrPath)
        {
            bool bInPath = false;

            // An empty or null path is rejected before any path is examined.
            if (String.IsNullOrEmpty(folderNameOrPath))
                throw new ArgumentNullException("Folder path must not be empty");

            // A node without loaded reference paths always returns false.
            if (m_innerSord.refPaths != null)
            {
                // In case the folder path is not fully qualified, we do it here
                if (!folderNameOrPath.Contains(ELOIXWrapper.ELODelimiter))
                    folderNameOrPath = ELOIXWrapper.ELODelimiter + folderNameOrPath;

                // The test is a case-insensitive substring match against each reference path. The
                // loop does not stop early, and the result is true if any path matches.
                foreach (ArcPath arcPath in m_innerSord.refPaths)
                {
                    string asString = arcPath.pathAsString;

                    if (asString.ToLower().Contains(folderNameOrPath.ToLower()))
                    {
                        bInPath = true;
                    }
                }

            }

            return bInPath;
        }

        /// <summary>
        /// True if the node has map data associated with it
        /// </summary>
        /// <param name="domainName"></param>
        /// <returns></returns>
        public bool HasMapData(string domainName = null)
        {
            // Without a domain name, the default domain "objekte" is checked.
            if(String.IsNullOrEmpty(domainName))
            {
                domainName = "objekte";
            }

            // Looks only in the local cache, so QueryMapData must run first. Domain names are
            // compared case-insensitively.
            ELOMapData mapData = m_mapData.FirstOrDefault<ELOMapData>(i => String.Compare(i.DomainName, domainName, true) == 0);

            if (mapData != null)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Queries map data 
        /// </summary>
        /// <param name="domainNames"></param>
        /// <param name="reload"></param>
        public void QueryMapData(string[] domainNames = null, bool reload=false)
        {
            if (m_ixWrapper == null)
                throw new ArgumentException("ELORepositoryNode not associated with an IXWrapper");

            // Without domain names, only "objekte" is queried.
            if (domainNames == null || domainNames.Length == 0)
            {
                domainNames = new string[] { "objekte" };
            }

            foreach (string dn in domainNames)
            {
                // Each domain is fetched only if it is not already cached, unless reload is set.
                ELOMapData mapData = m_mapData.FirstOrDefault<ELOMapData>(i => String.Compare(i.DomainName, dn, true) == 0);

                // The non-short-circuit | evaluates both sides, which has no effect here. On
                // reload, the cached entry is dropped before the new fetch.
                if (mapData == null | reload)
                {
                    if (mapData != null)
                        m_mapData.Remove(mapData);

                    try
                    {
                        // Looks up the domain's map data by this node's ID as a string. Any
                        // exception, also for a domain name that is no ELOMapName, is caught and
                        // ignored, so a failed fetch leaves the domain absent from the cache,
                        // and HasMapData then returns false.
                        mapData = m_ixWrapper.GetMapData(this.ID.ToString(), (ELOMapName)Enum.Parse(typeof(ELOMapName), dn, true));
                        m_mapData.Add(mapData);
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Writes each queried map data object back into the repository
        /// </summary>
        public void WriteMapData()
        {
            if (m_ixWrapper == null)
                throw new ArgumentException("ELORepositoryNode not associated with an IXWrapper");

            // Writes every cached entry back, changed or not. Nothing is written if QueryMapData
            // was never called.
            foreach (ELOMapData md in m_mapData)
            {
                m_ixWrapper.WriteMap(md);
            }
        }


        /// <summary>
        /// Returns a list of user IDs that this node is currently associated with
        /// </summary>
        /// <returns></returns>
        public List<int> GetAssociatedUserIds()
        {
            List<int> ret = new List<int>();

            // The owner is always first. Later ids are added only if not already present, so order
            // follows first appearance.
            ret.Add(this.OwnerId);

            // Next comes the owner of the current version, if one was loaded.
            if (m_innerSord.docVersion != null)
            {
                if(!ret.Contains(m_innerSord.docVersion.ownerId))
                    ret.Add(m_innerSord.docVersion.ownerId);
            }

            if(this.DocVersions.Count > 0)
            {
                // Then the UserID of each entry in DocVersions. For example, owner 5, version
                // owner 5 and versions by 7 and 5 give [5, 7].
                IEnumerable<int> dvUserIDs = this.DocVersions.Select(i => i.UserID);

                foreach(int userId in dvUserIDs)
                {
                    if (!ret.Contains(userId))
                    {
                        ret.Add(userId);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Creates a node from JSON holding its SORD properties
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static ELORepositoryNode FromJson(string json)
        {
            // Uses Newtonsoft's default settings, so the JSON must use the Sord's own property
            // names.
            JsonSerializer serializer = JsonSerializer.Create();

            Sord theSord=null;

            using (StringReader sr = new StringReader(json))
            using (JsonTextReader jr = new JsonTextReader(sr))
            {
                // A JSON literal null produces a null Sord, which the constructor cannot accept.
                theSord = serializer.Deserialize<Sord>(jr);
            }

            // The node gets the full member set but no wrapper. IXWrapper must be assigned before
            // any server-backed call.
            return new ELORepositoryNode(theSord, SordC.mbAll);
        }

        /// <summary>
        /// Creates JSON from the current node and its SORD properties
        /// </summary>
        /// <returns></returns>
        public string ToJson()
        {
            JsonSerializer jser = JsonSerializer.Create();

            using (StringWriter sw = new StringWriter())
            {
                // Only the Sord is serialized. MaskGUID, ParentGUID, map data, extended properties
                // and the tag are lost in a ToJson and FromJson round trip.
                jser.Serialize(sw, m_innerSord);

                return sw.ToString();
            }

        }

        /// <summary>
        /// Fills an expression dictionary with this node's properies. That way,
        /// we can utilize this information when evaluating expressions
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public ExpressionDictionary FillExpressionDic(ExpressionDictionary dic=null)
        {
            // A caller's dictionary is extended in place and returned. Otherwise a new one is
            // created.
            if (dic == null)
                dic = new ExpressionDictionary();

            ELODocMask mask = null;

            // Without a wrapper there is no mask, and key values are added as raw strings without
            // type conversion.
            if (m_ixWrapper != null)
                mask = m_ixWrapper.MaskCache[this.MaskID];

            // Registers both the raw Sord and this wrapper object before the index keys are added.
            dic.AddObject(m_innerSord, null,"{", true);
            dic.AddObject(this, "Object", "{", true);

            if (this.Keys != null && this.Keys.Count > 0)
            {
                foreach (ELOObjectKey key in this.Keys)
                {
                    // Keys without a name are skipped, since they cannot form a variable name.
                    if (String.IsNullOrEmpty(key.Name))
                        continue;

                    // ALWAYS uppercases, unlike FillExpressionTabs that inserts non escaped keys as won in the
                    // IXWrapper node property
                    string keyName = "[" + key.Name.ToUpper() + "]";
                    // For example, a key named "amount" is stored as "[AMOUNT]".
                    object theVal = key.Value;

                    // Only non-empty values on nodes with a known mask are typed. The mask line is
                    // found by the key's index.
                    if(theVal != null && !"".Equals(theVal) && mask != null)
                    {
                        ELODocMaskLine maskLine = mask.Lines.GetByIndex(key.Index);

                        if(maskLine != null)
                        {
                            if (maskLine.IsNumberType)
                            {
                                // Number fields become decimals, and ISO date fields become
                                // nullable dates.
                                theVal =  ELOTools.ConvertNumberToDecimal(key.Value);
                            }
                            else if(maskLine.IsISODate)
                            {
                                theVal = ELOTools.ConvertISODateNullable(key.Value);
                            }
                        }
                    }

                    // A conversion that yields null drops the key entirely. A later key with the
                    // same upper-cased name overwrites an earlier one.
                    if(theVal != null)
                        dic[keyName] = theVal;
                }
            }

            return dic;
        }

        /// <summary>
        /// Replaces any object properties in a string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string FormatObjectString(string str)
        {
            // Builds a new dictionary on every call, including the mask-cache lookup, before
            // ExpressionParser substitutes the variables.
            ExpressionDictionary dic = this.FillExpressionDic();

            string ret = ExpressionParser.ReplaceVariables(str, dic);

            return ret;
        }

        /// <summary>
        /// Performs a search for child nodes
        /// </summary>
        /// <returns></returns>
        public ELORepositoryNodeCollection GetChildNodes(int? maxItems = null)
        {
            // Child searches need the server, so a node without a wrapper throws.
            if (m_ixWrapper == null)
                throw new ArgumentException("IXWrapper object is empty. Cannot invoke search");

            ELORepositoryNodeCollection ret = new ELORepositoryNodeCollection();

            ELOFindOptions fo = new ELOFindOptions();

            // Both the search filter and the result collection use this node's GUID as the parent.
            ret.ParentID=this.GUID;
            fo.ParentID = this.GUID;

            // Without maxItems, the find options keep their defaults for page size and limit.
            if (maxItems != null)
            {
                fo.MaxItems = maxItems;

                if(maxItems.Value < 1000)
                    fo.FindStep = maxItems.Value;
                else
                    fo.FindStep = maxItems.Value;
            }

            // The first page decides the path taken below. When there are no more results, the
            // collection from the wrapper is returned as it is.
            ELOFindResult findResult = m_ixWrapper.FindFirstSords(fo);

            if (findResult.MoreResults)
            {
                int offset = 0;

                // Collects each page and then asks for the next one at the running offset. For
                // example, after a first page of 100 nodes the next fetch starts at offset 100
                // with the same step size.
                while (true)
                {
                    foreach (ELORepositoryNode node in findResult.Nodes)
                    {
                        ret.Add(node);
                    }

                    if (findResult.MoreResults)
                    {
                        offset += findResult.Nodes.Count;
                        findResult = m_ixWrapper.FindNextSords(findResult, offset, fo.FindStep);
                    }

                    else
                        break;
                }
            }

            else
            {
                // In the single-page case, the wrapper's own collection is returned and its
                // ParentID is set to this node's GUID.
                ret = findResult.Nodes;
                ret.ParentID = this.GUID;
            }

            // The search is closed on both the single-page and the multi-page path.
            m_ixWrapper.FindClose(findResult);

            return ret;
        }

        /// <summary>
        /// Returns true if this is a new (virgin) sord object
        /// </summary>
        /// <returns></returns>
        public bool IsNewSord()
        {
            // An id of 0 or a negative id means the Sord has not been stored in the repository
            // yet.
            if (m_innerSord.id <= 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Downloads the underlying document as a memory stream
        /// The responsibility of closing the stream belongs to the called code.
        /// Close the stream as soon as possible
        /// </summary>
        /// <returns></returns>
        public MemoryStream DownloadAsStream()
        {
            // The caller owns the returned stream and must dispose of it.
            if (m_ixWrapper != null)
            {
                MemoryStream ms = new MemoryStream();
                string fileExtension = String.Empty;

                if (this.DocVersion != null)
                {
                    // When a current version is loaded, its URL is downloaded. Otherwise the
                    // document is fetched by this node's GUID.
                    m_ixWrapper.DownloadFile(this.DocVersion.URL, ms);
                    fileExtension = this.DocVersion.Extension;
                }

                else
                {
                    m_ixWrapper.DownloadDocument(this.GUID, ms, ref fileExtension);
                }

                // The stream is rewound so that readers start at the first byte.
                ms.Seek(0, SeekOrigin.Begin);

                return ms;
            }
            else
            {
                throw new ArgumentException("m_ixWrapper is empty. Cannot download as a stream");
            }
        }

        /// <summary>
        /// Downloads the file content as a string
        /// </summary>
        /// <param name="enc"></param>
        /// <returns></returns>
        public string DownloadAsText(Encoding enc=null)
        {
            // Encoding.Default is UTF-8 on .NET 8. StreamReader still honours a byte-order mark in
            // the data.
            if (enc == null) enc = Encoding.Default;

            string result = null;

            // Both the stream and the reader are disposed here, so only the text outlives the
            // call.
            using (MemoryStream ms = this.DownloadAsStream())
            {
                using (StreamReader sr = new StreamReader(ms, enc))
                {
                    result = sr.ReadToEnd();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns FilterMode.Include, simple helper function
        /// </summary>
        /// <returns></returns>
        public FilterMode Include()
        {
            // Helper that returns FilterMode.Include.
            return FilterMode.Include;
        }

        /// <summary>
        /// Returns FilterMode.Exclude, simple helper function
        /// </summary>
        /// <returns></returns>
        public FilterMode Exclude()
        {
            // Helper that returns FilterMode.Exclude.
            return FilterMode.Exclude;
        }

        /// <summary>
        /// Returns the number of lines (IDictionaryEntry objects) associated with an aspect
        /// </summary>
        /// <param name="aspectName"></param>
        /// <returns></returns>
        public int GetAspectLineCount(string aspectName)
        {
            if (String.IsNullOrEmpty(aspectName))
                throw new ArgumentException("Aspect name is null or empty");

            // The lookup uses the upper-cased name, which matches how SetMetaData stores aspect
            // names.
            aspectName = aspectName.ToUpper();

            int ret = 0;

            if (m_innerSord != null)
            {
                if (m_innerSord.aspects != null)
                {
                    if (m_innerSord.aspects.ContainsKey(aspectName))
                    {
                        // Returns the number of lines for the aspect, or 0 when the aspect or the
                        // aspects dictionary is missing.
                        ret = m_innerSord.aspects[aspectName].Count;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns all meta data for this node as a dictionary
        /// We make the assumption that there is *ONE* value of each key contained inside an aspect
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> GetMetaData()
        {
            // Uses every flag in IndexValueType.All, so the keyword-list, relation and aspect-name
            // flags in that set apply.
            return GetMetaData(IndexValueType.All);
        }

        /// <summary>
        /// Returns all meta data for this node as a dictionary
        /// We make the assumption that there is *ONE* value of each key contained inside an aspect
        /// </summary>
        /// <param name="ivt"></param>
        /// <param name="aspectName">Optional aspect name. When specified, returns only meta data for a specified aspect</param>
        /// <param name="aspectLineIndex">Optional aspect line number. Specifies which aspect line to return. Use only with the 'aspectName' parameter</param>
        /// <returns></returns>
        public Dictionary<string, object> GetMetaData(IndexValueType ivt, string aspectName = null, int? aspectLineIndex = null)
        {
            Dictionary<string, object> map = new Dictionary<string, object>();
            ELODocMask mask = null;

            if (aspectLineIndex == null)
                aspectLineIndex = 0;

            if (ivt.HasFlag(IndexValueType.AspectValues))
            {
                if (m_innerSord.aspects != null)
                {
                    if (m_innerSord.aspects.Count > 0)
                    {
                        foreach (KeyValuePair<string, IList<IDictionary<string, IndexValue>>> aspectPair in m_innerSord.aspects)
                        {
                            string asName = aspectPair.Key;

                            if (!String.IsNullOrEmpty(aspectName))
                            {
                                // With an aspect name, all other aspects are skipped. The name is
                                // compared case-insensitively.
                                if (String.Compare(aspectName, asName, true) != 0)
                                    continue;
                            }

                            IList<IDictionary<string, IndexValue>> theLines = aspectPair.Value;

                            // An aspect with fewer lines than the requested index contributes
                            // nothing.
                            if (theLines.Count > aspectLineIndex.Value)
                            {
                                IDictionary<string, IndexValue> theLine = theLines[aspectLineIndex.Value];
                                foreach (KeyValuePair<string, IndexValue> lineKeyPair in theLine)
                                {
                                    string resultKeyName;

                                    // Keys are named "ASPECT.KEY" unless OmitAspectName is set, in
                                    // which case the bare key is used and equal keys from
                                    // different aspects overwrite each other.
                                    if (!ivt.HasFlag(IndexValueType.OmitAspectName))
                                        resultKeyName = asName + "." + lineKeyPair.Key;
                                    else
                                        resultKeyName = lineKeyPair.Key;

                                    object theValue = lineKeyPair.Value.GetIndexValue();

                                    // Check if we need to resolve keyword list entries
                                    if (theValue != null && ivt.HasFlag(IndexValueType.ResolveKeywordLists) && m_ixWrapper is ELOIXWrapper)
                                    {
                                        string lookupValue = theValue.ToString();

                                        ELOIXWrapper eloWrpr = m_ixWrapper as ELOIXWrapper;

                                        // Cache the mask first
                                        if(mask == null)
                                              mask = m_ixWrapper.MaskCache[m_innerSord.mask];

                                        ELOAspect currentAspect = mask.GetAspect(asName);
                                        ELOAspectLine currentLine = currentAspect.Lines[lineKeyPair.Key];

                                        // is a keyword list
                                        if (!String.IsNullOrEmpty(currentLine.KeywordListId))
                                        {
                                            ELOKeywordCollection kwCol = eloWrpr.GetKeywords(currentLine.KeywordListId);

                                            if(kwCol != null && kwCol.Count > 0)
                                            {
                                                // Matches the stored text case-sensitively.
                                                // SingleOrDefault throws if the list holds two
                                                // entries with the same text. When no display value
                                                // is found, the raw value is kept.
                                                ELOKeyword kw = kwCol.SingleOrDefault(i => String.Compare(i.Text, lookupValue) == 0);

                                                if(kw != null && !String.IsNullOrEmpty(kw.DisplayValue))
                                                {
                                                    theValue = kw.DisplayValue;
                                                }
                                            }
                                        }
                                    }

                                    // check if the value might be a GUID (reference to another object)
                                    if (theValue != null && ELOTools.IsGUID(theValue.ToString()) && ivt.HasFlag(IndexValueType.ExpandRelations))
                                    {
                                        // The related node is read in full and flattened with the
                                        // same flags, so its own relations are expanded in turn.
                                        ELORepositoryNode relNode = m_ixWrapper.ReadNode(theValue.ToString());
                                        Dictionary<string, object> theMetaData = relNode.GetMetaData(ivt);

                                        foreach (KeyValuePair<string, object> relPair in theMetaData)
                                        {
                                            // Related values are nested under this key. For
                                            // example, "ASP.REF" with a related "ASP2.NAME" gives
                                            // "ASP.REF.ASP2.NAME".
                                            string metaKey = resultKeyName + "." + relPair.Key;
                                            map[metaKey] = relPair.Value;
                                        }
                                    }

                                    // The raw value, such as the GUID itself, is always kept under
                                    // its own key as well.
                                    if (theValue != null)
                                        map[resultKeyName] = theValue;
                                }
                            }
                        }
                    }
                }
            }

            if (ivt.HasFlag(IndexValueType.ObjKeys))
            {
                // Only the first data entry of each key is used, and empty values are left out. A
                // key with the same name as an earlier entry overwrites it.
                if (m_innerSord.objKeys != null && m_innerSord.objKeys.Length > 0)
                {
                    foreach (ObjKey objKey in m_innerSord.objKeys)
                    {
                        string theKey = objKey.name;
                        string theValue = null;

                        if (objKey.data != null && objKey.data.Length > 0)
                        {
                            theValue = objKey.data[0];
                        }

                        if (!String.IsNullOrEmpty(theValue))
                        {
                            map[theKey] = theValue;
                        }
                    }
                }
            }

            return map;
        }

        /// <summary>
        /// Returns an aspect or an object key as its respective data type
        /// The search expression should either be in the form ASPECT_NAME.ITEM_NAME, without
        /// a flag (in this case, we search only for aspect data)
        /// If an aspect name is specified, the keyName parameter should NOT contain the aspect name in it
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="defValue"></param>
        /// <param name="aspectName"></param>
        /// <returns></returns>
        public object GetMetaKey(string keyName, object defValue = null, string aspectName = null)
        {
            // The default value is returned when there are no aspects or the key is not found.
            object theRet = defValue;

            if (m_innerSord.aspects != null)
            {
                if (m_innerSord.aspects.Count > 0)
                {
                    if (String.IsNullOrEmpty(aspectName))
                    {
                        if (keyName.Contains("."))
                        {
                            // Splits only at the first dot. For example, "ASP.KEY.SUB" gives
                            // aspect "ASP" and key "KEY.SUB".
                            string[] split = keyName.Split(new char[] { '.' }, 2);

                            aspectName = split[0];
                            keyName = split[1];
                        }
                    }

                    foreach (KeyValuePair<string, IList<IDictionary<string, IndexValue>>> aspectPair in m_innerSord.aspects)
                    {
                        if (String.IsNullOrEmpty(aspectName) || String.Compare(aspectPair.Key, aspectName, true) == 0)
                        {
                            IList<IDictionary<string, IndexValue>> theLines = aspectPair.Value;
                            if (theLines.Count > 0)
                            {
                                IDictionary<string, IndexValue> theLine = theLines[0];
                                if (theLine.ContainsKey(keyName))
                                {
                                    theRet = theLine[keyName].GetIndexValue();
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return theRet;
        }

        /// <summary>
        /// Returns true of this node is a GEN2 object. GEN2 objects have at least one aspect
        /// </summary>
        /// <returns></returns>
        public bool HasAspectData(string aspectName = null)
        {
            if (m_innerSord != null)
            {

                // User specified, look for the aspect by name
                if(!String.IsNullOrEmpty(aspectName))
                {
                    // With a name, this is true only when that aspect has at least one line.
                    if (this.GetAspectLineCount(aspectName) > 0)
                        return true;
                    else
                        return false;
                }
                else // more primitive aspect data retrieval, just check if there are any attached aspects
                {
                    // Without a name, any aspect entry counts, even one with no lines.
                    if (m_innerSord.aspects != null && m_innerSord.aspects.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// Sets aspect data for this node
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="val"></param>
        /// <param name="aspectName"></param>
        public void SetMetaData(string keyName, Object val, string aspectName = null, int? aspectLineIndex = null, bool addAspectLine = true)
        {
            // An empty key name is rejected before anything is changed.
            if (String.IsNullOrEmpty(keyName))
                throw new ArgumentNullException("KeyName is empty");

            if (String.IsNullOrEmpty(aspectName))
            {
                if (keyName.Contains("."))
                {
                    // Splits at the first dot, as GetMetaKey does. For example, "ASP.KEY" sets key
                    // "KEY" in aspect "ASP".
                    string[] split = keyName.Split(new char[] { '.' }, 2);

                    aspectName = split[0];
                    keyName = split[1];
                }
            }

            // if aspect name exists, somehow set the aspect line property
            if (!String.IsNullOrEmpty(aspectName))
            {
                // Aspect and key names are stored upper-cased, which matches GetAspectLineCount.
                aspectName = aspectName.ToUpper();
                keyName = keyName.ToUpper();

                IList<IDictionary<string, IndexValue>> lines = null;

                // The aspects dictionary must exist. A missing aspect gets a new, empty line list.
                if (m_innerSord.aspects.ContainsKey(aspectName))
                {
                    lines = m_innerSord.aspects[aspectName];
                }
                else
                {
                    lines = new List<IDictionary<string, IndexValue>>();

                    m_innerSord.aspects[aspectName] = lines;
                }

                IDictionary<string, IndexValue> theLine = null;

                int actualIndex = 0;

                if(aspectLineIndex==null)
                {
                    actualIndex = 0;

                    if (lines.Count == 0)
                    {
                        theLine = new Dictionary<string, IndexValue>();
                        lines.Add(theLine);
                    }
                }
                else
                {
                    actualIndex = aspectLineIndex.Value;

                    // When the index is at or past the end, one empty line is appended. For
                    // example, with 2 lines, index 2 adds and uses the third line. With
                    // addAspectLine false the call throws instead.
                    if (actualIndex >= lines.Count)
                    {
                        if (addAspectLine)
                            lines.Add(new Dictionary<string, IndexValue>());
                        else
                            throw new ArgumentException("Invalid aspect line index " + actualIndex.ToString());
                    }
                }

                theLine = lines[actualIndex];

                IndexValue theValue = null;

                // An existing value is overwritten in place. If it becomes empty, the key is
                // removed, so setting an empty value clears the entry.
                if (theLine.ContainsKey(keyName))
                {
                    theValue = theLine[keyName];

                    theValue.SetIndexValue(val);

                    if(theValue.IsEmptyValue())
                    {
                        theLine.Remove(keyName);
                    }
                }
                else // New (previously non-existing) aspect line key
                {
                    // A new key needs the aspect definition, which is read through the concrete
                    // ELOIXWrapper. Any other wrapper type fails at the cast.
                    if (m_ixWrapper == null)
                        throw new ArgumentNullException("IndexServer Wrapper is empty");

                    ELOIXWrapper eloWrp = (ELOIXWrapper)m_ixWrapper;

                    // The aspect definition is looked up by this node's mask id and the
                    // upper-cased aspect name.
                    ELOAspect aspObject = eloWrp.QueryAspect(m_innerSord.mask.ToString(), aspectName);
                    Aspect aspect = (Aspect)aspObject;

                    theValue = new IndexValue();

                    if (aspect.lines.ContainsKey(keyName))
                    {
                        // in this case our code is a bit different, we want to be completely database-agnostic
                        int theType = aspect.lines[keyName].type;

                        // Translates the definition's line type into the IndexValue type: 3113
                        // gives 1, 3106 gives 8, 3118 gives 7, 3132 gives 6, 3116 gives 2, 3130
                        // gives 4, 3131 gives 5, and any other type gives 3.
                        if (theType == (int)AspectLineType.Integer)
                            theType = 1;
                        else if (theType == (int)AspectLineType.User)
                            theType = 8;
                        else if (theType == (int)AspectLineType.Relation)
                            theType = 7;
                        else if (theType == (int)AspectLineType.ISODateTime)
                            theType = 6;
                        else if (theType == (int)AspectLineType.Double)
                            theType = 2;
                        else if (theType == (int)AspectLineType.ISODateOnly)
                            theType = 4;
                        else if (theType == (int)AspectLineType.Time)
                            theType = 5;
                        else
                            theType = 3;

                        theValue.type = theType;
                    }
                    else
                    {
                        // Keys that are not defined in the aspect are rejected, so only declared
                        // lines can be added.
                        throw new ArgumentException("Cannot find line key " + keyName + " in aspect " + aspectName);
                    }

                    theValue.SetIndexValue(val);

                    // An empty new value is never added, which matches the removal rule for
                    // existing keys.
                    if (!theValue.IsEmptyValue())
                    {
                        theLine.Add(keyName, theValue);
                    }
                }
            }
            else // no aspect name used, set the appropriate objkeys value using ObjectKeys functions
            {
                // Without an aspect name, the value goes to the plain index keys through the key
                // collection.
                this.Keys.SetValue(keyName, val);
            }
        }

        /// <summary>
        /// This function simply accepts an IDictionary object (ie, hashtable) and loosely checks if the IDictionary provides
        /// an equal set of properties as the aspect lines, first shallow test if the number of fields matches, then deep test by comparing
        /// the values
        /// </summary>
        /// <param name="dic"></param>
        /// <param name="aspectName"></param>
        /// <returns></returns>
        public bool TestMetaData(IDictionary dic, string aspectName = null)
        {
            bool ret = true;

            IndexValueType ivt = IndexValueType.All;

            Dictionary<string, object> map = this.GetMetaData(ivt, aspectName);
            
            if(dic.Count ==  map.Count)
            {
                foreach (Object o in dic)
                {
                    if(o is DictionaryEntry)
                    {
                        DictionaryEntry entry = (DictionaryEntry)o;
                        object value;
                        ret = map.TryGetValue(Convert.ToString(entry.Key), out value) && Convert.ToString(value) == Convert.ToString(entry.Value);
                    }

                    if (ret == false)
                        break;
                }

            }
            else
                ret = false;

            return ret;
        }

        /// <summary>
        /// Writes the current node into the repository's root
        /// Only does something if this node has a valid IXWrapper object
        /// </summary>
        public void WriteNode()
        {
            // Hands the whole node to the wrapper, so the server write uses whatever the Sord and
            // the local fields currently hold.
            if (m_ixWrapper != null)
                m_ixWrapper.WriteNode(this);
            else
                throw new ArgumentException("No IXWrapper associtated with the node");
        }

        /// <summary>
        /// Returns a new instance of this as a cloned node
        /// </summary>
        /// <returns></returns>
        public Object Clone()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Deep-copies the node through BinaryFormatter, which requires every field in the
                // object graph to be serializable.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                object obj = null;

                formatter.Serialize(ms, this);

                // The stream must be rewound before deserializing, because Serialize leaves the
                // position at the end.
                ms.Position = 0;

                // The result is a separate object graph, including its own Sord, so changes to the
                // clone do not affect this node.
                obj = formatter.Deserialize(ms);

                ms.Close();

                return obj;
            }
        }

    }
}
